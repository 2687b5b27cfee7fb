/*
 * Drives one carousel entry for a downloadable insight video. It shows the locked or unlocked
 * thumbnail, a new-item marker, and the download, progress or play control that matches Status,
 * which comes from the cache file and the live request. Download, cancel and play are started by
 * the public methods, or, for a focused item, by the interact action in Update. A download waits
 * briefly for connectivity, then transfers through WWW while Update feeds the progress bar and the
 * NetworkService tracker, and finally writes the bytes to the cache path. OnShow starts a HEAD
 * request, and Update later shows its Content-Length as the file size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using MIVIRO.UI;
using static Insight;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace NeverAlone.UI
{
    public class CulturalInsightCarouselItem : CarouselPickerItemBehavior
    {
        [SerializeField]
        private RawImage m_newIconImage;
        [SerializeField]
        private RawImage m_thumbnailImage;
        [SerializeField]
        private ErrorUIPage m_memoryPopupPrefab;
        [Header("Thumbnails")]
        [SerializeField]
        private Texture m_lockedTexture;
        [SerializeField]
        private Texture m_unlockedTexture;

        [Header("Insight")]
        [SerializeField]
        private int m_insightId;
        [SerializeField]
        private string m_insightName;

        [Header("Buttons")]
        [SerializeField]
        private Image m_downloadBackground;
        [SerializeField]
        private Button m_playButton;
        [SerializeField]
        private Button m_downloadButton;
        [SerializeField]
        private ProgressBar m_downloadProgressBar;
        [SerializeField]
        private Button m_shareButton;
        [SerializeField]
        private Text m_fileSizeText;

        [SerializeField]
        private TweetSheetUIPage m_tweetSheetPopupPrefab;
        [SerializeField]
        private ShareInsightUIPage m_shareInsightPopupPrefab;

        [SerializeField]
        private string m_buttonAudioId = "SFX_Menu_Slider";

        [SerializeField]
        private InputAction.Action m_interactAction = InputAction.Action.Jump;

        [SerializeField]
        private string m_shareLocKey = "UI.Mobile.ShareInsight";

        /// <summary>
        /// Non-null only from the start of the transfer until it is disposed. Status reports
        /// IN_PROGRESS whenever it is set and no cache file exists.
        /// </summary>
        private WWW m_downloadRequest;
        /// <summary>
        /// Rebuilt in OnEnable when the subtitle language changes. It supplies the URL and cache
        /// path used for the download, playback and the size lookup.
        /// </summary>
        private VideoInfo m_videoInfo;
        private NetworkRequest m_requestTracker;

        private bool m_unlocked = false;
        private bool m_isNew = false;

        private GameSettingsService m_settings;

        /// <summary>
        /// m_fileSizeRequest and m_fileSizeResult carry the HEAD request from OnShow to Update.
        /// m_fileSize stays 0 until a positive Content-Length is parsed, and while it is 0 no size
        /// text is written.
        /// </summary>
        private WebRequest m_fileSizeRequest;
        private IAsyncResult m_fileSizeResult;
        private float m_fileSize = 0;
        private static readonly string ContentLengthKey = "Content-Length";

        public bool IsUnlocked { get { return m_unlocked; } set { SetUnlocked(value); } }
        public bool IsNew { get { return m_isNew; } set { SetIsNew(value); } }
        public string InsightID { get { return m_insightId.ToString(); } }
        public int ChildIndex { get; set; }
        public DownloadStatus Status
        {
            get
            {
                // A cache file takes precedence over a live request, so a cached item reads
                // DOWNLOADED even if m_downloadRequest is set.
                if(m_videoInfo != null && m_videoInfo.cacheFileExists)
                {
                    return DownloadStatus.DOWNLOADED;
                }
                if(m_downloadRequest != null)
                {
                    return DownloadStatus.IN_PROGRESS;
                }
                return DownloadStatus.NON_DOWNLOADED;
            }
        }

        public override void OnFocused()
        {
            base.OnFocused();

            if(IsUnlocked)
            {
                DownloadStatus status = Status;

                m_downloadBackground.gameObject.SetActive(true);
                m_downloadButton.gameObject.SetActive( status == DownloadStatus.NON_DOWNLOADED );
                m_playButton.gameObject.SetActive( status == DownloadStatus.DOWNLOADED );
                m_downloadProgressBar.gameObject.SetActive(status == DownloadStatus.IN_PROGRESS);
                m_shareButton.gameObject.SetActive(true);
            }
            else
            {
                m_downloadBackground.gameObject.SetActive(false);
                m_downloadButton.gameObject.SetActive(false);
                m_playButton.gameObject.SetActive(false);
                m_downloadProgressBar.gameObject.SetActive(false);
                m_shareButton.gameObject.SetActive(false);
            }
        }

        public override void OnUnfocused()
        {
            base.OnUnfocused();

            DownloadStatus status = Status;

            // Losing focus hides every control except the progress bar and its background, and
            // those two stay visible only during a download.
            m_downloadButton.gameObject.SetActive(false);
            m_playButton.gameObject.SetActive(false);    //Play button always disabled unless focused
            m_downloadProgressBar.gameObject.SetActive( status == DownloadStatus.IN_PROGRESS );
            m_downloadBackground.gameObject.SetActive( status == DownloadStatus.IN_PROGRESS );
            m_shareButton.gameObject.SetActive(false);

            // An unlocked item's download is cancelled when it loses focus, and
            // CancelDownloadInternal then hides the progress bar again.
            if(IsUnlocked && Status == DownloadStatus.IN_PROGRESS)
            {
                CancelDownloadInternal();
            }
        }

        public void DownloadVideo()
        {
            // Calls on an unfocused or locked item are ignored silently. A wrong status on a
            // focused, unlocked item throws instead.
            if(Focused && IsUnlocked)
            {
                if(Status == DownloadStatus.NON_DOWNLOADED)
                {
                    AudioController.Play(m_buttonAudioId);
                    StartCoroutine(DownloadVideoFileRoutine());
                }
                else
                {
                    throw new InvalidOperationException("Can't download video with current status: " + Status);
                }
            }
        }

        public void CancelDownload()
        {
            if(Focused && IsUnlocked)
            {
                // NON_DOWNLOADED is accepted because m_downloadRequest is still null while
                // DownloadVideoFileRoutine waits in ConnectRoutine. Cancelling at that point stops
                // the wait through StopAllCoroutines.
                if(Status == DownloadStatus.IN_PROGRESS || Status == DownloadStatus.NON_DOWNLOADED)
                {
                    AudioController.Play(m_buttonAudioId);
                    CancelDownloadInternal();
                }
                else
                {
                    throw new InvalidOperationException("Can't cancel video with current status: " + Status);
                }
            }
        }

        public void PlayVideo()
        {
            if(Focused && IsUnlocked)
            {
                if(Status == DownloadStatus.DOWNLOADED)
                {
                    AudioController.Play(m_buttonAudioId);
                    StartCoroutine(PlayVideoRoutine());
                }
                else
                {
                    throw new InvalidOperationException("Can't play video with current status: " + Status);
                }
            }
        }

        public void ShareInsight()
        {
            // ChildIndex, set by CulturalInsightsUIPage to this item's carousel position, tells
            // the popup which entry to target.
            ShareInsightUIPage popup = (ShareInsightUIPage)Object.Instantiate(m_shareInsightPopupPrefab);
            popup.TargetIndex = ChildIndex;

            UIManager uiManager = Game.AcquireComponent<UIManager>();
            uiManager.m_uiStack.Push(popup, UIStack.TransitionType.Intro);
            popup.transform.SetParent(uiManager.CanvasRoot, false);
        }

        public void OnShow()
        {
            //fetch the file size remotely
            if(m_fileSizeText)
            {
                m_fileSizeText.text = string.Empty;
                // Skipped for locked or already cached items, which leaves the text empty. Any
                // exception from building the URI or starting the request, including a null
                // m_videoInfo, is swallowed and leaves the size at 0.
                if(IsUnlocked && Status != DownloadStatus.DOWNLOADED)
                {
                    try
                    {
                        Uri uri = new Uri(m_videoInfo.downloadUrl);
                        m_fileSizeRequest = WebRequest.Create(uri);
                        m_fileSizeRequest.Method = "HEAD";
                        // The returned IAsyncResult is stored here and again by OnSizeResponse, so
                        // Update can poll for completion even before the callback runs.
                        m_fileSizeResult = m_fileSizeRequest.BeginGetResponse(OnSizeResponse, null);
                    }
                    catch
                    {
                        m_fileSizeRequest = null;
                        m_fileSize = 0;
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_settings = Game.Acquire<GameSettingsService>();
            if(m_settings == null)
            {
                // OnEnable reads m_settings for the subtitle choice, so a missing service is
                // reported here first.
                throw new InvalidOperationException("Game is missing GameSettingsService");
            }
        }

        void OnEnable()
        {
            // subLang stays null when subtitles are off. Turning them on, or changing the
            // language, gives a different value and therefore a new VideoInfo.
            string subLang = null;
            if(m_settings.ShowSubtitlesInsights)
            {
                subLang = m_settings.Language.m_longcode;
            }
            if(m_videoInfo == null || m_videoInfo.subtitleLang != subLang)
            {
                m_videoInfo = new VideoInfo(m_insightName, subLang);
            }

            // Refreshes cacheFileExists from disk, so Status is current before OnFocused redraws
            // the controls.
            m_videoInfo.CheckCacheFile();
            if(Focused)
            {
                OnFocused();
            }
        }

        private void OnSizeResponse(IAsyncResult result)
        {
            // Runs on the thread-pool thread used by the asynchronous request. It only stores the
            // result, and EndGetResponse and all UI changes happen on the main thread in Update.
            m_fileSizeResult = result;
        }

        void OnDisable()
        {
            // Disabling an item mid-download cancels the transfer and stops its coroutines.
            if(Status == DownloadStatus.IN_PROGRESS)
            {
                CancelDownloadInternal();
            }
        }

        private void SetUnlocked(bool unlocked)
        {
            if(unlocked)
            {
                m_thumbnailImage.texture = m_unlockedTexture;
            }
            else
            {
                m_thumbnailImage.texture = m_lockedTexture;
            }
            m_unlocked = unlocked;
            m_playButton.interactable = unlocked;
        }

        private void SetIsNew(bool isNew)
        {
            m_newIconImage.gameObject.SetActive(isNew);
            m_isNew = isNew;
        }

        void Update()
        {
            if(m_fileSizeResult != null && m_fileSizeResult.IsCompleted)
            {
                //done finding size, show it.
                try
                {
                    using(var resp = m_fileSizeRequest.EndGetResponse(m_fileSizeResult))
                    {
                        int val;
                        // Content-Length is in bytes. For example, 52428800 becomes 52428800 /
                        // 1024 / 1024 = 50.0 mb. A missing, unparsable or non-positive header
                        // leaves the text empty.
                        if(int.TryParse(resp.Headers.Get(ContentLengthKey), out val) && val > 0)
                        {
                            m_fileSize = val / 1024f / 1024f; //size is in bytes, convert to mb
                            m_fileSizeText.text = string.Format("{0:0.0} mb", m_fileSize);
                        }
                    }
                }
                catch { }   //just give up
                // The result is cleared whether or not the response could be read, so each lookup
                // is handled once.
                m_fileSizeResult = null;
            }

            //update progress bar
            if(Status == DownloadStatus.IN_PROGRESS)
            {
                if(m_requestTracker != null)
                {
                    m_requestTracker.UpdateProgress(m_downloadRequest.progress);
                }
                // progress runs from 0 to 1. With m_fileSize at 50 and progress at 0.3, the text
                // below reads "15.0 / 50.0 mb".
                m_downloadProgressBar.Value = m_downloadRequest.progress;

                if(m_fileSizeText && m_fileSize > 0)
                {
                    m_fileSizeText.text = string.Format("{0:0.0} / {1:0.0} mb", m_fileSize * m_downloadRequest.progress, m_fileSize);
                }
            }

            //process input
            if(Focused && ParentPageActive)
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                // A virtual gamepad or a missing device ends Update here, so the interact action
                // is read only from other devices.
                if(inputDevice is NeverAlone.Mobile.VirtualGamepadInputDevice || inputDevice == null)
                {
                    return;
                }

                if(inputDevice.GetActionDown(m_interactAction))
                {
                    // The call is chosen from the current Status, so the throwing branches in
                    // DownloadVideo, CancelDownload and PlayVideo are not reached from here.
                    switch(Status)
                    {
                        case DownloadStatus.NON_DOWNLOADED:
                            DownloadVideo();
                            break;
                        case DownloadStatus.IN_PROGRESS:
                            CancelDownload();
                            break;
                        case DownloadStatus.DOWNLOADED:
                            PlayVideo();
                            break;
                    }
                }
            }
        }

        IEnumerator DownloadVideoFileRoutine()
        {
            // The controls switch to the progress bar before the connection wait, while Status
            // still reads NON_DOWNLOADED.
            m_downloadButton.gameObject.SetActive(false);
            m_downloadProgressBar.gameObject.SetActive(true);
            m_downloadProgressBar.Value = 0.0f;

            //wait until we're connected to the internet
            yield return StartCoroutine(ConnectRoutine());

            // ConnectRoutine can end without a connection, so the flag is checked again here.
            if(NetworkService.hasInternetConnection)
            {
                m_downloadRequest = new WWW(m_videoInfo.downloadUrl);
                m_downloadRequest.threadPriority = ThreadPriority.High;
                // The tracker receives progress from Update and is told Failed, Succeeded or
                // Cancelled when the transfer ends.
                m_requestTracker = NetworkService.TrackRequest(m_videoInfo.downloadUrl, 10.0f);

                // m_downloadRequest is assigned before this yield, so Status reads IN_PROGRESS for
                // the whole transfer.
                yield return m_downloadRequest;
                if( m_downloadRequest == null ) //Occurs if scene trasition while viewing culture page and your internet connection is slow (or cut off completley)
                {                                                     //Errors out on download progress bar tis being null, which m_downloadRequest hasn't been assigned to yet
                    if( m_requestTracker != null ) 
                        m_requestTracker.Failed();	
 					GameEventManager.Instance.FireEvent( GameEvent.PromptCheckInternetConnection, gameObject );	
                    m_downloadButton.gameObject.SetActive( Focused );   
                }
                else if( !string.IsNullOrEmpty( m_downloadRequest.error ) || !m_downloadRequest.isDone )
                { 
					// A reported error or an unfinished request counts as a failure: the tracker
					// fails, the internet prompt event fires, and the download button comes back
					// if the item is focused.
					m_requestTracker.Failed();
                    GameEventManager.Instance.FireEvent(GameEvent.PromptCheckInternetConnection, gameObject);
                    m_downloadButton.gameObject.SetActive(Focused);
                }
                else
                {
                    m_requestTracker.Succeeded();
                    // Older files for this insight are removed before the new bytes are written to
                    // the cache path.
                    DeleteCachedFiles();
                    string dir = new FileInfo(m_videoInfo.cacheFilePath).DirectoryName;

                    try
                    {
                        if(!Directory.Exists(dir)) Directory.CreateDirectory(dir);  //memory errors not typically thrown until here, so we have to have our own exception window
                        using(FileStream fs = new FileStream(m_videoInfo.cacheFilePath, FileMode.Create))
                        {
                            fs.Write(m_downloadRequest.bytes, 0, m_downloadRequest.bytes.Length);
                            fs.Close();
                        }

                        m_playButton.gameObject.SetActive(Focused);
                        if(m_fileSizeText)
                        {
                            m_fileSizeText.text = string.Empty;
                        }
                    }
                    catch(IOException)
                    {
                        // On a write failure, the button and bar are reset, a memory popup is
                        // pushed if a UIManager exists, and any partial cache files are deleted.
                        m_downloadButton.gameObject.SetActive(Focused);
                        m_downloadProgressBar.gameObject.SetActive(false);
                        UIManager uiManager = Game.AcquireComponent<UIManager>();
                        if(uiManager)
                        {
                            ErrorUIPage popup = Instantiate(m_memoryPopupPrefab) as ErrorUIPage;
                            popup.transform.SetParent(uiManager.CanvasRoot, false);

                            uiManager.m_uiStack.Push(popup, UIStack.TransitionType.Intro);
                        }

                        DeleteCachedFiles();
                    }
                }

                // Every path after the transfer releases the tracker and the request. GC.Collect
                // then forces a collection once the downloaded bytes are no longer referenced
                // here.
                m_requestTracker = null;
                if(m_downloadRequest != null)
                {
                    m_downloadRequest.Dispose();
                    m_downloadRequest = null;
                }
                GC.Collect();
            }
            else
            {
                GameEventManager.Instance.FireEvent(GameEvent.PromptCheckInternetConnection, gameObject);
                m_downloadButton.gameObject.SetActive(Focused);
            }
            m_downloadProgressBar.gameObject.SetActive(false);

            // Rereads the cache file, so Status becomes DOWNLOADED after a successful write and
            // stays NON_DOWNLOADED otherwise.
            m_videoInfo.CheckCacheFile();
        }

        IEnumerator ConnectRoutine()
        {
            //Download file from web and wait for it
            if(!NetworkService.hasInternetConnection)
            {
                //try once to connect to the web
                NetworkService.TestInternetConnection(null);

                //wait at most two seconds to see if there's anything
                float timer = 2.0f;
                do
                {
                    yield return null;
                    if(NetworkService.hasInternetConnection)
                    {
                        break;
                    }
                    // Uses unscaled time, so the two-second limit still runs out when
                    // Time.timeScale is zero.
                    timer -= Time.unscaledDeltaTime;
                }
                while(timer > 0);
            }
        }

        IEnumerator PlayVideoRoutine()
        {
            // Only the in-memory flag and the new-item icon change here.
            if(IsNew)
            {
                IsNew = false;
            }
            Handheld.PlayFullScreenMovie(m_videoInfo.playFilePath, Color.black, FullScreenMovieControlMode.CancelOnInput);

            // After three frames, SaveLoadManager.InsightViewed records the view for this
            // InsightID.
            for(int i = 0; i < 3; ++i)
                yield return null;
            Game.AcquireComponent<SaveLoadManager>().InsightViewed(InsightID, 1f);
        }

        private void CancelDownloadInternal()
        {
            // StopAllCoroutines ends any download, connection wait or play routine on this item
            // before the request is disposed.
            StopAllCoroutines();
            if(m_downloadRequest != null)
            {
                m_downloadRequest.Dispose();
                m_downloadRequest = null;
            }
            if(m_requestTracker != null)
            {
                m_requestTracker.Cancelled();
                m_requestTracker = null;
            }
            // Restores the total-size text that Update replaced with progress figures.
            if(m_fileSizeText && m_fileSize > 0)
            {
                m_fileSizeText.text = string.Format("{0:0.0} mb", m_fileSize);
            }

            m_downloadButton.gameObject.SetActive(Focused);
            m_downloadProgressBar.gameObject.SetActive(false);
        }

        private void DeleteCachedFiles()
        {
            DirectoryInfo cacheFolder = new DirectoryInfo(VideoInfo.CachePath);
            if(cacheFolder.Exists)
            {
                // Deletes every .mp4 in the cache folder whose name begins with this insight's
                // name. A missing folder is skipped.
                FileInfo[] files = cacheFolder.GetFiles(m_videoInfo.insightName + "*.mp4");
                foreach(var f in files)
                    f.Delete();
            }
        }
    }
}
