/// <summary>
/// Provides a base online service whose stats, achievement, presence and cloud-save calls do
/// nothing and whose IsLoggedIn reports false, so a platform subclass overrides only what it
/// supports. Two nested event-argument types carry the outcome of cloud saves and loads: a success
/// flag, the data bytes, a metadata id and, for saves only, an error text.
/// </summary>
public abstract class OnlineService : SystemService, MIVIRO.IOnlineService
{
	protected OnlineService() {}
	
	public virtual void ResetAllStats(){}
	public virtual void SetIntStat( MIVIRO.Stat stat, int val ){}
	public virtual void SetFloatStat( MIVIRO.Stat stat, float val ){}
	public virtual void PushStats(){}
	public virtual void SetAchievement( MIVIRO.Achievement ach ){}
	public virtual void UnsetAchievement( MIVIRO.Achievement ach ){}
	public virtual void SetPresence( string presence ){}
	public virtual void SaveToCloud( byte[] data ){}
	public virtual void LoadFromCloud(){}
	public virtual void DeleteCloudData(){}	
	/// <summary>
	/// The base never reports a logged-in user, so code that checks this sees offline behaviour
	/// unless a subclass overrides it.
	/// </summary>
	public virtual bool IsLoggedIn { get { return false; }}
	
	public class CloudDataSavedEventArgs : GameEventArgs
	{
		private bool m_success = false;
		private string m_error = "";
		private byte[] m_data = null;
		private string m_metadataId = "";
		
		/// <summary>
		/// The defaults let a failed save be reported with just the flag, giving an empty error and
		/// id and null data.
		/// </summary>
		public CloudDataSavedEventArgs( bool success, string error = "", byte[] data = null, string id = "" )
		{
			m_success 		= success;
			m_error 		= error;
			m_metadataId 	= id;
			m_data 			= data;
		}
		
		public bool Success{ get{ return m_success; }}
		public string Error { get{ return m_error; }}
		public byte[] Data { get{ return m_data; }}
		public string MetadataId { get { return m_metadataId; }}
	}

	public class CloudDataLoadedEventArgs : GameEventArgs
	{
		private bool m_success = false;
		private byte[] m_data = null;
		private string m_metadataId = "";
		
		public CloudDataLoadedEventArgs( bool success, byte[] data = null, string id = "" )
		{
			m_success 		= success;
			m_metadataId	= id;
			m_data 			= data;
		}
		
		public bool Success{ get{ return m_success; }}
		public byte[] Data { get{ return m_data; }}
		public string MetadataId { get { return m_metadataId; }}
	}
}
