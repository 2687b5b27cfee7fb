/*
 * Shows a hint image in the HUD and highlights one virtual gamepad button for m_duration seconds,
 * then removes both. DoWork instantiates the prefab under the HUD camera for the prefab's layer
 * and points its HintItemInHUD at a world-space target. DoUpdate ends the action once the timer
 * passes the duration or hints are turned off in settings, and CleanUp undoes the display on every
 * exit path.
 */
using UnityEngine;
using NeverAlone;

public class CES2ActionTaskGameplayHintImg : CESActionTask
{
    public enum ButtonType
    {
        Left,
        Right,
        Up,
        Down,
        Jump,
        Brace,
        Interact,
        Switch,
        Bola,
        None
    }

    public Transform m_worldSpaceLocation;
    public GameObject m_imagePrefab;
    public float m_duration;

    public ButtonType m_btnType = ButtonType.Bola;

    /// <summary>
    /// Indexed by (int)m_btnType, so the order must match the ButtonType enum; None maps to the
    /// last entry, which is never sent.
    /// </summary>
    private string[] m_buttonNames = new string[] 
    { "vgp-L",
      "vgp-R",
      "vgp-U",
      "vgp-D",
      "vgp-A",
      "vgp-B",
      "vgp-X",
      "vgp-Y",
      "vgp--BOLA",
      string.Empty
    };

    private UIManager m_ui;
    private GameObject m_theImage;

    private Timer m_timer;

    private GameSettingsService m_settings;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.GameplayHintImage;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_hint_image.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.GameplayHintImage);
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        m_timer = new Timer();

        // Fetched first, because DoWork and DoUpdate read the settings even when no UI manager
        // is here yet; DoWork acquires that one itself.
        m_settings = Game.Acquire<GameSettingsService>();

        UIManager ui = Game.AcquireComponent<UIManager>();
        if (ui == null)
            return;

        if (m_settings == null)
            return;
    }

    public override void DoWork()
    {
        // With hints off, nothing is shown and the timer is not started; the next DoUpdate sees
        // the setting and completes the action.
        if (!m_settings.GameplayHintsActive)
            return;

        UICamera hudCam = UICamera.FindCameraForLayer(m_imagePrefab.layer);
        if (hudCam == null)
            return;

        GameObject cameraParentObj = hudCam.gameObject;
        UIAnchor uia = cameraParentObj.GetComponent<UIAnchor>();
        // The UIAnchor's object is used as the parent when the camera carries one.
        if (uia != null)
        {
            cameraParentObj = uia.gameObject;
        }
        
        m_theImage = Object.Instantiate(m_imagePrefab) as GameObject;
        Transform xform = m_theImage.transform;

        xform.parent = cameraParentObj.transform;
        // Resets the local transform so the prefab sits at its parent's origin with no rotation
        // and unit scale, whatever its authored transform was.
        xform.localPosition = Vector3.zero;
        xform.localRotation = Quaternion.identity;
        xform.localScale = Vector3.one;

        HintItemInHUD hudItem = m_theImage.GetComponent<HintItemInHUD>();
        if (hudItem != null)
        {
            hudItem.Target = m_worldSpaceLocation;
        }

        // Enable hinting on HUD over in UIManager
        if(m_ui == null)
        {
            m_ui = Game.AcquireComponent<UIManager>();
        }

        // The button is highlighted by name, looked up through the enum's index into
        // m_buttonNames.
        if (m_btnType != ButtonType.None)
        {
            m_ui.HiliteVirtualGamepadButton(m_buttonNames[(int)m_btnType], true);
        }

        m_timer.StartTiming();
    }

    public override void DoUpdate()
    {
        if(m_timer.IsRunElapsed(m_duration) || !m_settings.GameplayHintsActive)
        {
            CleanUp();
            m_parent.ActionCompleted = true;
            return;
        }
    }

    public override void OnInterrupt()
    {
        base.OnInterrupt();
        CleanUp();
        m_parent.ActionCompleted = true;
    }

    public override void Term()
    {
        CleanUp();
        base.Term();
    }

    /// <summary>
    /// Can run more than once, for example on interrupt and again on Term; the null checks mean a
    /// repeat call only clears the highlight again.
    /// </summary>
    private void CleanUp()
    {
        // Destroy the image and remove the button
        m_timer.StopTiming();

        if (m_ui == null)
        {
            m_ui = Game.AcquireComponent<UIManager>();
        }

        if (m_ui != null)
        {
            // An empty name with false clears the highlight set in DoWork.
            m_ui.HiliteVirtualGamepadButton(string.Empty, false);
        }

        if (m_theImage != null)
        {
            Object.Destroy(m_theImage);
            m_theImage = null;
        }
    }

    public override bool UsesProgressBar()
    {
        return m_parent.IsActivated && !m_parent.ActionCompleted;
    }

    public override float ProgressBarPct
    {
        get
        {
            return m_timer != null ? m_timer.GetElapsedPercentage(m_duration) : 0;
        }
    }
}
