/*
 * Drives a tabbed toolbar in a menu page. The child Toggles form the tabs of a ToggleGroup, and
 * the cycle-icons marker moves under whichever toggle turns on. While the parent page is active,
 * Update reads the master input device, ignoring the virtual gamepad. Tab actions or the Debug
 * axis step through the tabs, and a step past either end clicks the edge button instead. Close
 * actions unpause and pop the page. The button highlight is an IEnumerator that Update advances by
 * hand, not a started coroutine.
 */
using NeverAlone.Mobile;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NeverAlone.UI {
	[RequireComponent(typeof(ToggleGroup))]
	public class ToolbarBehavior : MonoBehaviour { 
		#region Member Variables
		[SerializeField] private float m_buttonHighlightTime = 0.15f;

		[SerializeField] private InputAction.Action m_closeMenuAction = InputAction.Action.Special;
		[SerializeField] private InputAction.Action m_closeMenuAltAction = InputAction.Action.Pause; 

		private ToggleGroup m_toggleGroup = null;
		private List<Toggle> m_toggles = null;

		/// <summary>
		/// Advanced only in Update while the page is active, so the highlight freezes whenever the
		/// page is inactive.
		/// </summary>
		private IEnumerator m_highlightRoutine = null;

		[SerializeField] private UIPageBehavior m_parentPage = null;
		[SerializeField] private RectTransform m_cycleIconsObject = null;

		[SerializeField] private Button m_rightButton = null;
		[SerializeField] private Button m_leftButton = null;
		#endregion

		#region Member Functions
		public void ShowAchievementsWindow() {
			GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements, gameObject, null);
			StopAllCoroutines();
			// Restarts the connection check, so repeated presses do not stack checks.
			StartCoroutine(TestInternetConnectionRoutine());
		}

		public void ResumeGame() {
			UIManager UIManager = Game.AcquireComponent<UIManager>();
			UIManager.Unpause();
		}
		
		public void SetTabActive(int index) {
			if (index < m_toggles.Count && index >= 0) {
				Toggle toggle = m_toggles[index];
				// Turning the toggle on also triggers OnToggleChanged, which centers the marker
				// too.
				toggle.isOn = true;
				m_toggleGroup.NotifyToggleOn(toggle);

				CenterCycleIconsObjectOn(toggle.transform);
			}
		}

		/// <summary>
		/// Every tab of the given type is activated in turn, so the last match wins.
		/// </summary>
		public void SetTabActive(ToolbarTabBehavior.TabType type) {
			for (int i = 0; i < m_toggles.Count; ++i) {
				ToolbarTabBehavior tab = m_toggles[i].GetComponent<ToolbarTabBehavior>();

				if (tab && tab.Type == type) {
					SetTabActive(i);
				}
			}
		}

		private void Awake() {
			// Tab indices follow hierarchy order. Toggles that are inactive at Awake are not
			// included.
			m_toggles = new List<Toggle>(GetComponentsInChildren<Toggle>());
			m_toggleGroup = GetComponent<ToggleGroup>();

			if (m_parentPage == null) {
				throw new System.MissingFieldException("m_parentPage");
			}

			if (m_cycleIconsObject == null) {
				throw new System.MissingFieldException("m_cycleIconsObject");
			}

			// Listeners added here are removed in OnDestroy.
			for (int i = 0; i < m_toggles.Count; ++i) {
				m_toggles[i].onValueChanged.AddListener(OnToggleChanged); 
			}
		}

		private void OnDestroy() {
			for (int i = 0; i < m_toggles.Count; ++i) {
				m_toggles[i].onValueChanged.RemoveListener(OnToggleChanged);
			}
		}

		private void Update() {
			if (m_parentPage.Active) {
				if (m_highlightRoutine != null && !m_highlightRoutine.MoveNext()) {
					m_highlightRoutine = null;
				}
				
				InputDevice theInput = InputSystem.MasterInputDevice;
				if (theInput != null && !(theInput is VirtualGamepadInputDevice)) {
					float debugAxisDelta = 0.0f;
					// The Debug value is negated, so a positive value goes to the previous tab.
					if (theInput.GetActionDown(InputAction.Action.Debug)) {
						debugAxisDelta = theInput.GetActionValue(InputAction.Action.Debug) * -1.0f;
					}

					if (theInput.GetActionDown(InputAction.Action.UIPrevTab) || debugAxisDelta < 0.0f) {
						OffsetSelectedTabIndexBy(-1);
					}
					else if (theInput.GetActionDown(InputAction.Action.UINextTab) || debugAxisDelta > 0.0f) {
						OffsetSelectedTabIndexBy(1);
					}

					// Order: cancel sound, unpause, then pop the page.
					if (theInput.GetActionDown(m_closeMenuAction) || theInput.GetActionDown(m_closeMenuAltAction)) {
						AudioController.Play("SFX_Menu_Cancel");

						ResumeGame();
						m_parentPage.PopUIPage();
					}
				}
			}
		}

		/// <summary>
		/// Returns the last toggle that is on, or -1 when none is.
		/// </summary>
		private int GetSelectedTabIndex() {
			int selected = -1;
			for (int i = 0; i < m_toggles.Count; ++i) {
				if (m_toggles[i].isOn) {
					selected = i;
				}
			}
			
			return selected;
		}

		private void OffsetSelectedTabIndexBy(int indexOffset) {
			int selected = GetSelectedTabIndex();
			
			if (selected != -1 && m_toggles.Count > 0) {
				selected += indexOffset;
				// Clamps at the ends and clicks the edge button. Example: with 3 tabs and tab 0
				// selected, -1 stays on 0 and presses m_leftButton.
				if (selected < 0) {
					selected = 0;
					
					if (m_leftButton) {
						PressButton(m_leftButton);
					}
				}
				else if (selected >= m_toggles.Count) {
					selected = m_toggles.Count - 1;
					
					if (m_rightButton) {
						PressButton(m_rightButton);
					}
				}
				
				SetTabActive(selected);
			}
		}

		private void PressButton(Button button) {
			var pointerEventData = new PointerEventData(EventSystem.current);

			// Sends a synthetic click through the current EventSystem, then shows the pressed
			// sprite.
			ExecuteEvents.Execute( button.gameObject, pointerEventData, ExecuteEvents.pointerClickHandler);
			
			// This only stops a running connection check. The highlight is not a coroutine and is
			// replaced by the assignment below.
			StopAllCoroutines();
			m_highlightRoutine = HighlightButtonRoutine(button);
		}

		private IEnumerator HighlightButtonRoutine(Button button) {
			float timer = 0.0f;
			// Shows the pressed sprite for m_buttonHighlightTime seconds of unscaled time, then
			// clears the override.
			button.image.overrideSprite = button.spriteState.pressedSprite;
			while (timer < m_buttonHighlightTime) {
				yield return null;
				timer += Time.unscaledDeltaTime;
			}
			button.image.overrideSprite = null;
		}


		// -------
		// Events.
		// -------
		private void OnToggleChanged(bool toggled) {
			// The changed toggle is not passed in, so the selected tab is looked up again.
			if (toggled) {
				int tabIndex = GetSelectedTabIndex();
				if (tabIndex >= 0 && tabIndex < m_toggles.Count) {
					CenterCycleIconsObjectOn(m_toggles[tabIndex].transform);
				}
			}
		}

		// ---------------
		// Private Methods
		// ---------------
		private void CenterCycleIconsObjectOn(Transform trans) {
			// Reparenting and then zeroing the local position centers the marker on the tab.
			m_cycleIconsObject.SetParent(trans);
			m_cycleIconsObject.localPosition = Vector3.zero;
		}

		private IEnumerator TestInternetConnectionRoutine() {
			// Does nothing when already connected. Otherwise it requests a test and polls each
			// frame for up to 2 s of unscaled time. It stops quietly on success and prompts the
			// achievements login on timeout.
			if (!NetworkService.hasInternetConnection) {
				NetworkService.TestInternetConnection(null);

				float timer = 2.0f;
				do {
					yield return null;

					// Success, stop.
					if (NetworkService.hasInternetConnection) {
						yield break;
					}
					
					timer -= Time.unscaledDeltaTime;
				} while (timer > 0.0f);

				GameEventManager.Instance.FireEvent(GameEvent.PromptAchievementsServiceLogin, null, null);
			}
		}
		#endregion
	}
}
