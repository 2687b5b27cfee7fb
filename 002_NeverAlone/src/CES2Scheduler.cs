/*
 * Spreads cause-and-effect systems over update frames by priority, keeping one list per priority
 * index. Each add or remove recomputes the UpdateFrame of every system still in that priority.
 * Frame slots wrap at that priority's rate from s_priorityRates, so a higher rate gives more slots
 * to spread over. The file also defines the argument objects passed when a system activates or
 * when an action or event fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2Scheduler : GameSystem {
	
	List< List< CauseAndEffectSystem > > m_systems = new List< List< CauseAndEffectSystem > >();
	
	public CES2Scheduler()
	{
		// Creates one list per entry of s_priorityRates, so an m_priority value outside 0 to 2
		// indexes out of range.
		for( int i = 0; i < 3; ++i )
		{
			m_systems.Add( new List< CauseAndEffectSystem >() );
		}
	}

	public static int GetPriorityRate( int priority ) { return s_priorityRates[ priority ]; }
	public static int[] s_priorityRates = { 10, 3, 1 };
	
	public void AddSystem( CauseAndEffectSystem system )
	{
		int priority = (int)system.m_priority;
		m_systems[ priority ].Add( system );
		
		Reschedule( priority );
	}
	
	public void RemoveSystem( CauseAndEffectSystem system )
	{
		int priority = (int)system.m_priority;
		m_systems[ priority ].Remove( system );
		
		Reschedule( priority );
	}
	
	public void Reschedule( int priority )
	{
		int numPerPriority = m_systems[ priority ].Count;
		if( numPerPriority == 0 )
		{
			return;
		}
		
		int rate = CES2Scheduler.s_priorityRates[ priority ];
		// This is integer division. With rate 10 and 3 systems the offset is 3, giving frames 0, 3
		// and 6. With rate 1 and 2 systems the offset is 0, raised to 1, and the modulo puts both
		// systems on frame 0.
		int offset = Mathf.Max( 1, Mathf.FloorToInt( rate / numPerPriority ) );
		
		for( int i = 0; i < numPerPriority; ++i )
		{
			CauseAndEffectSystem system = m_systems[ priority ][ i ];
			// With rate 3 and 4 systems the offset is 1, so the frames are 0, 1, 2 and 0, and
			// slots repeat once systems outnumber the rate.
			system.UpdateFrame = ( i * offset ) % rate;
		}
	}
	
	public delegate void CESActivationHandler( CauseAndEffectSystem system, CESActivationArgs args );
	public CESActivationHandler ActivationOccurred;
	
	void OnActivation( CauseAndEffectSystem system, CESActivationArgs args )
	{
	}	
}

public class CESActivationArgs : System.EventArgs
{
	public string m_name;
	public CauseAndEffectSystem m_system;
	public bool m_activating;
	public CESCompletionType m_completionType = CESCompletionType.Terminator;
	
	public CESActivationArgs( CauseAndEffectSystem ces, bool active, CESCompletionType cType )
	{
		m_system	= ces;
		// The `as` cast gives null for a system that is not a MonoBehaviour, and reading
		// gameObject then throws.
		m_name = ( m_system as MonoBehaviour ).gameObject.name;
		m_activating = active;
		m_completionType = cType;
	}
}

public class CESActionFiredArgs : GameEventArgs
{
	public CES2Action m_action;

	public CESActionFiredArgs( CES2Action a )
	{
		m_action = a;
	}
}

public class CESEventFiredArgs : GameEventArgs
{
	public CES2Event m_event;
	
	public CESEventFiredArgs( CES2Event e )
	{
		m_event = e;
	}
}
