/*
 * Controls a language picker panel. OnShow activates the panel and scrolls the picker to the child
 * whose long code matches the current game language. The cancel and confirm buttons each play
 * their sound and then raise a UnityEvent; confirm passes the Language of whichever item the
 * scroll rect has focused at that moment. Awake checks the required references, Start adds the
 * button listeners, and OnDestroy removes them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using MIVIRO;

namespace NeverAlone.UI
{
	public class LanguagePickerBehavior : MonoBehaviour
	{
		public Language HighlightedLanguage
		{
			get
			{
				// When nothing is focused, or the focused item is not a language item, the
				// property returns null, so onConfirm listeners can receive null.
				LanguagePickerItemBehavior focusedItem = m_pickerRect.FocusedItem as LanguagePickerItemBehavior;

				if (focusedItem != null)
				{
					return focusedItem.Language;
				}
			
				return null;
			}
		}

		[System.Serializable]
		public class CancelEvent : UnityEvent {}
		[System.Serializable]
		public class ConfirmEvent : UnityEvent<Language> {}

		[SerializeField] private Button m_cancelButton = null;
		[SerializeField] private Button m_confirmButton = null;

		[SerializeField] private CancelEvent m_onCancel = new CancelEvent();
		public CancelEvent onCancel 
		{ 
			get { return m_onCancel; }
			set { m_onCancel = value; }
		}

		[SerializeField] private ConfirmEvent m_onConfirm = new ConfirmEvent();
		public ConfirmEvent onConfirm
		{ 	
			get { return m_onConfirm; }
			set { m_onConfirm = value; }
		
		}

		[SerializeField] private PickerScrollRect m_pickerRect = null;
		[SerializeField] private PickerLayoutGroup m_pickerLayout = null;

		/// <summary>
		/// Ids passed to AudioController.Play when the matching button is pressed.
		/// </summary>
		[SerializeField] private string m_onConfirmAudioId = "SFX_Menu_Accept";
		[SerializeField] private string m_onCancelAudioId = "SFX_Menu_Cancel";

		private List<LanguagePickerItemBehavior> m_languageItems = null;

		public void OnShow()
		{
			gameObject.SetActive(true);

			// go through all the language item to Scroll to
            // and highlight the language we are using

            GameSettingsService gameSettingsService = Game.Acquire<GameSettingsService>();
            
			// The index passed to ScrollToOnInit is the child's sibling index, which also counts
			// children without a LanguagePickerItemBehavior. The loop stops at the first match,
			// and if no child matches, no scroll is requested.
			for (int i = 0; i < m_pickerRect.content.childCount; ++i)
            {
				LanguagePickerItemBehavior langPickerItem
					= m_pickerRect.content.GetChild(i).GetComponent<LanguagePickerItemBehavior>();

				if (langPickerItem != null)
				{
					if (langPickerItem.LanguageLongCode == gameSettingsService.Language.m_longcode)
					{
						m_pickerRect.ScrollToOnInit(i);
						break;
					}
				}
            }
       }

	       public void OnHide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Throws as soon as the object loads, so a missing reference surfaces at once rather than
		/// on the first click.
		/// </summary>
		private void Awake()
		{
			if (m_pickerRect == null)
			{
				throw new System.MissingFieldException("m_pickerRect");
			}

			if (m_cancelButton == null)
			{
				throw new System.MissingFieldException("m_cancelButton");
			}

			if (m_confirmButton == null)
			{
				throw new System.MissingFieldException("m_confirmButton");
			}
		}

		private void Start()
		{
			m_cancelButton.onClick.AddListener(OnCancelButtonPressed);
			m_confirmButton.onClick.AddListener(OnConfirmButtonPressed);
		}

		private void OnDestroy()
		{
			m_cancelButton.onClick.RemoveListener(OnCancelButtonPressed);
			m_confirmButton.onClick.RemoveListener(OnConfirmButtonPressed);
		}

		private void OnCancelButtonPressed()
		{
			AudioController.Play(m_onCancelAudioId);
			m_onCancel.Invoke();
		}

		private void OnConfirmButtonPressed()
		{
			AudioController.Play(m_onConfirmAudioId);
			// The sound plays before listeners run, and the language is read at the moment of the
			// press.
			m_onConfirm.Invoke(HighlightedLanguage);
		}
	}
}
