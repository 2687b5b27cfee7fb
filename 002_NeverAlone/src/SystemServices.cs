/// <summary>
/// Owns the online, user profile, DLC and social services, creates them when the game system
/// starts, and forwards later lifecycle calls to each of them. Callers reach them only through
/// their interfaces. Factories pick the concrete online, DLC and social types, while the profile
/// service is built directly. Every lifecycle override calls the base class first.
/// </summary>
public abstract class SystemServices : GameSystem {
	protected OnlineService m_onlineService = null;
	protected UserProfileService m_userProfileService = null;
	protected SocialService m_socialService = null;
	protected Miviro.Engine.Bll.DlcService m_dlcService = null;

	protected SystemServices()
	{
	}
	
	/// <summary>
	/// Like the other getters, this returns null until OnStart has run.
	/// </summary>
	public MIVIRO.IOnlineService OnlineService
	{
		get { return m_onlineService; }
	}
	
	public MIVIRO.IUserProfileService UserProfileService
	{
		get { return m_userProfileService; }
	}
	
	public Miviro.Engine.Bll.IDlcService DlcService
	{
		get { return m_dlcService; }
	}

	public MIVIRO.ISocialService SocialService
	{
		get { return m_socialService; }
	}

	public override void OnStart()
	{
		base.OnStart();
		m_onlineService = OnlineServiceFactory.CreateOnlineService();
		m_onlineService.OnStart();

		m_userProfileService = new UserProfileService();
		m_userProfileService.OnStart();

		// The DLC service is created before the social service but started after it, so its
		// OnStart runs last.
		m_dlcService = DlcServiceFactory.CreateDlcService();

		m_socialService = SocialServiceFactory.CreateSocialService();
		m_socialService.OnStart();

		m_dlcService.OnStart();
	}

	/// <summary>
	/// This assumes OnStart has already run, since the fields stay null until then. The same holds
	/// for OnUpdate and OnShutdown.
	/// </summary>
	public override void OnLateStart()
	{
		base.OnLateStart();
		m_onlineService.OnLateStart();
		m_userProfileService.OnLateStart();
		m_dlcService.OnLateStart();
		m_socialService.OnLateStart();
	}

	public override void OnShutdown()
	{
		base.OnShutdown();
		m_onlineService.OnShutdown();
		m_userProfileService.OnShutdown();
		m_dlcService.OnShutdown();
		m_socialService.OnShutdown();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		m_onlineService.OnUpdate();
		m_userProfileService.OnUpdate();
		m_dlcService.OnUpdate();
		m_socialService.OnUpdate();
	}
	
	public override void OnDrawDebugGUI()
	{
		base.OnDrawDebugGUI();
	}
}
