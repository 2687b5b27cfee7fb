/*
 * Exposes the fill amount of an assigned Image as a progress value. Awake throws when no Image is
 * assigned, so the setup error shows on load rather than on first use.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace NeverAlone.UI {
	public class ProgressBar : MonoBehaviour {
		#region Member Variables
		[SerializeField] private Image m_fillImage = null;
		#endregion

		#region Member Properties
		public float Value {
			get { return m_fillImage.fillAmount; }
			set { m_fillImage.fillAmount = value; }
		}
		#endregion

		#region Member Functions
		private void Awake() {
			if (m_fillImage == null) {
				throw new System.MissingFieldException("m_fillImage");
			}
		}
		#endregion
	}
}
