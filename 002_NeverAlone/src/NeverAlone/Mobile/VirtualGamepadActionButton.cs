/*
 * Drives one on-screen action button's prompt tween, visibility and pressed highlight from action
 * bit masks that the layout and panel pass in. The handlers only record the new state and set
 * enabled to true. LateUpdate then applies that state to the UITweener and the UIWidget alpha, and
 * usually disables the component again. Awake must run first, because it caches both components
 * that LateUpdate uses.
 */
using UnityEngine;

namespace NeverAlone.Mobile
{
	public class VirtualGamepadActionButton : MonoBehaviour
	{
		/// <summary>
		/// A bit mask ANDed with incoming flags, and any overlap counts as a match: with m_actions
		/// 0b0101, flags 0b0100 match and flags 0b0010 don't.
		/// </summary>
		public int			m_actions;					// who are the actions for?
		public bool			m_onlyVisibleWhenPrompting;	// if true, we deactivate when we're not showing stuff
		
		UITweener			m_prompt;
		UIWidget			m_widget;

		bool				isDisplayingPressed			{ get; set; }
		bool				isPrompting					{ get; set; }
		bool				isVisible					{ get; set; }


		// Use this for initialization
		void Awake()
		{
			m_prompt = GetComponent<UITweener>();
			m_widget = GetComponent<UIWidget>();

			// These starting values match the idle result of LateUpdate's not-prompting branch:
			// tween off and widget fully opaque.
			m_prompt.enabled = false;
			m_widget.alpha = 1;
			isVisible = true;

			isPrompting = false;

			// not using Update so we don't have a per-instance overhead
			enabled = false;

			if(m_onlyVisibleWhenPrompting)
			{
				// A prompt-only button stays deactivated until OnPromptForActions reports one of
				// its actions.
				gameObject.SetActive(false);
			}
		}

		public void OnPromptForActions(int promptForActionsFlags, ref bool changeParentVis)
		{
			// This is only set to true for prompt-only buttons whose actions are being prompted,
			// and the layout then shows the dpad.
			changeParentVis = false;
			bool curIsPrompting = 0 != (promptForActionsFlags & m_actions);
			if(m_onlyVisibleWhenPrompting)
			{
				gameObject.SetActive(curIsPrompting);
				changeParentVis = curIsPrompting;
			}

			// no-op
			if(curIsPrompting == m_prompt.enabled)
			{
				return;
			}
		
			// weren't prompting, now are - or vice versa
			if(isPrompting != curIsPrompting)
			{
				isPrompting = curIsPrompting;
				enabled = true;
			}
		}

		public void OnActionVisibilitiesUpdated(int actionFlags)
		{
			bool curIsVisible = (0 != (actionFlags & m_actions));
			if(curIsVisible != isVisible)
			{
				isVisible = curIsVisible;
				enabled = true;
			}
			// A prompt-only button is deactivated whenever its actions are hidden, even when
			// isVisible didn't change.
			if(!curIsVisible && m_onlyVisibleWhenPrompting)
			{
				gameObject.SetActive(false);
			}
		}

		public void OnDisplayActionPressedExclusive(InputAction.Action a)
		{
			// The panel sends one action to every button, so the matching buttons highlight and
			// all the others clear their highlight.
			if(InputAction.IsSet(a, m_actions))
			{
                BroadcastMessage("OnHighlight", true, SendMessageOptions.DontRequireReceiver);
				isDisplayingPressed = true;
			}
			else
			{
                BroadcastMessage("OnHighlight", false, SendMessageOptions.DontRequireReceiver);
				isDisplayingPressed = false;
			}

			enabled = true;
		}

		// lets UI touches also show virtual click buttons
		private void OnFakePress(InputAction.Action a)
		{
			if (InputAction.IsSet(a, m_actions))
			{
				BroadcastMessage("OnPress", true);
			}
		}

		private void OnFakeRelease(InputAction.Action a)
		{
			if (InputAction.IsSet(a, m_actions))
			{
				BroadcastMessage("OnPress", false);
			}
		}

		// take care of our updating
		void LateUpdate()
		{
			// While hidden, or while pressed, this method never sets enabled to false, so it keeps
			// running every frame until the not-pressed branch is reached.
			if (!isVisible)
			{
				m_prompt.enabled = false;
				m_widget.alpha = 0f;
			}
			else
			{
				if (isDisplayingPressed)
				{
					// A press cancels the prompt once and restores full alpha.
					if (isPrompting)
					{
						isPrompting = false;
						m_prompt.enabled = false;
						m_widget.alpha = 1f;
					}
				}
				else
				{
					if (isPrompting)
					{
						// The tween restarts from its beginning each time this branch runs.
						m_prompt.ResetToBeginning();
						m_prompt.enabled = true;
                        BroadcastMessage("OnHighlight", true, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						m_prompt.enabled = false;
						m_widget.alpha = 1f;
                        BroadcastMessage("OnHighlight", false, SendMessageOptions.DontRequireReceiver);
					}
					enabled = false;
				}
			}
		}
	}
}
