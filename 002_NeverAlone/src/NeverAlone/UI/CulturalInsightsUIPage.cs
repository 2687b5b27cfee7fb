/*
 * Builds the insight picker each time it is shown. It calls InsightUnlocked for ids "1" and "2",
 * then copies unlock and viewed state from the saved unlocked-insights dictionary onto each
 * carousel item and its page icon. Each item then starts its size lookup, and the picker scrolls
 * to the most recently unlocked insight. While enabled, the page listens for
 * PromptCheckInternetConnection, which carousel items fire when a download cannot connect or
 * fails, and answers with an error popup. Enabling it also asks InsightService to load.
 */
using System;
using System.Collections.Generic;
using MIVIRO.UI;
using static Insight;
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    public class CulturalInsightsUIPage : PickerUIPage
    {
        [SerializeField]
        private ErrorUIPage m_connectionErrorPrefab;
        [SerializeField]
        private DynamicPageControl m_pageControl;

        /// <summary>
        /// Collected in Awake. Its index i also addresses m_pageControl.Icons, so there must be at
        /// least as many icons as items.
        /// </summary>
        List<CulturalInsightCarouselItem> m_carouselItems;

        public override void OnShow(bool doTransition)
        {
            base.OnShow(doTransition);

            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            if(saveLoadManager)
            {
                saveLoadManager.InsightUnlocked("1", false, true);
                saveLoadManager.InsightUnlocked("2", false, true);
                var unlockedInsights = saveLoadManager.GetUnlockedInsightsDictionary();
                for(int i = 0; i < m_carouselItems.Count; ++i)
                {
                    var item = m_carouselItems[i];
                    // ChildIndex records the item's list position, which ShareInsight passes to
                    // its popup.
                    item.ChildIndex = i;
                    global::Insight.UnlockedInsight insight;
                    if(unlockedInsights.TryGetValue(item.InsightID, out insight))
                    {
                        item.IsUnlocked = true;
                        // An item counts as new until its saved m_amountViewed is above 0. For
                        // example, 0.0 marks it new and 1.0 does not.
                        item.IsNew = !(insight.m_amountViewed > 0.0f);
                        m_pageControl.Icons[i].Unlocked = true;
                    }
                    else
                    {
                        item.IsUnlocked = false;
                        item.IsNew = false;
                        m_pageControl.Icons[i].Unlocked = false;
                    }
                    // Runs after IsUnlocked is set, because the item's size lookup only starts for
                    // unlocked items.
                    item.OnShow();
                }
            }
            // Also runs when no SaveLoadManager exists, in which case it returns without
            // scrolling.
            ScrollPickerToLatestUnlocked();
        }

        public override void OnHide(bool doTransition)
        {
            UnityEngine.UI.ScrollRect scrollRect = GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            // Stops scroll inertia before the base hide, so the carousel does not keep moving
            // while hidden.
            scrollRect.StopMovement();
            base.OnHide(doTransition);

            return;
        }

        protected override void Awake()
        {
            base.Awake();
            m_carouselItems = new List<CulturalInsightCarouselItem>(GetComponentsInChildren<CulturalInsightCarouselItem>());
            if(m_scrollRect == null)
            {
                throw new MissingFieldException("m_scrollRect");
            }
            if(m_connectionErrorPrefab == null)
            {
                throw new MissingFieldException("m_connectionErroPrefab");
            }
            if(m_pageControl == null)
            {
                throw new MissingFieldException("m_pageControl");
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        void OnEnable()
        {
            GameEventManager.Instance.Subscribe(OnPromptCheckInternetConnection, GameEvent.PromptCheckInternetConnection);

            InsightService insightService = Game.Acquire<InsightService>();
            insightService.Load();
        }

        void OnDisable()
        {
            GameEventManager.Instance.Unsubscribe(OnPromptCheckInternetConnection, GameEvent.PromptCheckInternetConnection);
        }

        private void OnPromptCheckInternetConnection(GameEvent evt, GameObject src, GameEventArgs args)
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if(uiManager)
            {
                // Each event instantiates and pushes its own popup under the canvas root. Nothing
                // happens when no UIManager is found.
                ErrorUIPage popup = Instantiate(m_connectionErrorPrefab) as ErrorUIPage;
                popup.transform.SetParent(uiManager.CanvasRoot, false);
                uiManager.m_uiStack.Push(popup, UIStack.TransitionType.Intro);
            }
        }

        private void ScrollPickerToLatestUnlocked()
        {
            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            if(saveLoadManager)
            {
                Dictionary<string, UnlockedInsight> unlockedInsights = saveLoadManager.GetUnlockedInsightsDictionary();
                
                UnlockedInsight latestUnlockedInsight = null;
                if(unlockedInsights.Count > 0)
                {
                    foreach(var pair in unlockedInsights)
                    {
                        UnlockedInsight current = pair.Value;
                        // Keeps the insight with the greatest m_unlockedOn. Because the comparison
                        // is strict, a tie keeps the first insight met during dictionary
                        // enumeration.
                        if(latestUnlockedInsight == null || current.m_unlockedOn > latestUnlockedInsight.m_unlockedOn)
                        {
                            latestUnlockedInsight = current;
                        }
                    }
                    if(latestUnlockedInsight != null && m_scrollRect.content != null)
                    {
                        // The scroll index is the child position among all content children,
                        // matched by InsightID against the chosen m_id.
                        for(int i = 0; i < m_scrollRect.content.childCount; i++)
                        {
                            Transform item = m_scrollRect.content.GetChild(i);
                            CulturalInsightCarouselItem insightItem = item.GetComponent<CulturalInsightCarouselItem>();
                            if(insightItem != null)
                            {
                                if(insightItem.InsightID == latestUnlockedInsight.m_id)
                                {
                                    m_scrollRect.ScrollToOnInit(i);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
