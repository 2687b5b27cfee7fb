/// <summary>
/// After the base update, asks the current state, when it is a ZoneManagerStateBase, which state
/// comes next. ActiveState is switched only when the answer differs from m_currentState, with the
/// enum compared as an integer.
/// </summary>
public class ZoneManagerStateMachine : StatemachineBase<ZoneManagerState>
{
	ZoneManager m_zoneManager;

	public ZoneManagerStateMachine(ZoneManager zoneManager)
		: base()
	{
		m_zoneManager = zoneManager;
	}
	
	public override void Update()
	{
		base.Update ();

		StateBase state;
		if (m_states.TryGetValue(m_currentState, out state))
		{
			ZoneManagerStateBase zoneManagerState = state as ZoneManagerStateBase;
			if (zoneManagerState != null)
			{
				ZoneManagerState desiredState = zoneManagerState.OnUpdate(m_zoneManager);
				
				if (System.Convert.ToInt32(desiredState) != m_currentState)
				{
					ActiveState = desiredState;
				}
			}
		}
	}
}
