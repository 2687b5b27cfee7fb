/*
 * Runs the chapter-select carousel: it hides chapters that are not unlocked, keeps the
 * page-indicator icons and their range in step, scrolls to the chapter of the saved game, and can
 * restart play from the checkpoint. Locking is applied in Start and on every OnShow, and the
 * scroll target is set in Awake and on every OnShow. A successful cloud-data load that arrives
 * while this GameObject is active replays OnShow, so locks and scroll position follow the new
 * data. A reset either runs at once or only after the user confirms a pushed popup, depending on
 * m_requireResetConfirmation.
 */
using System;
using System.Collections.Generic;
using MIVIRO.UI;
using UnityEngine;

namespace NeverAlone.UI
{

    public class ChapterSelectUIPage : PickerUIPage
    {
        [SerializeField]
        private ConfirmDenyUIPage m_resetConfirmationPrefab;
        [SerializeField]
        private bool m_requireResetConfirmation = true;
        [SerializeField]
        private DynamicPageControl m_pageControl;

        /// <summary>
        /// Filled once in Awake. GetComponentsInChildren skips inactive objects by default, so only
        /// items active at that moment are collected. Items that SetLockedChapters turns off later
        /// stay in the list.
        /// </summary>
        List<ChapterSelectCarouselItem> m_carouselItems;

        public void ResetFromCheckpoint()
        {
            // When confirmation is required but no UIManager is found, nothing happens. The reset
            // then only runs from the popup's confirm event.
            if (m_requireResetConfirmation)
            {
                UIManager uiManager = Game.AcquireComponent<UIManager>();
                if (uiManager)
                {
                    ConfirmDenyUIPage popup = Instantiate(m_resetConfirmationPrefab) as ConfirmDenyUIPage;
                    popup.transform.SetParent(uiManager.CanvasRoot, false);

                    popup.OnConfirmEvent.AddListener(ResetFromCheckpointInternal);

                    uiManager.m_uiStack.Push(popup, UIStack.TransitionType.Intro);
                }
            }
            else
            {
                ResetFromCheckpointInternal();
            }
            return;
        }

        public override void OnShow(bool doTransition)
        {
            base.OnShow(doTransition);
            SetLockedChapters();
            SetPickerToLastPlayedChapter();
            return;
        }

        public override void OnHide(bool doTransition)
        {
            UnityEngine.UI.ScrollRect scrollRect = GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            scrollRect.StopMovement();
            base.OnHide(doTransition);

            return;
        }


        protected override void Awake()
        {
            base.Awake();
            m_carouselItems = new List<ChapterSelectCarouselItem>(GetComponentsInChildren<ChapterSelectCarouselItem>());
            if (m_scrollRect == null)
            {
                throw new MissingFieldException("m_scrollRect");
            }
            if (m_requireResetConfirmation && m_resetConfirmationPrefab == null)
            {
                throw new MissingFieldException("m_resetConfirmationPrefab");
            }
            if (m_pageControl == null)
            {
                throw new MissingFieldException("m_pageControl");
            } 
            SetPickerToLastPlayedChapter();
        }

        protected override void Start()
        {
            base.Start();
            SetLockedChapters();
        }

        private void OnEnable()
        {
            GameEventManager.Instance.Subscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
        }

        private void OnDisable()
        {
            GameEventManager.Instance.Unsubscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
        }

        private void ResetFromCheckpointInternal()
        {
            // Clears the UI stack first, then unpauses and soft-resets the player before
            // announcing GameRestart to listeners and hiding any credits.
            PopAllPages();

            GamestateManager game = Game.AcquireComponent<GamestateManager>();
            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();

            game.SetPaused(false, true);
            saveLoadManager.SoftReset(PlayerResetType.DeathActive, CameraDeathMode.Nothing, CameraDeathEffect.None, false, false);

            GameEventManager.Instance.FireEvent(GameEvent.GameRestart, null, new GameEventArgs());
            GameObjectSingleton<GamestateManager>.Instance.OverideDyingDuration = 0.5f;
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            uiManager.HideCredits();
        }
        private void SetPickerToLastPlayedChapter()
        {
            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            if (saveLoadManager)
            {
                // Matches carousel items to the saved game's m_zoneId. The index passed to
                // ScrollToOnInit is the child position, counting children that have no item too.
                // With no saved game or no content, the scroll position is left as it is.
                SaveGame saveGame = saveLoadManager.GetSavedGame(1);
                if (saveGame != null && m_scrollRect.content != null)
                {
                    for (int i = 0; i < m_scrollRect.content.childCount; i++)
                    {
                        Transform item = m_scrollRect.content.GetChild(i);
                        ChapterSelectCarouselItem chapterItem = item.GetComponent<ChapterSelectCarouselItem>();
                        if (chapterItem != null)
                        {
                            if (chapterItem.ZoneId == saveGame.m_zoneId)
                            {
                                m_scrollRect.ScrollToOnInit(i);
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void SetLockedChapters()
        {
            // Only items whose index has a matching page icon are counted. With 5 items, 5 icons
            // and 3 unlocked, maxValue becomes 2; with none unlocked it becomes -1. Items past the
            // icon count are still shown or hidden but are not counted.
            int unlockedItemsCount = 0;
            for (int i = 0; i < m_carouselItems.Count; i++)
            {
                ChapterSelectCarouselItem item = m_carouselItems[i];
                bool unlocked = item.IsUnlocked;

                item.gameObject.SetActive(unlocked);

                if (i < m_pageControl.Icons.Count)
                {
                    if (unlocked)
                    {
                        unlockedItemsCount++;
                    }
                    m_pageControl.Icons[i].gameObject.SetActive(unlocked);
                }
            }
            m_pageControl.maxValue = unlockedItemsCount - 1;
        }

        private void OnCloudDataLoaded(GameEvent evt, GameObject instigator, GameEventArgs args)
        {
            // Ignores the event while this page's own GameObject is switched off. A failed cloud
            // load, or one with no data, leaves the page unchanged.
            if (!gameObject.activeSelf)
            {
                return;
            }

            OnlineService.CloudDataLoadedEventArgs cloudargs = args as OnlineService.CloudDataLoadedEventArgs;
            if (cloudargs != null && cloudargs.Success && cloudargs.Data != null)
            {
                OnShow(false);
            }
        }
    }
}
