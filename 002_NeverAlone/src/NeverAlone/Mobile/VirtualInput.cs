using UnityEngine;

namespace NeverAlone.Mobile
{
	public class VirtualInput : MonoBehaviour
	{
		private struct PressAndReleaseButton
		{
			public string name;
			public int pressFrame;
		}
		/// <summary>
		/// At most 16 distinct buttons can be pending at once; further ones are dropped with an
		/// error.
		/// </summary>
		static PressAndReleaseButton[] m_pressAndReleaseButtons = new PressAndReleaseButton[16];
		public static void VirtualClick(InputAction.Action a)
		{
            VirtualGamepad vgp = FindObjectOfType<VirtualGamepad>();
			if(vgp == null)
			{
				if(Logging.logWarnings)
				{
				}
				return;
			}
			vgp.VirtualClick(a);
		}

		/// <summary>
		/// A second call for the same name just moves its press frame to the current one.
		/// </summary>
		public static void PressAndRelease(string button)
		{
			// save the button, jam out the t frame, fake out getbutton for a frame at the end of frame t

			int firstEmptyIndex = -1;
			for(int i = 0; i < m_pressAndReleaseButtons.Length; i++)
			{
				if(string.IsNullOrEmpty(m_pressAndReleaseButtons[i].name) && firstEmptyIndex < 0)
				{
					firstEmptyIndex = i;
				}
				else if(m_pressAndReleaseButtons[i].name == button)
				{
					m_pressAndReleaseButtons[i].pressFrame = Time.frameCount;
					return;
				}
			}

			if(firstEmptyIndex < 0)
			{
				Debug.LogError("max buttons pressed this frame");
				return;
			}
			m_pressAndReleaseButtons[firstEmptyIndex].name = button;
			m_pressAndReleaseButtons[firstEmptyIndex].pressFrame = Time.frameCount;
		}

		public static bool GetButtonDown(string button)
		{
			// Down in the frame after the press, so that every Update sees it, before or after
			// the one that pressed it: pressed on 10, down on 11.
			return GetPressFrame(button) == Time.frameCount - 1;
		}
		/// <summary>
		/// A faked button counts as held only on its down frame.
		/// </summary>
		public static bool GetButton(string button)
		{
			return GetButtonDown(button);
		}
		public static bool GetButtonUp(string button)
		{
			// Release reads as the frame after the down: pressed on 10, up on 12.
			return GetPressFrame(button) == Time.frameCount-2;
		}

		private static int GetPressFrame(string button)
		{
			for(int i = 0; i < m_pressAndReleaseButtons.Length; i++)
			{
				if(m_pressAndReleaseButtons[i].name == button)
				{
					return m_pressAndReleaseButtons[i].pressFrame;
				}
			}
			return -1;
		}

		void LateUpdate()
		{
			for(int i = 0; i < m_pressAndReleaseButtons.Length; i++)
			{
				if(string.IsNullOrEmpty(m_pressAndReleaseButtons[i].name))
				{
					continue;
				}
				// Slots are freed two frames after the press, so the up frame is still visible:
				// pressed on 10, freed on 12.
				if(m_pressAndReleaseButtons[i].pressFrame + 2 <= Time.frameCount)
				{
					m_pressAndReleaseButtons[i] = new PressAndReleaseButton();
				}
			}
		}
	}
}
