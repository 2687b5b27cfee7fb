/*
 * An action task that shows or hides the Letterbox found under the active camera object. Init
 * locates the Letterbox, while DoWork only raises m_waitForCamera. The next DoUpdate then applies
 * the show or hide and completes the action. When hiding, it also hides the cinematic skip prompt
 * if that prompt is showing.
 */
using UnityEngine;

public class CES2ActionTaskLetterboxCamera : CESActionTask
{
    public bool m_showLetterbox = false;

    /// <summary>
    /// Set by DoWork and consumed by the next DoUpdate, which delays the letterbox change by one
    /// update.
    /// </summary>
    private bool m_waitForCamera = false;
    private Letterbox m_letterbox;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.LetterboxCamera;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_letterbox.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LetterboxCamera);
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        CameraManager cameraManager = Game.Acquire<CameraManager>();
        if (cameraManager != null)
        {
            GameObject objCam = cameraManager.ActiveCameraObject;
            if (objCam == null)
            {
                // With no active camera object, the action is completed here in Init, before
                // DoWork runs.
                m_parent.ActionCompleted = true;
                return;
            }
            m_letterbox = objCam.GetComponentInChildren<Letterbox>();
            if (m_letterbox == null)
                return;
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (m_waitForCamera)
        {
            if (m_letterbox == null)
            {
                m_parent.ActionCompleted = true;
                return;
            }
            m_letterbox.Show(m_showLetterbox);
            m_parent.ActionCompleted = true;
            m_waitForCamera = false;

            // Hiding the letterbox also hides the cinematic skip prompt, while showing it leaves
            // the prompt alone.
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if (!m_showLetterbox && uiManager.IsShowingCinematicSkip())
                uiManager.HideCinematicSkip();
        }
    }

    public override void DoWork()
    {
        m_waitForCamera = true;
        // Without a Letterbox the action completes here. The pending flag is still set, so the
        // next DoUpdate takes its null branch and completes it as well.
        if (m_letterbox == null)
        {
            m_parent.ActionCompleted = true;
        }
    }
}
