/*
 * Shows one of two sprites on a UI Image to mark an item as locked or unlocked. Awake throws
 * MissingFieldException if any of the three serialized references is unassigned, then puts the
 * locked sprite in the Image's base sprite and starts locked. Unlocking sets overrideSprite to the
 * unlocked sprite. Locking clears overrideSprite, so the locked base sprite shows again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    public class ChapterSelectInsightIconBehavior : MonoBehaviour
    {
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Sprite m_unlockedSprite;
        [SerializeField]
        private Sprite m_lockedSprite;
        private bool m_unlocked;

        public bool Unlocked
        {
            get { return m_unlocked; }
            set { SetUnlocked(value); }
        }

        void Awake()
        {
            if (m_image == null)
            {
                throw new MissingFieldException("m_image");
            }
            if (m_unlockedSprite == null)
            {
                throw new MissingFieldException("m_unlockedSprite");
            }
            if (m_lockedSprite == null)
            {
                throw new MissingFieldException("m_lockedSprite");
            }

            m_image.sprite = m_lockedSprite;
            SetUnlocked(false);
        }

        private void SetUnlocked(bool unlocked)
        {
            m_unlocked = unlocked;
            if (m_unlocked)
            {
                m_image.overrideSprite = m_unlockedSprite;
            }
            else
            {
                m_image.overrideSprite = null;
            }

        }
    }
}
