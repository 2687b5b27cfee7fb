/*
 * Drives one menu entry for a cultural insight video: its thumbnail, its locked and new badges,
 * its not-downloaded, downloading and ready overlays, and the download or playback a click starts.
 * InitInsightItem or Load sets the name, video info and unlocked flag, and every state change ends
 * in UpdateDisplay, which reads downloadStatus. A click on an unlocked item fires a play request
 * when the video is cached, or runs DoDownload. DoDownload checks connectivity and then runs
 * DownloadVideo, which writes the bytes to the cache file. m_activeRequest and m_requestTracker
 * are shared by that coroutine, LateUpdate's progress reporting and CleanupRequests, which runs on
 * disable, destroy, cancel and loss of connection.
 */
using System.Collections;
using System;
using System.IO;
using UnityEngine;
namespace NeverAlone
{
    [RequireComponent(typeof(MenuButton))]
    public class CulturalInsightsMenuItem : MonoBehaviour
    {
        /// <summary>
        /// GetUrl fills {0} with insightName, so an insight named "Seal" would load
        /// "Thumbnails/Seal_Unlocked_Thumbnail" through Resources.Load.
        /// </summary>
        private const string m_thumbnailUnlockedResourceFormat = "Thumbnails/{0}_Unlocked_Thumbnail";
        public GameObject m_notDownloadedDisplay = null;
        public GameObject m_downloadInProgressDisplay = null;
        public UIProgressBar m_downloadProgress = null;
        public UITexture m_thumbnail = null;
        public Texture2D m_defaultThumbail = null;
        /// <summary>
        /// Backs isDisplayingUnlocked and is set from InsightService in Load. While false, clicks,
        /// Play and the click-enabled state are all blocked.
        /// </summary>
        public bool m_displayUnlocked = false;
        public bool m_displayNew = false;
        public bool m_disabled = false;
        public UILocalize m_title = null;
        /// <summary>
        /// Set once a subtitled download returns 404. From then on UpdateVideoInfo passes a null
        /// subtitle language, so later requests are for the video without subtitles.
        /// </summary>
        public bool m_noSubtitlesAvailable = false;
        GameSettingsService m_settings = null;
        MenuButton m_menuButton = null;
        /// <summary>
        /// Non-null only while a download is in flight. Its presence makes downloadStatus report
        /// IN_PROGRESS and keeps LateUpdate running.
        /// </summary>
        WWW m_activeRequest = null;
        /// <summary>
        /// Comes from NetworkService.TrackRequest. DownloadVideo clears it on success; otherwise
        /// CleanupRequests reports it as failed or cancelled and fires the download-done event.
        /// </summary>
        NetworkRequest m_requestTracker = null;
        /// <summary>
        /// Cache for thumbnailUnlockedResource, built from insightName on first use; renaming the
        /// object afterwards does not change it.
        /// </summary>
        string m_thumbnailUnlockedResource = null;
        public Texture2D m_thumbnailUnloaded = null;
        public Texture2D m_thumbnailLocked = null;
        public Texture2D m_thumbnailUnlocked = null;
        //----------------------------------------------------------------
        public void InitInsightItem(
            InsightService.InsightInfo insightInfo,
            Texture2D unloaded,
            Texture2D locked
        )
        {
            m_thumbnailUnloaded = unloaded;
            m_thumbnailLocked = locked;
            m_title.key = insightInfo.insight.m_title;

            // The GameObject name becomes the thumbnail id, which insightName returns and which is
            // used for the InsightService lookup, the video cache and the unlocked thumbnail path.
            name = insightInfo.insight.m_thumbnail;

            // UpdateVideoInfo reads m_settings, which is only assigned in OnEnable, so this must
            // run after the component has been enabled.
            UpdateVideoInfo();

            UpdateDisplay();
        }
        //----------------------------------------------------------------
        public void CancelDownload()
        {
            // Stopping the coroutines first keeps DoDownload from continuing. CleanupRequests
            // without the failed flag then reports the tracker as cancelled, and UpdateDisplay
            // falls back to the not-downloaded overlay because the request is gone.
            StopAllCoroutines();
            CleanupRequests();
            UpdateDisplay();
        }
        //================================================================
        #region Monobehaviour

        void OnEnable()
        {
            NetworkService.ConnectionStatusUpdated +=
                new Action(OnConnectionStatusUpdated);

            m_settings = Game.Acquire<GameSettingsService>();

            // A missing settings service fails fast here instead of as a null dereference later in
            // UpdateVideoInfo.
            if (m_settings == null)
            {
                throw new InvalidOperationException("Game is missing GameSettingsService");
            }
        }

        void OnDisable()
        {
            NetworkService.ConnectionStatusUpdated -=
            new Action(OnConnectionStatusUpdated);

            // Also reached when LateUpdate switches the component off after a download; with no
            // request or tracker left, this only resets isTestingInternet.
            CleanupRequests();
        }

        void OnDestroy()
        {
            NetworkService.ConnectionStatusUpdated -=
                new Action(OnConnectionStatusUpdated);

            CleanupRequests();
            CleanupThumbnails();
        }
        #endregion
        //================================================================
        void OnConnectionStatusUpdated()
        {
            if (NetworkService.hasInternetConnection == false)
            {
                // The prompt appears only if a tracked download is running; CleanupRequests then
                // marks it cancelled rather than failed.
                if (m_requestTracker != null)
                {
                    GameEventManager.Instance.FireEvent(
                        GameEvent.PromptCheckInternetConnection,
                        gameObject,
                        null
                    );
                }

                CleanupRequests();
            }
        }
        //---------------------------------------------------------------
        public string insightName
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        //---------------------------------------------------------------
        public DownloadStatus downloadStatus
        {
            get
            {
                // Both the unlocked thumbnail and the cached file are needed to count as
                // downloaded. A cached video whose unlocked thumbnail is not loaded reports
                // IN_PROGRESS or NON_DOWNLOADED instead.
                if ( m_thumbnailUnlocked != null && videoFileExists )
                {
                    return DownloadStatus.DOWNLOADED;
                }
                else if (m_activeRequest != null)
                {
                    return DownloadStatus.IN_PROGRESS;
                }
                else
                {
                    return DownloadStatus.NON_DOWNLOADED;
                }

            }
        }
        //---------------------------------------------------------------
        void UpdateVideoInfo()
        {
            // A null language means the video is fetched without subtitles; subtitles are used
            // only when the setting is on and no 404 has ruled them out.
            string subtitleLang = null;


            if (m_settings.ShowSubtitlesInsights && m_noSubtitlesAvailable == false)
            {
                subtitleLang = LanguageSettings.GetLanguage().m_longcode;
            }

            // A new VideoInfo is built only when the language changes. For example, turning
            // ShowSubtitlesInsights off changes subtitleLang to null and replaces the old entry.
            // CheckCacheFile then refreshes cacheFileExists in either case.
            if (videoInfo == null || videoInfo.subtitleLang != subtitleLang)
            {
                videoInfo = new VideoInfo(insightName, subtitleLang);
            }

            videoInfo.CheckCacheFile();
        }
        //---------------------------------------------------------------
        public bool videoFileExists
        {
            get
            {
                return ( videoInfo != null && videoInfo.cacheFileExists);
            }
        }
        //================================================================
        void OnMenuItemSelectedButton()
        {
        }
        //================================================================
        public void OnMenuButtonClicked()
        {
            if (isDisplayingUnlocked == false)
            {
                return;
            }

            // IN_PROGRESS has no case, so clicking during a download does not start a second one.
            switch (downloadStatus)
            {
                case DownloadStatus.DOWNLOADED:
                    {
                        GameEventManager.Instance.FireEvent( GameEvent.InsightVideoPlayRequest, this.gameObject, null);
                        break;
                    }
                case DownloadStatus.NON_DOWNLOADED:
                    {
                        Download();
                        break;
                    }
            }
        }
        //---------------------------------------------------------------
        public void Play()
        {
            if (isDisplayingUnlocked == false)
            {
                return;
            }

            StartCoroutine(DoPlay());
        }
        IEnumerator DoPlay()
        {
            // Works on a captured reference, so a later change to videoInfo does not affect this
            // playback.
            VideoInfo video = videoInfo;

            if (video == null)
            {
                if (Logging.logErrors)
                {
                }
                yield break;
            }

            if (video.cacheFileExists == false)
            {
                if (Logging.logErrors)
                {
                }
                yield break;
            }

            // Special case if were just clicking the new link
            if (isDisplayingNew == true)
            {
                isDisplayingNew = false;
                UpdateDisplay();
            }

            Handheld.PlayFullScreenMovie(video.playFilePath);

            // Three frames pass after the movie call before the view is recorded.
            for (int i = 0; i < 3; ++i)
            {
                yield return null;
            }

            if (Logging.logDebug)
            {
                Debug.Log("After play: " + insightName + "...");
            }

            SaveLoadManager saveMgr = Game.AcquireComponent<SaveLoadManager>();
            // insight is only assigned in Load when the lookup succeeds, so this relies on Load
            // having found the entry.
            saveMgr.InsightViewed(insight.m_id, 1.0f);
        }
        //---------------------------------------------------------------
        public void Download()
        {
            // Enabling the component lets LateUpdate feed progress to the bar and tracker while
            // the download runs.
            enabled = true;
            GameEventManager.Instance.FireEvent(GameEvent.InsightVideoDownloadStart, this.gameObject, null);

            StartCoroutine(DoDownload());
        }
        //---------------------------------------------------------------
        void Show(Component c, bool show = true)
        {
            // Both overloads ignore null, so overlay fields left unassigned in the inspector are
            // skipped.
            if (c == null)
            {
                return;
            }

            Show(c.gameObject, show);
        }
        //---------------------------------------------------------------
        void Show(GameObject go, bool show = true)
        {
            if (go == null)
            {
                return;
            }
            go.SetActive(show);
        }
        //---------------------------------------------------------------
        IEnumerator DoDownload()
        {
            if (NetworkService.hasInternetConnection == false)
            {
                // Polls for up to 2 seconds of unscaled time, about 120 frames at 60 fps, so a
                // zero time scale cannot stall the wait. isTestingInternet keeps LateUpdate from
                // switching the component off before any request exists.
                isTestingInternet = true;
                NetworkService.TestInternetConnection();
                float timer = 2.0f;
                do
                {
                    yield return null;
                    if (NetworkService.hasInternetConnection == true)
                    {
                        break;
                    }
                    timer -= Time.unscaledDeltaTime;
                } while (timer > 0.0f);
                isTestingInternet = false;

                // Does our test return us online? Let's make sure if try again :(
                if (NetworkService.hasInternetConnection == false)
                {
                    if (Logging.logWarnings)
                    {
                        Debug.LogWarning("[" + Time.frameCount + "] NO INTERNET!");
                    }

                    // Cleanup GUI elements first so close download occurs **after** connection window occurs.
                    GameEventManager.Instance.FireEvent(
                        GameEvent.InsightVideoDownloadDone,
                        gameObject,
                        null
                    );

                    GameEventManager.Instance.FireEvent(
                        GameEvent.PromptCheckInternetConnection,
                        gameObject,
                        null
                    );

                    yield break;
                }
            }
            // Also reached on the online path, where the flag was never set.
            isTestingInternet = false;

            yield return StartCoroutine(DownloadVideo());

            // After a success the tracker is already null, so this only drops leftovers.
            // UpdateVideoInfo re-checks the cache file so downloadStatus can become DOWNLOADED
            // before the display refresh.
            CleanupRequests();
            UpdateVideoInfo();
            UpdateDisplay();

            GameEventManager.Instance.FireEvent(
                GameEvent.InsightVideoDownloadDone,
                gameObject,
                null
            );
        }

        private bool isDisabled
        {
            get
            {
                // When true, UpdateDisplay leaves touch and click state as Disable set it.
                return m_disabled;
            }
            set
            {
                m_disabled = value;
            }
        }
        //---------------------------------------------------------------
        public void OnMenuLoadComplete(bool complete)
        {
            // While loading, UpdateDisplay shows the not-downloaded overlay and blocks touch
            // whatever the real status is.
            isLoading = !complete;
            UpdateDisplay();
        }
        //---------------------------------------------------------------
        public void Disable(bool disable)
        {
            isDisabled = disable;

            // Turns off both the button and its collider, so the entry neither reacts nor receives
            // touches.
            UIButton button = GetComponent<UIButton>();
            if (button != null)
            {
                button.isEnabled = !isDisabled;
            }

            Collider c = GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = !isDisabled;
            }

            UpdateDisplay();
        }

        private void EnableClick(bool enable)
        {
            // Click control (MenuButtonTouch and UIButton) is separate from touch control (drag
            // scroll and collider). An entry can therefore still scroll the list while its click
            // is off.
            Mobile.MenuButtonTouch mbt = GetComponent<Mobile.MenuButtonTouch>();
            if (mbt != null)
            {
                mbt.isClickEnabled = enable;
            }

            UIButton button = GetComponent<UIButton>();
            if (button != null)
            {
                button.enabled = enable;
            }
        }

        private void EnableTouch(bool enable)
        {
            UIDragScrollView sv = GetComponent<UIDragScrollView>();
            if (sv != null)
            {
                sv.enabled = enable;
            }

            Collider c = GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = enable;
            }
        }

        /// <summary>
        /// Assigned only by a successful lookup in Load.
        /// </summary>
        private Insight.InsightEntry insight { get; set; }

        private bool isLoading { get; set; }
        private bool hasLoaded { get; set; }

        private bool isDisplayingNew
        {
            get { return m_displayNew; }
            set { m_displayNew = value; }
        }

        private bool isDisplayingUnlocked
        {
            get { return m_displayUnlocked; }
            set { m_displayUnlocked = value; }
        }

        //---------------------------------------------------------------
        public IEnumerator Load()
        {
            // Refreshes the video cache state before the lookup so downloadStatus is current for
            // the first UpdateDisplay.
            UpdateVideoInfo();


            InsightService service = Game.Acquire<InsightService>();
            InsightService.InsightInfo info;

            // When the lookup fails, the unlocked and new flags and insight keep their previous
            // values.
            if (service.GetInfoByThumbnailId(insightName, out info) == true)
            {
                isDisplayingUnlocked = info.isUnlocked;
                isDisplayingNew = info.isNew;
                insight = info.insight;
            }
            else
            {
                if (Logging.logWarnings)
                {
                }
            }

            // Runs while hasLoaded may still be false, so the unloaded thumbnail is shown until
            // the unlocked texture is ready.
            UpdateDisplay();

            // The unlocked texture is loaded at most once and only for unlocked items;
            // CleanupThumbnails unloads it again.
            if (isDisplayingUnlocked == true && m_thumbnailUnlocked == null)
            {
                m_thumbnailUnlocked = Resources.Load<Texture2D>(thumbnailUnlockedResource);
            }

            hasLoaded = true;
            UpdateDisplay();

            // Yields one frame so callers can run Load as a coroutine.
            yield return null;
        }
        //---------------------------------------------------------------
        IEnumerator DownloadVideo()
        {
            // Dereferences videoInfo directly, so UpdateVideoInfo must have run first.
            VideoInfo video = videoInfo;
            string url = video.downloadUrl;
            string cacheFile = video.cacheFilePath;

            // Download the file
            m_activeRequest = new WWW(url);
            m_activeRequest.threadPriority = ThreadPriority.High; // Make it faster!
            // Assigning the request before this call makes downloadStatus IN_PROGRESS, so the
            // downloading overlay shows at once.
            UpdateDisplay();

            m_requestTracker = NetworkService.TrackRequest(url);

            yield return m_activeRequest;

            // The request can be cleared during the wait, for example by CleanupRequests after a
            // lost connection or OnDisable; that case is handled as a failed download.
            if (m_activeRequest == null)
            {
                if (Logging.logWarnings)
                {
                    Debug.LogWarning("[" + Time.frameCount + "] download failed for url '" + url + "'");
                }
                CleanupRequests(true);
                yield break;
            }

            if (string.IsNullOrEmpty(m_activeRequest.error) == false)
            {
                if (Logging.logWarnings)
                {
                    Debug.LogWarning("[" + Time.frameCount + "] download failed with for url '" + url + "': " + m_activeRequest.error);
                }

                int code = Utils.GetResponseCode(m_activeRequest);

                // Only a 404 for a subtitled video is retried. CleanupRequests first marks the old
                // tracker cancelled. The flag then makes UpdateVideoInfo build a VideoInfo with no
                // subtitle language, and the nested call tracks a new request for it.
                if (code == 404 && video.hasSubtitles == true)
                {
                    // Cleanup and reset state
                    CleanupRequests();
                    m_noSubtitlesAvailable = true;
                    if (Logging.logWarnings)
                    {
                    }
                    UpdateVideoInfo();

                    yield return StartCoroutine(DownloadVideo());
                }
                else
                {
                    // Any other error shows the connection prompt and reports the tracker as
                    // failed.
                    CleanupRequests(true);
                }
                yield break;
            }

            if (m_activeRequest.isDone == false)
            {
                if (Logging.logWarnings)
                {
                    Debug.LogWarning("[" + Time.frameCount + "] download failed for url '" + url + "' not done.");
                }
                CleanupRequests(true);
                yield break;
            }

            // Reporting success and clearing the tracker here keeps the later CleanupRequests from
            // marking it cancelled.
            m_requestTracker.Succeeded();
            m_requestTracker = null;

            string dirPath = new FileInfo(cacheFile).DirectoryName;
            if (Directory.Exists(dirPath) == false)
            {
                Directory.CreateDirectory(dirPath);
            }

            // FileMode.Create replaces any existing cache file of the same path.
            using (FileStream f = new FileStream(cacheFile, FileMode.Create))
            {
                f.Write(m_activeRequest.bytes, 0, m_activeRequest.bytes.Length);
                f.Close();
            }

            m_activeRequest.Dispose();
            m_activeRequest = null;

            // Forces a collection once the downloaded bytes are no longer referenced by the
            // request.
            System.GC.Collect();
        }
        //---------------------------------------------------------------
        private void CleanupRequests(bool failed = false)
        {

            // Safe to call repeatedly, since each part is skipped once its field is null. Events
            // fire only when a tracker exists: on failure the connection prompt comes first, then
            // Failed, then the download-done event.
            if (m_activeRequest != null)
            {
                m_activeRequest.Dispose();
                m_activeRequest = null;
            }

            if (m_requestTracker != null)
            {
                if (failed)
                {
                    GameEventManager.Instance.FireEvent(
                       GameEvent.PromptCheckInternetConnection,
                       gameObject,
                       null
                   );

                    m_requestTracker.Failed();
                }
                else
                {
                    m_requestTracker.Cancelled();
                }

                GameEventManager.Instance.FireEvent(
                    GameEvent.InsightVideoDownloadDone,
                    gameObject,
                    null
                );

                m_requestTracker = null;
            }

            isTestingInternet = false;
        }

        private void CleanupThumbnails()
        {
            // Detaches the texture before unloading it. Only the unlocked texture came from
            // Resources, so the locked and unloaded ones, supplied through InitInsightItem, just
            // lose their references.
            m_thumbnail.mainTexture = null;

            if (m_thumbnailUnlocked != null)
            {
                Resources.UnloadAsset(m_thumbnailUnlocked);
            }

            m_thumbnailLocked = null;
            m_thumbnailUnlocked = null;
            m_thumbnailUnloaded = null;
        }

        private bool isTestingInternet { get; set; }

        void LateUpdate()
        {
            // Keeps the component enabled during DoDownload's connection test, when no request
            // exists yet.
            if (isTestingInternet == true)
            {
                return;
            }


            // Switches itself off once no download remains, which also triggers OnDisable.
            if (m_activeRequest == null)
            {
                enabled = false;
                return;
            }

            if (m_requestTracker != null)
            {
                // The request's progress runs from 0 to 1 and is passed unchanged to both the
                // tracker and the bar.
                m_requestTracker.UpdateProgress(m_activeRequest.progress);
            }

            m_downloadProgress.value = m_activeRequest.progress;
        }

        void UpdateDisplay()
        {
            // Thumbnails are refreshed first, since downloadStatus depends on m_thumbnailUnlocked,
            // which Load may just have set.
            UpdateThumbnails();

            DownloadStatus status = downloadStatus;

            if (isLoading == true)
            {
                status = DownloadStatus.NON_DOWNLOADED;
                EnableTouch(false);
            }
            else if (isDisabled == false)
            {
                EnableTouch(true);
                // Click is allowed only after Load has finished and only for unlocked items.
                EnableClick(hasLoaded && isDisplayingUnlocked);
            }

            menuButton.SetLocked(!isDisplayingUnlocked);
            menuButton.SetNew(isDisplayingNew);

            switch (status)
            {
                case DownloadStatus.DOWNLOADED:
                    {
                        DisplayReadyToPlay();
                        break;
                    }
                case DownloadStatus.IN_PROGRESS:
                    {
                        DisplayDownloading();
                        break;
                    }
                case DownloadStatus.NON_DOWNLOADED:
                    {
                        DisplayNotDownloaded();
                        break;
                    }
            }
        }
        //---------------------------------------------------------------
        void UpdateThumbnails()
        {
            // Before loading, the unloaded texture is shown. After loading, the unlocked or locked
            // texture is used, falling back to the unloaded one if it is missing.
            if (hasLoaded == false)
            {
                // Show unloaded state
                UpdateThumbnail(m_thumbnailUnloaded);
            }
            else if (isDisplayingUnlocked == true)
            {
                UpdateThumbnail(FallbackOnUnloaded(m_thumbnailUnlocked));
            }
            else
            {
                UpdateThumbnail(FallbackOnUnloaded(m_thumbnailLocked));
            }

        }
        //---------------------------------------------------------------
        Texture2D FallbackOnUnloaded(Texture2D tex)
        {
            if (tex != null)
            {
                return tex;
            }

            return m_thumbnailUnloaded;
        }
        //---------------------------------------------------------------
        void UpdateThumbnail(Texture2D tex)
        {
            // A null texture leaves the current one in place instead of blanking the thumbnail.
            if (tex == null)
            {
                return;
            }

            m_thumbnail.mainTexture = tex;
        }
        //---------------------------------------------------------------
        void DisplayNotDownloaded()
        {
            Show(m_downloadInProgressDisplay, false);
            Show(m_notDownloadedDisplay);
        }
        //---------------------------------------------------------------
        void DisplayDownloading()
        {
            Show(m_notDownloadedDisplay, false);
            Show(m_downloadInProgressDisplay);

            UIButtonScale uibs = GetComponent<UIButtonScale>();
            if (uibs != null)
            {
                // Sends OnHover(true) so the button keeps its hover scale while the download runs;
                // nothing fails if no receiver handles it.
                uibs.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            }
        }
        //---------------------------------------------------------------
        void DisplayReadyToPlay()
        {
            Show(m_notDownloadedDisplay, false);
            Show(m_downloadInProgressDisplay, false);
        }
        //================================================================
        private VideoInfo videoInfo { get; set; }
        //================================================================

        private string thumbnailUnlockedResource
        {
            get
            {
                return GetUrl(m_thumbnailUnlockedResourceFormat, ref m_thumbnailUnlockedResource);
            }
        }
        //---------------------------------------------------------------
        private string GetUrl(string format, ref string url)
        {
            // Formats once and stores the result through the ref field, so later calls return the
            // cached string.
            if (url == null)
            {
                url = string.Format(format, insightName);
            }

            return url;
        }
        //---------------------------------------------------------------
        private MenuButton menuButton
        {
            get
            {
                // Looked up once and cached; RequireComponent ensures a MenuButton is present.
                if (m_menuButton == null)
                {
                    m_menuButton = GetComponent<MenuButton>();
                }

                return m_menuButton;
            }
        }
    }

}
