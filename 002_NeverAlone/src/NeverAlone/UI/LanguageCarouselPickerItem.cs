/*
 * Carousel item holding a set of language toggles among its children, which a physical controller
 * can step through. While the item is focused, the previous and next actions move the selection
 * with wrap-around. Selecting an item switches its toggle on and moves the indicator, and the
 * toggle then applies the language itself. On start and on each focus, the selection is synced to
 * the language saved in the game settings. The canvas group accepts input and raycasts only while
 * the item is focused.
 */
using System.Collections.Generic;

using UnityEngine;

namespace NeverAlone.UI
{
	public class LanguageCarouselPickerItem : CarouselPickerItemBehavior
	{
		[SerializeField]
		private CanvasGroup m_canvasGroup;

		/// <summary>
		/// Filled once in Awake in hierarchy order; m_selectedIndex indexes into this list.
		/// </summary>
		private List<LanguageToggleBehavior> m_languageItems;
		private int m_selectedIndex;

		[SerializeField]
		private InputAction.Action m_prevAction = InputAction.Action.Interact;
		[SerializeField]
		private InputAction.Action m_nextAction = InputAction.Action.Toggle;

		public override void OnFocused()
		{
			// Resyncs to the saved language before the base focus handling runs, since the setting
			// may have changed while the item was unfocused.
			SelectCurrentLanguageItem();
			base.OnFocused();
			m_canvasGroup.interactable = true;
			m_canvasGroup.blocksRaycasts = true;
		}

		public override void OnUnfocused()
		{
			base.OnUnfocused();
			m_canvasGroup.interactable = false;
			m_canvasGroup.blocksRaycasts = false;
		}

		protected override void Awake()
		{
			base.Awake();

			m_languageItems = new List<LanguageToggleBehavior>(
				GetComponentsInChildren<LanguageToggleBehavior>());

			if(m_canvasGroup == null)
			{
				throw new System.MissingFieldException("m_canvasGroup");
			}
		}

		protected override void Start()
		{
			base.Start();

			SelectCurrentLanguageItem();
		}

		private void Update()
		{
			if(Focused)
			{
				InputDevice device = InputSystem.MasterInputDevice;
				if(device != null && !(device is Mobile.VirtualGamepadInputDevice))
				{
					// The previous action is checked first, so if both go down in the same frame
					// only the step back happens.
					if(device.GetActionDown(m_prevAction))
					{
						SelectPrevItem();
					}
					else if(device.GetActionDown(m_nextAction))
					{
						SelectNextItem();
					}
				}
			}
		}

		private void SelectNextItem()
		{
			int nextIndex = m_selectedIndex + 1;
			// Wraps around at the end. For example, with 3 items, index 2 steps to 0.
			if(nextIndex >= m_languageItems.Count)
			{
				nextIndex = 0;
			}

			SelectItem(nextIndex);
		}

		private void SelectPrevItem()
		{
			int prevIndex = m_selectedIndex - 1;
			// With 3 items, index 0 steps back to 2; an empty list gives -1, which SelectItem
			// ignores.
			if(prevIndex < 0)
			{
				prevIndex = m_languageItems.Count - 1;
			}

			SelectItem(prevIndex);
		}

		private void SelectItem(int index)
		{
			// Out-of-range indices are ignored and leave the selection unchanged.
			if(index >= 0 && index < m_languageItems.Count)
			{
				m_selectedIndex = index;

				LanguageToggleBehavior item = m_languageItems[index];
				item.Select();
			}
		}

		private void SelectCurrentLanguageItem()
		{
			GameSettingsService settingsService = Game.Acquire<GameSettingsService>();
			if(settingsService != null)
			{
				string longCode = settingsService.Language.m_longcode;

				// If no toggle matches the saved code, the current selection index is kept.
				for(int i = 0; i < m_languageItems.Count; ++i)
				{
					LanguageToggleBehavior i18nToggle = m_languageItems[i];
					if(i18nToggle.LanguageLongCode == longCode)
					{
						SelectItem(i);
						break;
					}
				}
			}
		}
	}
}
