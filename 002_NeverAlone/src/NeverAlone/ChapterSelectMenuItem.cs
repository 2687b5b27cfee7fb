/*
 * Represents one chapter button. It shows or hides itself according to the save's unlock state,
 * and lazily loads a thumbnail from Resources named after its GameObject. Its chapter id comes
 * from the serialized field or, when that is empty, from the ZoneManager, using the button's menu
 * data as the level index.
 */
using NeverAlone;
using UnityEngine;

namespace NeverAlone
{
    [RequireComponent (typeof(MenuButton))]
    public class ChapterSelectMenuItem : MonoBehaviour
    {
        public bool m_alwaysUnlocked;
        public UITexture m_thumbnail;

        private Texture2D m_thumbnailImage;
        public string m_chapterId;
        private MenuButton m_menuButton;

        public bool ActivateIfUnlocked()
        {
            if(GetIsUnlocked())
            {
                this.gameObject.SetActive(true);
                return true;
            }
            else
            {
                this.gameObject.SetActive(false);
                return false;
            }
        }

        public void Load()
        {
            if(m_thumbnailImage == null)
            {
                // The texture is cached after the first load. For example, an object named X reads
                // Thumbnails/X_Thumbnail.
                m_thumbnailImage = Resources.Load<Texture2D>("Thumbnails/" + this.name + "_Thumbnail");
            }

            m_thumbnail.mainTexture = m_thumbnailImage;
        }

        void OnDestroy()
        {
            // The UITexture reference is dropped before the asset is unloaded, so nothing keeps
            // showing it.
            m_thumbnail.mainTexture = null;

            if (m_thumbnailImage != null)
            {
                Resources.UnloadAsset(m_thumbnailImage);
                m_thumbnailImage = null;
            }
        }

        public bool GetIsUnlocked()
        {
            if(m_alwaysUnlocked) { return true; }

            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            // Without a save manager, every chapter not flagged as always unlocked reads as
            // locked.
            if(slm == null)
            {
                return false;
            }

            return slm.IsChapterUnlocked(chapterId);
        }

        private string chapterId
        {
            get
            {
                if(string.IsNullOrEmpty(m_chapterId))
                {
                    ZoneManager zm = Game.Acquire<ZoneManager>();
                    // This returns null without caching, so a later call asks the ZoneManager
                    // again. Once an id is found, it is stored in m_chapterId.
                    if(zm == null)
                    {
                        return null;
                    }

                    m_chapterId = zm.GetChapterIdForLevelIndex(this.chapterIndex).ToString();
                }
                return m_chapterId;
            }
        }

        public int chapterIndex
        {
            get
            {
                return this.menuButton.m_menuData;
            }
        }

        private MenuButton menuButton
        {
            get
            {
                if(m_menuButton == null)
                {
                    m_menuButton = GetComponent<MenuButton>();
                }
                return m_menuButton;
            }
        }
    }
}
