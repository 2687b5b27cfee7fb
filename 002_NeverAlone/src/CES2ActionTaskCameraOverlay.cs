/*
 * Shows m_overlayTexture on a GUI camera overlay at full alpha, then fades the overlay's alpha
 * along m_camerafadeCurve. DoWork sets the texture and either starts the fade or, with
 * m_waitForInput, waits until DoUpdate sees a Jump or Special press on the master input device.
 * The fade runs until the curve's last key time, after which the action completes.
 */
using UnityEngine;

public class CES2ActionTaskCameraOverlay : CESActionTask
{
	public AnimationCurve m_camerafadeCurve;
	public bool m_waitForInput;
	public bool m_showPressAToContinue;
	public bool m_completeOnFadeStart;
	public Texture m_overlayTexture;
	public bool m_useSecondOverlay;

	private float m_prevTimescale;
	private Timer m_lerpTimer = new Timer();
	private float m_maxTime;
	private CameraOverlay m_overlay;
	private UIManager m_uiManager;

	public override ActionTaskType GetTaskType () { return ActionTaskType.OverlayCamera; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_overlay.png"; }
	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.OverlayCamera); }
	
	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		// Init reads the last key when the fade curve is non-null with at least one key.
		m_maxTime = (m_camerafadeCurve != null && m_camerafadeCurve.keys.Length > 0) ? m_camerafadeCurve.keys[m_camerafadeCurve.keys.Length-1].time : 0.0f;
		CameraManager camManager = Game.Acquire<CameraManager>();
		GameObject cam =  camManager.ActiveCameraObject;
		GUICamera guiCam = cam.GetComponentInChildren<GUICamera>();

		m_overlay = m_useSecondOverlay ? guiCam.OverlayCES2 : guiCam.OverlayCES;
		m_uiManager = Game.AcquireComponent<UIManager>();
	}

	public override void DoUpdate()
	{
		base.DoUpdate();

		if (m_overlay == null)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		if (m_waitForInput)
		{
			InputDevice master = InputSystem.MasterInputDevice;
			if (master != null)
			{
				if (master.GetActionDown(InputAction.Action.Jump) || master.GetActionDown(InputAction.Action.Special))
				{
					// A press while the fade is already timing is ignored, so repeated presses do
					// not restart it.
					if (!m_lerpTimer.IsTiming())
					{
						if (m_showPressAToContinue)
						{
							m_uiManager.DisplayInputInit(false, true);
						}

						m_lerpTimer.StartTiming();

						// With m_completeOnFadeStart, the fade is passed to the overlay's own Fade
						// call and the action completes immediately instead of waiting out
						// m_maxTime.
						if(m_completeOnFadeStart)
						{
							m_overlay.Fade(m_camerafadeCurve, true);
							m_parent.ActionCompleted = true;
							return;
						}
					}
				}
			}
		}

		if (m_lerpTimer.IsTiming())
		{
			// The curve is sampled at the raw elapsed time, so m_maxTime, its last key time, marks
			// the end of the fade.
			float val = m_camerafadeCurve.Evaluate(m_lerpTimer.GetElapsed());

			m_overlay.Alpha = val;

			if (m_lerpTimer.IsRunElapsed(m_maxTime))
			{
				m_lerpTimer.StopTiming();

				if(!m_completeOnFadeStart)
				{
					if(m_waitForInput)
					{
						InputSystem.SetPlayerInputIgnored(false);
					}

					m_parent.ActionCompleted = true;
				}
			}
		}
	}

	public override void DoWork()
	{
		m_overlay.Overlay = m_overlayTexture;
		m_overlay.Alpha = 1.0f;

		if( m_camerafadeCurve != null && m_camerafadeCurve.keys.Length > 0 )
		{
			if(!m_waitForInput)
			{
				m_lerpTimer.StartTiming();
			}
			else if(m_showPressAToContinue)
			{
				// Player input is ignored while the prompt is shown; it is restored when the fade
				// finishes.
				InputSystem.SetPlayerInputIgnored(true);
				m_uiManager.DisplayInputInit(true, false);
			}

		}
		else
		{
			// With no fade curve, the texture stays at full alpha and the action completes at
			// once.
			m_overlay.Alpha = 1.0f;
			m_parent.ActionCompleted = true;
		}
	}

	public override bool UsesProgressBar () { return m_parent.IsActivated && !m_parent.ActionCompleted && m_maxTime > 0.0f; }
	public override float ProgressBarPct { get { return m_lerpTimer == null ? 0.0f : m_lerpTimer.GetElapsedPercentage(m_maxTime); } }
}
