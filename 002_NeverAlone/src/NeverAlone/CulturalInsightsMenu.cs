/*
 * Builds and drives the cultural insights carousel. The first SetupMenu instantiates one item per
 * insight from InsightService. Every SetupMenu then runs DoLoad, which centers on the last
 * unlocked insight and loads item assets outward from it. While enabled, the menu listens for four
 * game events: a video download locks menu input and every item, and when the download finishes
 * the item is centered and played, or input is restored on failure. Placeholder textures loaded
 * here are shared by all items and unloaded on destroy.
 */
using System;
using System.Collections;
using UnityEngine;
using MIVIRO;

namespace NeverAlone
{
    public class CulturalInsightsMenu : MenuPanel
    {
        public UIScrollView m_scrollView;
        public SpringPanel m_springPanel;
        public UIGrid m_itemsParent;
        public UICenterOnChild m_centerOnChild;
        public MenuPanel m_checkConnectionAlert;
        public UILabel m_unlockedOfTotalCountLabel;

        // Cultural Insights
        public CulturalInsightsMenuItem m_menuItemPrefab;
        public CulturalInsightsMenuItem[] m_menuInsightItems;

        private bool m_hasSetupMenu = false;

        private Texture2D m_thumbnailUnloaded;
        private Texture2D m_thumbnailLocked;

        private void OnEnable()
        {
            GameEventManager.Instance.Subscribe(OnPromptCheckInternetConnection, GameEvent.PromptCheckInternetConnection);
            GameEventManager.Instance.Subscribe(OnInsightVideoDownloadStart, GameEvent.InsightVideoDownloadStart);
            GameEventManager.Instance.Subscribe(OnInsightVideoDownloadDone, GameEvent.InsightVideoDownloadDone);
            GameEventManager.Instance.Subscribe(OnInsightVideoPlayRequest, GameEvent.InsightVideoPlayRequest);

            NetworkService.TestInternetConnection(null);

            // Clears any input lock still set from before the menu was disabled.
            DisableInputForDownload(false);
        }

        private void OnDisable()
        {
            Unsubscribe();
        }

        private void OnDestroy()
        {
            Cleanup();
        }

        private void Unsubscribe()
        {
            GameEventManager.Instance.Unsubscribe(OnPromptCheckInternetConnection, GameEvent.PromptCheckInternetConnection);
            GameEventManager.Instance.Unsubscribe(OnInsightVideoDownloadStart, GameEvent.InsightVideoDownloadStart);
            GameEventManager.Instance.Unsubscribe(OnInsightVideoDownloadDone, GameEvent.InsightVideoDownloadDone);
            GameEventManager.Instance.Unsubscribe(OnInsightVideoPlayRequest, GameEvent.InsightVideoPlayRequest);
        }

        private void Cleanup()
        {
            Unsubscribe();
            UnloadTexture(ref m_thumbnailUnloaded);
            UnloadTexture(ref m_thumbnailLocked);
        }

        private void OnInsightVideoDownloadStart(GameEvent evt, GameObject src, GameEventArgs args)
        {
            // Recenters only when the downloading item is not already centered. Input then stays
            // locked until a done event arrives.
            if (m_centerOnChild.centeredObject != src)
            {
                m_centerOnChild.CenterOn(src.transform);
            }
            DisableInputForDownload(true);
        }

        private void DisableInputForDownload(bool disable)
        {
            AcceptInput(!disable);

            if (m_menuInsightItems == null) { return; }

            foreach (CulturalInsightsMenuItem item in m_menuInsightItems)
            {
                item.Disable(disable);
            }
        }

        private void OnInsightVideoPlayRequest(GameEvent evt, GameObject src, GameEventArgs args)
        {
            CenterOnItemThenPlay(src.GetComponent<CulturalInsightsMenuItem>());
        }

        private void OnInsightVideoDownloadDone(GameEvent evt, GameObject src, GameEventArgs args)
        {
            CenterOnItemThenPlay(src.GetComponent<CulturalInsightsMenuItem>());
        }

        private void CenterOnItemThenPlay(CulturalInsightsMenuItem item)
        {
            // Any status other than DOWNLOADED counts as a failure: input comes back and nothing
            // plays.
            if (item.downloadStatus != DownloadStatus.DOWNLOADED)
            {
				// failed to download
                DisableInputForDownload(false);
				return;
			}

            if(m_centerOnChild.centeredObject == item.gameObject)
            {
                DisableInputForDownload(false);
                item.Play();
            }
            else
            {
                // This is a one-shot callback. It clears itself first, so later centering does not
                // replay the item.
                m_centerOnChild.onFinished = () =>
                {
                    m_centerOnChild.onFinished = null;
                    item.Play();
                    DisableInputForDownload(false);
                };
                m_centerOnChild.CenterOn(item.transform);
            }
        }

        private void OnPromptCheckInternetConnection(GameEvent evt, GameObject src, GameEventArgs args)
        {
            MenuPanel menuPanel = this.GetComponent<MenuPanel>();
            // The alert is pushed only when this panel is on top, so it never stacks behind
            // another menu.
            if(menuPanel.isTopPanel)
            {
                menuPanel.PushMenu(m_checkConnectionAlert);
            }
        }

        private void UnloadTexture(ref Texture2D t)
        {
            if (t == null) { return; }

            // The field is cleared before unloading, so it never points at an unloaded asset. A
            // null field is a no-op.
            Texture2D toUnload = t;
            t = null;
            Resources.UnloadAsset(toUnload);
        }

        public override void SetupMenu(bool top)
        {
            DoSetupMenu();
            StartCoroutine(DoLoad());
        }

        private void DoSetupMenu()
        {
            // The guard makes the build run once per instance, while DoLoad still runs on each
            // SetupMenu.
            if (m_hasSetupMenu) { return; }
            m_hasSetupMenu = true;

            m_centerOnChild.Recenter();

            if (m_thumbnailUnloaded == null)
            {
                m_thumbnailUnloaded = (Texture2D)Resources.Load("Thumbnails/CI_DEFAULT_Thumbnail", typeof(Texture2D));
            }
            if (m_thumbnailLocked == null)
            {
                m_thumbnailLocked = (Texture2D)Resources.Load("Thumbnails/CI_LOCKED_Thumbnail", typeof(Texture2D));
            }

            InsightService insightService = Game.Acquire<InsightService>();
            insightService.Load();

            // build cultural insights records
            m_menuInsightItems = new CulturalInsightsMenuItem[insightService.insights.Length];
            for (int i = 0; i < m_menuInsightItems.Length; i++)
            {
                CulturalInsightsMenuItem menuItem = Instantiate(m_menuItemPrefab) as CulturalInsightsMenuItem;
                menuItem.InitInsightItem(insightService.insights[i], m_thumbnailUnloaded, m_thumbnailLocked);
                menuItem.OnMenuLoadComplete(false);
                // Parenting with worldPositionStays false and resetting the scale keeps the
                // prefab's local layout under the grid before Reposition arranges the items.
                menuItem.transform.SetParent(m_itemsParent.transform, false);
                menuItem.transform.localScale = Vector3.one;
                m_menuInsightItems[i] = menuItem;
            }

            m_itemsParent.Reposition();
            FindMenuItems(true);
        }

        private IEnumerator DoLoad()
        {
            InsightService insightService = Game.Acquire<InsightService>();
            // Scrolling and auto-centering stay off until every asset has loaded.
            m_scrollView.enabled = false;
            m_centerOnChild.enabled = false;

            // find the last unlocked insight
            int centerItemIndex = 0;
            // Matches each item's insightName against the last unlocked insight's m_thumbnail. If
            // there is no match or nothing is unlocked, the first item is centered.
            if (insightService.lastUnlocked != null)
            {
                for (int i = 0; i < m_menuInsightItems.Length; i++)
                {
                    if (m_menuInsightItems[i].insightName == insightService.lastUnlocked.m_thumbnail)
                    {
                        centerItemIndex = i;
                        break;
                    }
                }
            }

			// set our item status and wait for the end of the frame to center on it
            foreach (CulturalInsightsMenuItem item in m_menuInsightItems)
            {
                item.OnMenuLoadComplete(false);
            }

            // set the unlocked count label
            string unlockedFormat = "{0} / {1} ";
            MIVIRO.Localization loc = Game.Acquire<MIVIRO.Localization>();
            if (loc != null)
            {
                unlockedFormat += loc.GetString("UI.CulturalContent.Unlocked");
            }
            m_unlockedOfTotalCountLabel.text = string.Format(unlockedFormat, insightService.insightsUnlocked, insightService.insightsTotal);

            yield return new WaitForEndOfFrame();

            m_centerOnChild.CenterOn(m_menuInsightItems[centerItemIndex].transform);
            // Snaps to the centered item instead of animating.
            if (m_springPanel != null)
            {
                m_springPanel.strength = float.MaxValue;
            }

            // Load nearby assets
            for (int i = 0; centerItemIndex + i < m_menuInsightItems.Length || centerItemIndex - i >= 0; i++)
            {
                int after = centerItemIndex + i;
                int before = centerItemIndex - i;

                if (after < m_menuInsightItems.Length)
                {
                    yield return StartCoroutine(m_menuInsightItems[after].Load());
                }
                if (after != before  && before >= 0)
                {
                    yield return StartCoroutine(m_menuInsightItems[before].Load());
                }
            }

            yield return null;

            foreach (CulturalInsightsMenuItem item in m_menuInsightItems)
            {
                item.OnMenuLoadComplete(true);
            }

            yield return null;

            GC.Collect();

            m_scrollView.enabled = true;
            if (m_centerOnChild != null)
            {
                m_centerOnChild.enabled = true;
            }
        }
    }
}
