/*
 * Ties one toolbar tab to a UI page. OnValueChanged shows the page and plays the activation sound
 * when the tab turns on while the page is inactive. It hides the page when the tab turns off while
 * the page is active. Start throws when no page is assigned.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace NeverAlone.UI {
	public class ToolbarTabBehavior : MonoBehaviour { 
		public enum TabType {
			Insights,
			ChapterSelect,
			Options
		};

		#region Member Variables
		[SerializeField] private UIPageBehavior m_uiPage = null;
		/// <summary>
		/// 0 is Insights, the first member; ToolbarBehavior matches tabs by this type.
		/// </summary>
		[SerializeField] private TabType m_type = 0;

		[SerializeField] private string m_onActivatedAudioId = "SFX_Menu_Highlight";
		#endregion

		#region Member Properties
		public TabType Type {
			get { return m_type; }
		}
		#endregion

		#region Member Functions
		private void Start () {
			if (m_uiPage == null) {
				throw new System.MissingFieldException("m_uiPage");
			}
		}

		public void OnValueChanged(bool active) {
			// The activeSelf checks skip a show or hide, and the sound, when the page already has
			// that state.
			if (active && !m_uiPage.gameObject.activeSelf) {
				m_uiPage.OnShow(true);
				AudioController.Play(m_onActivatedAudioId);
			}
			else if (!active && m_uiPage.gameObject.activeSelf) {
				m_uiPage.OnHide(true);
			}
		}
		#endregion
	}
}
