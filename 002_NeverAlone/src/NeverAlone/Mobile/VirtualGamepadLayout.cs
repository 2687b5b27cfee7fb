 /*
  * Holds the dpad, action-button and pause panels and the joystick, and forwards show, prompt and
  * visibility calls to them. Hiding the dpad is delayed: ShowDPad(false) starts a linger timer,
  * and Update hides the panel once that timer elapses, unless a show call or EndDpadLingering
  * stops the timer first. The dpad position lives in its panel's relative left and bottom anchors,
  * clamped to between 0 and m_dpadMaxX or m_dpadMaxY.
  */
 using UnityEngine;

namespace NeverAlone.Mobile
{
	// I run a virtual gamepad layout
	public class VirtualGamepadLayout : MonoBehaviour
	{
		public VirtualGamepadPanel	m_dpadPanel;
		public VirtualGamepadPanel	m_actionButtonsPanel;
		public VirtualGamepadPanel	m_pause;
		public VirtualJoystick		m_joystick;
		/// <summary>
		/// The Min values are the anchors that ResetDPadPosition restores, and the Max values are
		/// the upper clamps for set and move.
		/// </summary>
		public float				m_dpadMinX;
		public float				m_dpadMaxX;
		public float				m_dpadMinY;
		public float				m_dpadMaxY;
		public float				m_dpadAllowableX			= 0.5f;	// % of screen width on either side where DPad can reposition
		public float				m_dpadAllowableY			= 0.9f;	// % of screen height on either side where DPad can reposition
		public float				m_dpadLingerDuration		= 0.5f;
		
		UIWidget					m_widget;
		Timer						m_dpadLingerTimer;
		/// <summary>
		/// Remembers the force argument from ShowDPad(false), so the delayed hide uses the same
		/// one.
		/// </summary>
		bool						m_dpadLingerForced;

		VirtualGamepadActionButton[] m_actionButtons;
        
        public VirtualGamepadPanel dpad
        {
            get { return m_dpadPanel; }
        }

        public VirtualJoystick joystick
        {
            get { return m_joystick; }
        }

		void Awake()
		{
			m_widget = GetComponent<UIWidget>();
			m_dpadLingerTimer = new Timer();
		}

		void Update()
		{
			// The timer is stopped before hiding, so the hide happens only once for each linger.
			if(m_dpadLingerTimer.IsRunElapsed(m_dpadLingerDuration))
			{
				m_dpadLingerTimer.StopTiming();
				HideDpad();
			}
		}

		void LateUpdate()
		{
			// Cleared in LateUpdate, so a flag set during the frame stays readable by every Update
			// in that frame.
			DpadRepositioned = false;
		}

		public Vector2 LocalSize
		{
            // Returns zero when the widget is missing.
            get { return m_widget == null ? Vector2.zero : m_widget.localSize; }
		}

		public bool DpadRepositioned
		{
			get;
			set;
		}

		public void ShowJoystick(bool show)
		{
            joystick.Show(show);
		}

		public void CalculateJoystickRadius()
		{
            joystick.CalculateRadius();
		}

		public void Show(bool show, bool force=false)
		{
			// The radius is recomputed first so the joystick matches the current layout size
			// before the panels show.
			CalculateJoystickRadius();
			ShowDPad(show, force);
			ShowActionButtons(show, force);
			ShowPause(show, force);

		}

		public void DisplayOneDPadButtonPressed(InputAction.Action a)
		{
			switch(a)
			{
			case InputAction.Action.Up:
			case InputAction.Action.Down:
			case InputAction.Action.Left:
			case InputAction.Action.Right:
				m_dpadPanel.OnDisplayActionPressedExclusive(a);
				break;
			// Any non-direction action, including None, clears every dpad highlight.
			default:
				m_dpadPanel.OnDisplayActionPressedExclusive(InputAction.Action.None);
				break;
			}
		}

		public void OnPromptForActions(int promptForActionsFlags)
		{
			foreach(VirtualGamepadActionButton a in actionButtons)
			{
				bool parentVis = false;
				a.OnPromptForActions(promptForActionsFlags, ref parentVis);
				// A prompt-only button that became active shows the dpad, but only when the
				// virtual gamepad is the master device.
				if(parentVis)
				{
					InputDevice currentDevice = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
					if (currentDevice != null && currentDevice is VirtualGamepadInputDevice)
					{
						ShowDPad(true, false);
						joystick.ResetNub();
					}
				}
			}
		}
		public void OnActionVisibilitiesUpdated(int actionFlags)
		{
			foreach(VirtualGamepadActionButton a in actionButtons)
			{
				a.OnActionVisibilitiesUpdated(actionFlags);
			}
		}

		public void ShowDPad(bool show, bool force=false)
		{
			if (show)
			{
				m_dpadPanel.Show(true, force);
				joystick.ResetDirection();
				// Showing cancels any pending lingering hide.
				m_dpadLingerTimer.StopTiming();
			}
			else
			{
				// The nub and magnetization reset at once, while the panel stays visible until the
				// timer elapses.
				joystick.ResetNub();
				joystick.ResetMagnetization();
				m_dpadLingerForced = force;
				m_dpadLingerTimer.StartTiming();	// linger for a short time before hiding to accomodate the player
													// quickly doing multiple taps
			}
		}

		void HideDpad()
		{
			m_dpadPanel.Show(false, m_dpadLingerForced);
			joystick.ResetNub();
		}

		public void ForceHideDpad()
		{
			m_dpadPanel.Show(false, true);
			joystick.ResetNub();
		}

		public bool IsDpadLingering
		{
			get { return m_dpadLingerTimer.IsTiming(); }
		}

		/// <summary>
		/// This stops the timer without hiding anything, so the dpad keeps whatever state it has.
		/// </summary>
		public void EndDpadLingering()
		{
			m_dpadLingerTimer.StopTiming();
			joystick.ResetMagnetization();
		}

		public void ResetDPadPosition()
		{
			m_dpadPanel.SetAnchorPosition(m_dpadMinX, m_dpadMinY);
		}

		public void SetDPadPosition(float _x, float _y)
		{
			// The lower bound is 0 rather than the Min values: with m_dpadMaxY at 0.4, the call
			// (-0.2, 0.5) sets (0, 0.4).
			_x = Mathf.Clamp(_x, 0f, m_dpadMaxX);
			_y = Mathf.Clamp(_y, 0f, m_dpadMaxY);

			m_dpadPanel.SetAnchorPosition(_x, _y);
		}

		public void MoveDPadPosition(float _x, float _y)
		{
			float curX = 0f;
			float curY = 0f;
			m_dpadPanel.GetAnchorPosition(ref curX, ref curY);
			
			// The deltas are added to the current anchors, then clamped the same way as in
			// SetDPadPosition.
			curX = Mathf.Clamp(curX + _x, 0f, m_dpadMaxX);
			curY = Mathf.Clamp(curY + _y, 0f, m_dpadMaxY);
			
			m_dpadPanel.SetAnchorPosition(curX, curY);
		}

		public void ShowActionButtons(bool show, bool force=false)
		{
			m_actionButtonsPanel.Show(show, force);
		}

		public void ShowPause(bool show, bool force=false)
		{
			m_pause.Show(show, force);
		}

		VirtualGamepadActionButton[] actionButtons
		{
			get
			{
				// Inactive children are included, because prompt-only buttons start deactivated,
				// and the lookup runs again while the array is empty.
				if (m_actionButtons == null || m_actionButtons.Length == 0)
				{
					m_actionButtons = GetComponentsInChildren<VirtualGamepadActionButton>(true);
				}
				return m_actionButtons;
			}
		}
	}
}
