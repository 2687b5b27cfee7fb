/*
 * Shows one of two sprites on its Image depending on an unlocked flag, and throws in Awake if
 * either sprite is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	[RequireComponent(typeof(Image))]
	public class DynamicPageControlIconBehavior : MonoBehaviour
	{
		[SerializeField] private Sprite m_unlockedSprite = null;
		[SerializeField] private Sprite m_lockedSprite = null;

		private Image m_image;
		/// <summary>
		/// Starts as true, but the sprite only changes when Unlocked is set. Until then the Image
		/// keeps whatever sprite it already had.
		/// </summary>
		private bool m_unlocked = true;

		public bool Unlocked
		{
			get
			{
				return m_unlocked;
			}

			set
			{
				m_unlocked = value;

				if (m_unlocked)
				{
					m_image.sprite = m_unlockedSprite;
				}
				else
				{
					m_image.sprite = m_lockedSprite;
				}
			}
		}

		private void Awake()
		{
			m_image = GetComponent<Image>();

			if (m_unlockedSprite == null)
			{
				throw new System.MissingFieldException("m_unlockedSprite");
			}

			if (m_lockedSprite == null)
			{
				throw new System.MissingFieldException("m_lockedSprite");
			}
		}
	}
}
