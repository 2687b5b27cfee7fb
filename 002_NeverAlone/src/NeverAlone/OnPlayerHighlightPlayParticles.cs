using UnityEngine;

namespace NeverAlone
{
public class OnPlayerHighlightPlayParticles : MonoBehaviour 
{
	public ParticleSystem m_particlesPrefab;
    public Transform m_attachmentBone;
    public float m_offsetDist = 2.0f;
    private ParticleSystem m_particles;
    private bool m_show;
	
    /// <summary>
    /// Called by name through PlayerSwapMessageController's BroadcastMessage. It only records the
    /// request and re-enables the component, so the work happens in LateUpdate, which disables the
    /// component again once the effect is hidden or finished.
    /// </summary>
    void OnPlayerHighlight(bool show)
    {
        m_show = show;
        enabled = true;
    }

    /// <summary>
    /// The particle instance is created on the first show and then reused. It is parented to the
    /// attachment bone, or to this object when no bone is set, with zero local position and
    /// rotation. LateUpdate later overwrites its world position each frame, but its rotation keeps
    /// following the parent.
    /// </summary>
    void EnsureParticlesInit()
    {
        if( m_particles == null )
        {
            m_particles = (ParticleSystem)Instantiate(m_particlesPrefab);
            m_particles.transform.SetParent((m_attachmentBone != null) ? m_attachmentBone : transform);
            m_particles.transform.localPosition = Vector3.zero;
            m_particles.transform.localEulerAngles = Vector3.zero;
        }
    }
    /// <summary>
    /// Runs after all Update calls, so the bone position it reads is the one for this frame.
    /// </summary>
    void LateUpdate()
    {
        if( m_show )
        {
            EnsureParticlesInit();
            Transform bone = (m_attachmentBone != null) ? m_attachmentBone : transform;
            Vector3 camPos = Camera.main.transform.position;
            // Unit vector from the bone toward the main camera; the effect is pushed along it so
            // it sits in front of the character.
            Vector3 boneToCamDir = (camPos - bone.position).normalized;

            // Example: with the bone 10 units from the camera along this ray and m_offsetDist 2,
            // the effect lands 8 units from the camera on the same line.
            Vector3 pos = bone.position + (boneToCamDir*m_offsetDist);
            // The near-plane check compares world z values only. Example: with the camera at z -10
            // and a near clip of 0.3, the limit is -9.67, and any pos with a smaller z is pulled
            // back.
            float z = (camPos.z + (Camera.main.nearClipPlane*1.1f));
            if( pos.z < z )
            {
                // Angle in radians between the camera's forward axis and the ray from the camera
                // toward the bone.
                float angle = Vector3.Angle(Camera.main.transform.forward, boneToCamDir*-1) * Mathf.Deg2Rad;
                // The depth margin, equal to 1.1 times the near clip distance.
                float distance = z - camPos.z;
                if( angle != 0 )
                {
                    // Divides by the cosine of the angle between the view direction and the ray,
                    // so the point's depth along the view axis matches the near margin rather than
                    // its straight-line distance; at angle 0 the distance is simply that margin.
                    distance = distance / Mathf.Cos(angle);
                }
                // Places the effect on the camera-to-bone ray at the adjusted distance. Example:
                // near clip 0.3 gives a margin of 0.33; at 60 degrees the cosine is 0.5, so the
                // point sits 0.66 along the ray.
                pos = camPos - (boneToCamDir*distance);
            }
            m_particles.transform.position = pos;

            // Activation and Play happen only when the object is inactive, so a running effect is
            // not restarted every frame.
            if (!m_particles.gameObject.activeSelf)
            {
                m_particles.gameObject.SetActive(true);
                m_particles.Play();
            }

            // Once the system reports it is no longer playing, such as after a non-looping system
            // ends, it is deactivated and the component turns off until the next highlight
            // message.
            if (!m_particles.isPlaying)
            {
                m_particles.Stop();
                m_particles.gameObject.SetActive(false);
                enabled = false;
            }
        }
        else if (m_particles != null)
        {
            // Hiding stops emission, deactivates the instance and disables the component; the
            // instance is kept for the next show.
            m_particles.Stop();
            m_particles.gameObject.SetActive(false);
            enabled = false;
        }
    }
}
}
/// <summary>
/// Watches GamestateManager's active player each frame. When it changes, it asks the highlight
/// controller to swap highlights and plays a swap sound. It also re-shows highlights on resume and
/// player-join notifications.
/// </summary>
public class PlayerSwap : MonoBehaviour, ISystemNotifyReceiver
{
	/// <summary>
	/// Only tested for null in Update; while unassigned, Update returns at once and no switch is
	/// detected.
	/// </summary>
	public AnimationCurve m_playerSwapGlow;

    /// <summary>
    /// Player seen as active on the last check. It stays null until GamestateManager reports one
    /// and is cleared again when a zone becomes ready.
    /// </summary>
    GameObject      m_currPlayer;
    
    /// <summary>
    /// If nothing assigned this before Awake, Awake takes the PlayerSwapOutlineGlowController on
    /// the same object.
    /// </summary>
    public NeverAlone.PlayerSwapHighlightController highlightController { set; get; }
    Timer           m_glowTimer = new Timer();

    /// <summary>
    /// Static, so one value is shared by every PlayerSwap and written through ShowSwitch. While
    /// false, the next change of active player is treated as a location change, and the flag is
    /// then set back to true.
    /// </summary>
    static bool m_showSwitch = true;

    void Awake()
    {
        if( highlightController == null )
        {
            highlightController = GetComponent<NeverAlone.PlayerSwapOutlineGlowController>();
        }
    }

	void OnEnable()
	{
        // Subscribed here and removed in OnDisable, so disabled instances get neither zone events
        // nor system notifications.
        GameEventManager.Instance.Subscribe(OnZoneActivated, GameEvent.ZoneReady);

        SystemNotifier.Instance.Subscribe(this);
	}
    void OnDisable()
    {
        GameEventManager.Instance.Unsubscribe(OnZoneActivated, GameEvent.ZoneReady);

        SystemNotifier.Instance.Unsubscribe(this);
    }
    /// <summary>
    /// Clearing m_currPlayer makes the next Update re-read the active player and hide all
    /// highlights instead of treating the new zone's player as a switch.
    /// </summary>
    public void OnZoneActivated(GameEvent evt, GameObject instigator, GameEventArgs args)
    {
        m_showSwitch = true;
        m_currPlayer = null;
    }

    /// <summary>
    /// False when there is no GamestateManager or it is in cinematic mode; both highlight paths
    /// check it, while the swap audio does not.
    /// </summary>
    bool shouldShowHighlights
    {
        get
        {
            GamestateManager gsm = GameObjectSingleton<GamestateManager>.Instance;
            if( gsm == null )
            {
                return false;
            }
            if( gsm.CinematicMode )
                return false;
            return true;
        }
    }

    void OnSwitchedPlayers()
    {
        if( !shouldShowHighlights )
            return;

        highlightController.OnSwitchedPlayers();
    }
    void ShowHighlight(GameObject player)
    {
        if( !shouldShowHighlights )
            return;

        highlightController.ShowHighlight(player);
    }

    void Update()
    {
        // not active on this zone
        if (m_playerSwapGlow == null)
            return;

        // character info not yet initialized?
        if(m_currPlayer == null && GameObjectSingleton<GamestateManager>.HasInstance())
        {
            // On the first frame an active player exists, it is recorded and every highlight is
            // hidden, with no switch effects.
            m_currPlayer = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
            if(m_currPlayer == null)
                return;

            // turn off after initialization
            highlightController.HideAllHighlights();
            return;
        }

        if(m_currPlayer != null)
        {
            GameObject activePlayer = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
            // Compared by reference each frame.
            if(activePlayer != m_currPlayer)
            {
                if( !m_showSwitch )
                {
                    // The player didn't actually switch, just the location did
                    m_currPlayer = activePlayer;
                    ShowSwitch = true;
                }
                else
                {
                    // Highlights are swapped before m_currPlayer is updated; the controller reads
                    // active and inactive players from GamestateManager itself. The sound is
                    // chosen for the new player.
                    OnSwitchedPlayers();
                    m_currPlayer = activePlayer;

                    PlaySwitchAudio(m_currPlayer);
                }
            }
        }

    }

    /// <summary>
    /// Highlights both characters and plays the sound for the character that is not current.
    /// </summary>
    public void PlayerJoined()
    {
        GameObject otherPlayer = PlayerManager.GetOtherPlayer(m_currPlayer);
        ShowHighlight(m_currPlayer);
        ShowHighlight(otherPlayer);
        PlaySwitchAudio(otherPlayer);
    }

    public static bool ShowSwitch
    {
        set{ m_showSwitch = value; }
    }

    /// <summary>
    /// Plays only while m_showSwitch is true. The current avatar is compared with the Girl player
    /// to pick the event, and any other object gets the fox event. The sound is attached to the
    /// DynamicObjectsContainer.
    /// </summary>
    static void PlaySwitchAudio(GameObject currentAvatarGo)
    {
        if(m_showSwitch)
        {
            string sndEvent = currentAvatarGo == PlayerManager.GetPlayer(ActorType.Girl) ? "SwapToNuna" : "SwapToFox";

            AudioController.Play(sndEvent, GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform);
        }
    }

    /// <summary>
    /// Ignored until a current player is known. For SystemReady, Resume re-highlights the current
    /// player only; every other subcommand is handled as a player joining. Other notifications do
    /// nothing.
    /// </summary>
    public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
    {
        if( m_currPlayer == null )
        {
            return;
        }

        if( notification == (uint)SystemNotification.SystemReady )
        {
            if( subnotification == (uint)SystemReadyCommands.Resume )
            {
                ShowHighlight(m_currPlayer);

                PlaySwitchAudio(m_currPlayer);
            }
            else
            {
                PlayerJoined();
            }
        }
    }
}
namespace NeverAlone
{

/// <summary>
/// Subclasses decide how a highlight appears; the base ShowHighlight does nothing, so the base hide
/// and switch calls have no visible effect unless it is overridden.
/// </summary>
public abstract class PlayerSwapHighlightController : MonoBehaviour
{
    public virtual void HideAllHighlights()
    {
        ShowHighlight(PlayerManager.GetPlayer(ActorType.Girl), false);
        ShowHighlight(PlayerManager.GetPlayer(ActorType.Companion), false);
    }
    public virtual void ShowHighlight(GameObject player, bool show = true)
    {

    }

    /// <summary>
    /// The inactive player is hidden before the active one is shown.
    /// </summary>
    public virtual void OnSwitchedPlayers()
    {
        GamestateManager gsm = GameObjectSingleton<GamestateManager>.Instance;
        ShowHighlight(gsm.GetInactivePlayer(), false);
        ShowHighlight(gsm.GetActivePlayer(), true);
    }
}
}
namespace NeverAlone
{

    public class PlayerSwapMessageController : PlayerSwapHighlightController
    {
        public override void ShowHighlight(GameObject player, bool show = true)
        {
            if( player == null )
            {
                return;
            }
            // Sends OnPlayerHighlight(show) to the player and all its children;
            // DontRequireReceiver lets objects without a handler be skipped without an error.
            player.BroadcastMessage("OnPlayerHighlight", show, SendMessageOptions.DontRequireReceiver);
        }
    }
}
namespace NeverAlone
{

    public class PlayerSwapOutlineGlowController : PlayerSwapHighlightController
    {
        /// <summary>
        /// The time of the last key sets how long the glow lasts, and the curve value at the
        /// elapsed time sets its strength.
        /// </summary>
        public AnimationCurve m_playerSwapGlow;

        Timer m_glowTimer = new Timer();

        /// <summary>
        /// Looked up again on each access from the active camera, so it follows camera changes and
        /// can be null.
        /// </summary>
        OutlineGlowEffectScript glowEffect
        {
            get
            {
                GameObject g = CameraManager.Instance.ActiveCameraObject;
                return g.GetComponentInChildren<OutlineGlowEffectScript>();
            }
        }
        public override void HideAllHighlights()
        {
            base.HideAllHighlights();

            // handle any residual strength
            OutlineGlowEffectScript outlineGlow = glowEffect;
            if( outlineGlow != null )
            {
                // Zeroes the shared outline strength, which disabling renderers alone would leave
                // at its last curve value.
                outlineGlow.OutlineStrength = 0.0f;
            }
        }
        /// <summary>
        /// Toggles the player's outline renderer. Showing restarts the one glow timer shared by
        /// both players and wakes Update; hiding leaves the timer running.
        /// </summary>
        public override void ShowHighlight(GameObject player, bool show = true)
        {
            if( player == null )
            {
                return;
            }
            OutlineGlowRenderer glowRenderer = player.GetComponentInChildren<OutlineGlowRenderer>();
            if( glowRenderer == null )
            {
                return;
            }
            glowRenderer.enabled = show;
            if (show)
            {
                m_glowTimer.StartTiming();
                enabled = true;
            }
        }

        public void Update()
        {
            if (!m_glowTimer.IsTiming())
            {
                enabled = false;
                return;
            }

            // Example: with the last key at 1.5 s, the frame where elapsed first passes 1.5 hides
            // both players, stops the timer and disables the component.
            if (m_glowTimer.GetElapsed() > m_playerSwapGlow.keys[m_playerSwapGlow.keys.Length-1].time)
            {
                ShowHighlight(PlayerManager.GetPlayer(ActorType.Girl), false);
                ShowHighlight(PlayerManager.GetPlayer(ActorType.Companion), false);

                m_glowTimer.StopTiming();
                enabled = false;
            }
            else
            {
                OutlineGlowEffectScript outlineGlow = glowEffect;
                if( outlineGlow != null )
                {
                    float glow = m_playerSwapGlow.Evaluate(m_glowTimer.GetElapsed());
                    outlineGlow.OutlineStrength = glow;
                }
            }
        }
    }
}
/// <summary>
/// When an interaction begins, it blends the character from its current pose to a locator over
/// m_locationLerpTime seconds. The move goes through the CharacterController, and path following is
/// paused for the duration.
/// </summary>
public abstract class PositionedInteractiveBehavior : InteractiveBehavior
{
    protected Timer             m_positioningTimer;

    /// <summary>
    /// Seconds for the blend; it is also the divisor for the blend fraction in Update.
    /// </summary>
    public float m_locationLerpTime = 0.3f;

    Vector3 m_finalPos;
    Vector3 m_initPos;
    Quaternion m_finalRot;
    Quaternion m_initRot;
    /// <summary>
    /// Assigned only for Explicit locators; Dynamic ones leave the value from the previous
    /// interaction.
    /// </summary>
    bool m_doRotation;

    /// <summary>
    /// False while the blend runs and true after StopPositionTiming.
    /// </summary>
    public bool InPosition { get; set; }

    public Vector3 InitialPosition 
    { 
        get{ 
            return m_initPos; 
        }
        set { m_initPos = value; }
    }
    public Vector3        FinalPosition
    { 
        get {
            return m_finalPos; 
        }
        set{ m_finalPos = value;}
    }

    protected override void Awake()
    {
        base.Awake();

        m_positioningTimer = new Timer();
    }

    protected override void Update()
    {
        base.Update();

        if( m_positioningTimer.IsTiming() )
        {
            // Example: 0.15 s elapsed with a lerp time of 0.3 gives 0.5, the halfway point.
            // Vector3.Lerp clamps above 1, so a late frame lands on the target.
            float lerp = m_positioningTimer.GetElapsed() / m_locationLerpTime;
            Vector3 pos = Vector3.Lerp( m_initPos, m_finalPos, lerp );

            if( m_doRotation )
            {
  
                Quaternion rot = Quaternion.Slerp( m_initRot, m_finalRot, lerp );

                transform.rotation = rot;
            }

            // Moving by the difference from the current position keeps collision handling in place
            // of setting the transform directly.
            Vector3 offset = pos - transform.position;

            m_animCtrl.CharController.Move(offset);

            // Done with this thing after m_locationlerpTime
            if( m_positioningTimer.IsRunElapsed( m_locationLerpTime ))
            {
                StopPositionTiming();
            }
        }
    }

    public override bool Begin(GameObject obj, InteractionTrigger trigger)
    {
        // If the base class rejects the interaction, no positioning starts.
        if (!base.Begin(obj, trigger))
        {
            return false;
        }

        switch (trigger.m_locatorType)
        {
            case InteractionLocatorType.Dynamic:
                // A zero vector is read as "no locator found", so positioning is skipped.
                if( trigger.ClosestLocator != Vector3.zero )
                {
                    Vector3 pos = trigger.ClosestLocator;

                    // In order to handle reaching down onto non-flat floors, do a raycast toward
                    // the ledge to find the ground pos
                    RaycastHit hit;
                    Ray downRay = new Ray(pos, Vector3.down);
                    // Casts straight down without a distance limit, ignoring characters; with no
                    // hit, the locator point itself is the target.
                    if( Physics.Raycast(downRay, out hit, Mathf.Infinity, PhysicsUtils.IgnoreCharactersMask ))
                    {
                        m_finalPos = hit.point;
                    }
                    else
                    {
                        m_finalPos = pos;
                    }
                    m_initPos = transform.position;

                    StartPositionTiming();
                }
                break;
            case InteractionLocatorType.Explicit:
                // Unity's implicit bool test on Transform; positioning needs at least one of the
                // two locators.
                if( trigger.m_locatorForward || trigger.m_locatorBackward )
                {
                    Transform otherLocator = trigger.m_locatorBackward;
                    if( otherLocator == null )
                    {
                        otherLocator = trigger.m_locatorForward;
                    }
                    Transform forwardLocator = trigger.m_locatorForward;
                    if( forwardLocator == null )
                    {
                        forwardLocator = otherLocator;
                    }
                    // When either locator is missing the other one is used in both directions.
                    m_finalPos = m_animCtrl.IsForwardDirection ? forwardLocator.position : otherLocator.position;
                    m_finalRot = m_animCtrl.IsForwardDirection ? forwardLocator.rotation : otherLocator.rotation;
                    
                    m_initPos = transform.position;
                    m_initRot = transform.rotation;

                    // Rotation is slerped only when the trigger asks for it.
                    m_doRotation = trigger.m_locateWithRotation;

                    StartPositionTiming();
                }
                break;
            default:
                break;
        }

        return true;
    }

    public override void End()
    {
        base.End();

        if( m_pathCtrl )
            m_pathCtrl.Following = true;
    }

    /// <summary>
    /// Turning off path following keeps the path controller from moving the character during the
    /// blend.
    /// </summary>
    public void StartPositionTiming()
    {
        m_positioningTimer.StartTiming();
        InPosition = false;
        if (m_pathCtrl)
        {
            m_pathCtrl.Following = false;
        }
    }

    public void StopPositionTiming()
    {
        m_positioningTimer.StopTiming();
        InPosition = true;
        if( m_pathCtrl )
        {
            m_pathCtrl.Following = true;
        }
    }

    /// <summary>
    /// Passes straight to the timer; InPosition and path following are not changed here.
    /// </summary>
    public void PausePositionTiming(bool pause)
    {
        if( pause )
        {
            m_positioningTimer.Pause();
        }
        else
        {
            m_positioningTimer.Resume();
        }
    }
}

public class PushPullArgs : InteractionArgs
{
    public bool m_pushing;

    /// <summary>
    /// started is passed through to InteractionArgs; pushing records whether the object is pushed.
    /// </summary>
    public PushPullArgs(GameObject obj, bool pushing, bool started = true)
        : base(obj, started)
    {
        m_pushing = pushing;
    }
}
