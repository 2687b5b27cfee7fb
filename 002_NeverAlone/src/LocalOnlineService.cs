/*
 * Online service for local play with no network. It marks itself initialized at start. At late
 * start it loads key bindings and the master profile, then listens for the show-achievements event
 * and answers it by firing an achievements-service login prompt. Achievement and stat calls only
 * log or return. Before loading, a plain default profile file is converted once into an
 * XOR-transformed copy, and the profile is always loaded from that encrypted path.
 */
using System;
using System.IO;
using UnityEngine;
using MIVIRO.IO;

public class LocalOnlineService : OnlineService
{
    // members
    private bool m_bInitialized = false;

    public LocalOnlineService() : base()
    {

    }

    public bool Initialized
    {
        get
        {
            return m_bInitialized;
        }
    }

    /// <summary>Called just before the first update call. All Awake's will have been called.</summary>
    public override void OnStart()
    {
        // Always true, it's a local service.
        m_bInitialized = true;
    }

    /// <summary>OnLateStart should be used by any systems that need to use (or initialize) other systems.</summary>
    public override void OnLateStart()
    {
        LoadProfile();

        // Subscribed after LoadProfile and removed in OnShutdown, so the handler is live from late
        // start until shutdown.
        GameEventManager.Instance.Subscribe(new OnGameEventFn(OnShowAchievements), GameEvent.ShowAchievements);
    }

    public override void OnShutdown()
    {
        GameEventManager.Instance.Unsubscribe(new OnGameEventFn(OnShowAchievements), GameEvent.ShowAchievements);

        if (m_bInitialized)
        {
            // shutdown
            m_bInitialized = false;
        }
    }

    // achievements stuff

    private void OnShowAchievements(GameEvent evt, GameObject src, GameEventArgs args)
    {
        if (Logging.logInfo)
            Debug.Log("LocalOnlineService::OnShowAchievements");

        GameEventManager.Instance.FireEvent(GameEvent.PromptAchievementsServiceLogin, null, null);
    }

    public override void OnUpdate()
    {
        if (m_bInitialized)
        {
        }
    }

    public override void ResetAllStats()
    {
        if (!m_bInitialized)
            return;
    }

    public override void SetAchievement(MIVIRO.Achievement ach)
    {
        // Logged at error level and before the initialized check, so every call appears in the log
        // even before OnStart has run.
        Debug.LogError("[" + Time.frameCount + "]" + GetType() + "::SetAchievement " + ach);

        if (!m_bInitialized)
            return;
    }

    public override void UnsetAchievement(MIVIRO.Achievement ach)
    {
        Debug.LogError("[" + Time.frameCount + "]" + GetType() + "::UnsetAchievement " + ach);

        if (!m_bInitialized)
            return;
    }

    protected bool LoadProfile()
    {
        SystemServices services = Game.Acquire<SystemServices>();
        if (services == null)
        {
            return false;
        }
        MIVIRO.IUserProfileService ups = services.UserProfileService;
        if (ups == null)
        {
            return false;
        }
        UserProfile profile = ups.GetMasterProfile();
        if (profile == null)
        {
            return false;
        }

        // Key bindings are read from the persistent data folder only after services, profile
        // service and master profile have all been found.
        InputSystem.LoadInputConfig(FilePaths.PersistentDataPath + "/" + FilePaths.KeyBindingsFileName);

        // This conversion runs once: only when no encrypted profile exists yet but the plain
        // default one does. Once the encrypted file is written, later starts skip this block.
        if (File.Exists(FilePaths.EncryptedProfilePath) == false && File.Exists(FilePaths.DefaultProfilePath) == true)
        {

            try
            {
                string str = FileSystem.LoadText(FilePaths.DefaultProfilePath);
                // An empty default file counts as a failed load: listeners get ProfileLoadFailed
                // and no encrypted file is created.
                if (str.Length == 0)
                {
                    SystemNotifier.Instance.Notify(SystemConstants.ProfileLoadFailed, 0, null);
                    return false;
                }
                //Transform the string.
                using (FileStream writer = new FileStream(FilePaths.EncryptedProfilePath, FileMode.Create))
                {
                    // convert
                    byte[] bytes = StringUtils.StringToASCIIBytes(StringUtils.TransformXor(str, JSONSerializer.s_encryptKey));
                    // write
                    writer.Write(bytes, 0, bytes.Length);
                }
            }
            catch
            {
                // Any exception from reading, transforming or writing ends the same way as an
                // empty file.
                SystemNotifier.Instance.Notify(SystemConstants.ProfileLoadFailed, 0, null);
                return false;
            }
        }
        // Also reached when neither file exists, so the profile is still pointed at the encrypted
        // path and asked to load, and the method returns true.
        profile.SetPath(FilePaths.EncryptedProfilePath);
        profile.RequestLoad();
        return true;
    }
}
