using UnityEngine;
using System.Collections.Generic;

namespace NeverAlone.Mobile
{
	[RequireComponent(typeof(UIWidget))]
	public class VirtualJoystick : MonoBehaviour
	{
        public class JoystickMagnetizationArgs : System.EventArgs
        {
            public Vector2          m_direction;

            public JoystickMagnetizationArgs(Vector2 dir)
            {
                m_direction = dir;
            }
        }

        public delegate void JoystickMagnetizationHandler(JoystickMagnetizationArgs args);

		public GameObject 			m_nub;
		public GameObject			m_wedge;
		public float				m_radius;
		public VirtualGamepadPanel 	m_displayPanel;
		public UIWidget				m_layoutWidget;
		public Transform			m_dpad;

		public EventDelegate		onPress;
		public EventDelegate		onRelease;
		public EventDelegate		onDrag;
		public List<AnimationCurve>	m_inputCurves				= new List<AnimationCurve>();

		/// <summary>
		/// With radius 100 the dpad starts following the stick once the drag passes 125.
		/// </summary>
		public float				m_recenterPct				= 1.25f;	// this is percentage as a multiple of the radius of the joystick
																		// above which the joystick will begin dragging the dpad.

		public float				m_magnetizationAngle			= 40;	// degrees (plus or minus) from horizontal wherein the stick direction will
																		// attempt to slerp towards horizontal
		public float				m_magnetizationStrength			= 1.5f;	// speed of slerp, the closer to horizontal the greater the speed

		public bool					isShowing						{ get { return panel.isShowing; } }

		UIWidget					m_ownWidget;
		VirtualGamepadPanel			m_dpadPanel;
		bool						m_horizontalMagnetization		= true;
		Vector2						m_prevMagnetDir					= Vector2.zero;
		int							m_lastTouchFrame				= -1;
		/// <summary>
		/// -100 means no touch is tracked; AssignLastTouch then takes the next touch it sees.
		/// </summary>
		int							m_currentTouchID				= -100;
		VirtualGamepad.JoystickSensitivity m_sensitivity			= VirtualGamepad.JoystickSensitivity.Normal;

		public event JoystickMagnetizationHandler JoystickMagnetizationEvent;

		public void Show(bool show)
		{
			panel.Show(show);
		}

		public bool HorizontalMagnetization
		{
			get
			{
				return m_horizontalMagnetization;
			}
			set
			{
				m_horizontalMagnetization = value;
			}
		}

		// normally, the region of the arrow button extends the full width of the arrow nub. this is frequently too small for an e.g. fingertip. see OnPress/OnDrag below for how these events reassign the normal
		// event system (only if the touch begins outside the bounds of the normal widget)
		Camera cam					{ get; set; }
		public Vector2 screenPosLastPressed		{ get; set; }		// where was the last press/drag? we use this rather than currentTouch in our dpad buttons because the arrowbuttons may expand their touchable area and the last press doesn't have to be within the buttons own widget area

		bool isPressed				{ get; set; }
		Vector2 direction			{ get; set; }

		VirtualGamepadPanel panel						
		{ 
			get 
			{
				return m_displayPanel;
			} 
		}

		void Awake()
		{
			m_currentTouchID = -100;
			m_displayPanel = GetComponentInChildren<VirtualGamepadPanel>();
			m_ownWidget = GetComponent<UIWidget>();
			m_dpadPanel = m_dpad.GetComponent<VirtualGamepadPanel>();
			Show(false);
		}

		// Use this for initialization
		void Start()
		{
			cam = GetComponentInParent<Camera>();
			CalculateRadius();
			m_wedge.SetActive(false);
		}

		public VirtualGamepad.JoystickSensitivity Sensitivity
		{
			get { return m_sensitivity; }
			set
			{
				m_sensitivity = value;
			}
		}

		/// <summary>
		/// Half the widget width in layout units, scaled to screen pixels: width 200 with scale 1,
		/// screen 1080 and layout 720 gives 150.
		/// </summary>
		public void CalculateRadius()
		{
			m_radius = m_ownWidget.width * 0.5f;
			m_radius *= m_dpad.localScale.y * Screen.height / m_layoutWidget.localSize.y;
		}

		// UICamera sometimes doesn't assign lastEventPosition on contact, nor does it seem to have currentTouch or currentTouchID assigned on the first frame of contact
		// but by the end of the first frame these are all set
		void AssignLastTouch()
		{
			// Taken at most once per frame, so the press and drag in one frame share a single
			// position.
			if(Time.frameCount > m_lastTouchFrame)
			{
				// if we aren't on the right touch ID and we have more than one then don't assign
				if(m_currentTouchID >= 0 && UICamera.activeTouches.Count > 1 && UICamera.currentTouchID != m_currentTouchID)
				{
					return;
				}
				screenPosLastPressed = UICamera.lastEventPosition;
				m_lastTouchFrame = Time.frameCount;
				m_currentTouchID = UICamera.currentTouchID;
			}
		}

		public void FakePress()
		{
			OnPress(true);
		}

		private void OnPress(bool press)
		{
			isPressed = press;
			AssignLastTouch();

			UpdateDirection();

			if(isPressed)
			{
				Exec(onPress);
			}
			else
			{
				Exec(onRelease);
			}
		}

		public void FakeDrag(Vector2 delta)
		{
			OnDrag(delta);	// i don't use the current touch delta
		}

		private void OnDrag(Vector2 delta)
		{
			AssignLastTouch();
			UpdateDirection();
			Exec(onDrag);
		}


		// take the direction vector, convert to a percentage of the radius of the joystick
		// and return that for which arrow buttons are selected etc.

		public bool GetDirection(ref Vector2 adjustedDir, ref Vector2 rawDir, ref bool requireRecenter, ref Vector2 recenterOffset)
		{
			if(!isShowing)
			{
				return false;
			}

			rawDir = direction;

			// First normalize based on % of distance to the stick radius - exit if input is within a minimal range
			float mag = rawDir.magnitude;
			// Past the recenter radius the overflow goes out in recenterOffset: radius 100, drag
			// 150 gives an offset of 25 along the drag.
			requireRecenter = mag > m_radius * m_recenterPct;
			if (requireRecenter)
			{
				Vector2 dirNormd = rawDir.normalized * m_radius * m_recenterPct;
				recenterOffset = rawDir - dirNormd;
			}

			// Magnitude 0..1 of the radius; the curve below then maps it to output strength.
			float magAdjusted = Mathf.Min(mag / m_radius, 1.0f);	// in case of overshoot, limit to 1.0
			rawDir.Normalize();
			rawDir = rawDir * magAdjusted;

			// Now modify the direction if close to horizontal
			adjustedDir = rawDir;
			// Only clearly sideways input (|x| > 0.5) gets pulled toward horizontal.
			if (m_horizontalMagnetization && Mathf.Abs(rawDir.x) > 0.5f)
			{
				float theta = (Mathf.Atan(rawDir.y / rawDir.x)) * Mathf.Rad2Deg;
				float thetaAdjusted = Mathf.Abs(theta);

				if (thetaAdjusted < m_magnetizationAngle)
				{
					// 1 at horizontal down to 0 at the angle limit: a 10 degree input with a 40
					// degree limit gives 0.75.
					float collineation = (m_magnetizationAngle - thetaAdjusted) / m_magnetizationAngle;
					// Each frame slerps from the previous output, so the pull builds over several
					// frames; ResetMagnetization clears that history.
					adjustedDir = Vector3.Slerp(m_prevMagnetDir, rawDir.x > 0 ? Vector3.right : Vector3.left, collineation * m_magnetizationStrength * Time.deltaTime);
					adjustedDir.Normalize();

					if (JoystickMagnetizationEvent != null)
					{
						JoystickMagnetizationEvent(new JoystickMagnetizationArgs(adjustedDir));
					}
				}
				else
				{
					adjustedDir.Normalize();
				}
			}
			else
			{
				// Made unit length here, so the curve alone sets the output magnitude.
				adjustedDir.Normalize();
			}

			// Finally, apply the input curve to the direction vector
			float directionMag = Mathf.Clamp01(m_inputCurves[(int)m_sensitivity].Evaluate(magAdjusted));
			adjustedDir = adjustedDir * directionMag;
			// Stored after scaling, so the next frame's slerp starts from the scaled vector.
			m_prevMagnetDir = adjustedDir;

			return true;
		}

		public void ResetMagnetization()
		{
			m_prevMagnetDir = Vector2.zero;
		}

		public Vector2 CenterPoint
		{
			get
			{
				return cam.WorldToScreenPoint(transform.position);
			}
		}

		public void ForceUpdateDirection()
        {
			AssignLastTouch();
			UpdateDirection ();
			Update ();
        }
		void UpdateDirection()
		{
			direction = screenPosLastPressed - CenterPoint;
		}

		void Exec(EventDelegate e)
		{
			if(e == null)
			{
				return;
			}
			e.Execute();
		}

		/// <summary>
		/// While the dpad is hidden the touch ID is cleared so the next touch is adopted.
		/// </summary>
		void Update()
		{
			if(!m_dpadPanel.isShowing)
			{
				m_currentTouchID = -100;
				return;
			}
			if( !isShowing && m_dpadPanel.isShowing )
			{
				Show(true);
			}
			
			m_nub.SetActive(true);

			Vector2 direction = Vector2.zero;
			Vector2 adjustedDir = Vector2.zero;
			Vector2 recenterOffset = Vector2.zero;
			bool requireRecenter = false;

			GetDirection(ref adjustedDir, ref direction, ref requireRecenter, ref recenterOffset);

			if (UICamera.activeTouches.Count > 0)
			{
				// Reverses the CalculateRadius scale to turn screen pixels back into local units
				// for the nub.
				float radiusScaled = m_radius * (m_layoutWidget.localSize.y / (Screen.height * m_dpad.localScale.y));
				m_nub.transform.localPosition = direction * radiusScaled;
			}
		}

		public void ResetNub()
		{
			m_nub.transform.localPosition = Vector3.zero;
		}

		public void ResetDirection()
		{
			direction = Vector2.zero;
		}
	}
}
