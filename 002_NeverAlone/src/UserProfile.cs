/// <summary>
/// Holds one player profile's path and gamestate serializer and runs save, load and delete as
/// requests that a later Update carries out. A Request method accepts only in Idle: it records the
/// request and returns true. The next Update makes the serializer call and sends a notification
/// when the platform lacks async profile support. It then returns to Idle. Reset and
/// ResetToNonPersistent swap in a fresh serializer and send a notification. Update always runs the
/// serializer's own Update afterwards.
/// </summary>
public class UserProfile
{
	public enum ProfileState
	{
		Idle = 0,
		SaveRequested,
		Saving,
		LoadRequested,
		Loading,
		DeleteRequested,
		Deleting,
	}
	
	protected GamestateSerializer m_serializer;
	protected string m_profilePath;
	protected ProfileState m_state;
	
	/// <summary>
	/// The state starts as Idle because the enum field defaults to zero.
	/// </summary>
	public UserProfile()
	{
		m_profilePath = FilePaths.DefaultProfilePath;
		m_serializer = GamestateSerializerFactory.CreateGamestateSerializer();
	}
	
	public string ProfilePath { get { return m_profilePath; } }
	public GamestateSerializer GamestateSerializer { get { return m_serializer; } }
	/// <summary>
	/// This is true in any non-Idle state, including a request that Update has not yet processed.
	/// </summary>
	public bool IsWorking { get { return ((m_state != ProfileState.Idle) ? true : false); } }

	public void SetPath( string path )
	{
		m_profilePath = path;
	}

	protected void SetToIdle()
	{
		m_state = ProfileState.Idle;
	}

	public void Reset()
	{
		m_serializer = GamestateSerializerFactory.CreateGamestateSerializer();
		SystemNotifier.Instance.Notify(12u, 0u, null);
	}

	public void ResetToNonPersistent()
	{
		m_serializer = GamestateSerializerFactory.CreateNonPersistentGamestateSerializer();
		SystemNotifier.Instance.Notify(12u, 0u, null);
	}

	public virtual void Update()
	{
		//we will remain in saving mode if we are not sync
		switch( m_state )
		{
			case ProfileState.SaveRequested:
				m_serializer.Commit(); // just in case the implementer forgot to do it ;^)
				// With async profiles no notification is sent here, but the state still returns to
				// Idle at once.
				if( PlatformCaps.SupportsAsyncProfiles() == false )
				{
					SystemNotifier.Instance.Notify(8u, 0u, null);
				}
				SetToIdle();
				break;
				
			case ProfileState.Saving:
				break;
				
			case ProfileState.LoadRequested:
			{
				SystemNotifier.Instance.Notify(5u, 0u, null);
				m_serializer.Load(m_profilePath);
				if( PlatformCaps.SupportsAsyncProfiles() == false )
				{
					SystemNotifier.Instance.Notify(6u, 0u, null);
				}
				SetToIdle();
			}
			break;
				
			case ProfileState.Loading:
				break;
				
			case ProfileState.DeleteRequested:
				m_serializer.Delete();
				if( PlatformCaps.SupportsAsyncProfiles() == false )
				{
					SystemNotifier.Instance.Notify(13u, 0u, null);
				}
				SetToIdle();
				break;
		}
		m_serializer.Update();
	}
	
	public virtual bool RequestSave()
	{
		bool retval = false;
		
		if( m_state == ProfileState.Idle )
		{
			m_state = ProfileState.SaveRequested;
			retval = true;
		}
		return retval;
	}
	
	public virtual bool RequestLoad()
	{
		bool retval = false;

		if( m_state == ProfileState.Idle )
		{
			// Loading starts from a fresh serializer, so anything held in the current one is
			// discarded before the file is read on the next Update.
			Reset ();
			m_state = ProfileState.LoadRequested;
			retval = true;
		}

		return retval;
	}
	
	public virtual bool RequestDelete()
	{
		bool retval = false;

		if( m_state == ProfileState.Idle )
		{
			m_state = ProfileState.DeleteRequested;
			retval = true;
		}

		return retval;
	}
}
