using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using MIVIRO;
using NeverAlone;

/// <summary>
/// Drives one subtitle label from either a movie or an audio object each frame. SetMovie and
/// SetAudio both call Stop first, so only one source and its subtitles are active at a time.
/// </summary>
public class DialogManager : GameSystem
{
   
    
    public delegate void AudioClipHandler(DialogManager manager, AudioClipArgs args);
    
    public struct Subtitle
    {
        public long m_startMs;
        public long m_stopMs;
        public string m_text;
    }

    public class AudioClipArgs : GameEventArgs
    {
        public AudioClip m_audioClip;

        public MonoBehaviour m_source;

        // the ID of the conversation that just ended.
        public int m_conversationID = -1;

        // the index of the dialog in the conversation that just ended.
        public int m_dialogIdx = -1;
   
        public AudioClipArgs(AudioClip obj, MonoBehaviour src, int convID, int dialogIdx)
        {
            m_audioClip = obj;
            m_source = src;
            m_conversationID = convID;
            m_dialogIdx = dialogIdx;
        }
    }

    public class AudioSourceArgs : GameEventArgs
    {
        public AudioSource m_audioSource;

        // the ID of the conversation that just ended.
        public int m_conversationID = -1;

        // the index of the dialog in the conversation that just ended. 
        public int m_dialogIdx = -1;
       
        public bool m_waitForInput;

        public AudioSourceArgs(AudioSource audioSource, int convID, int dialogIdx, bool waitForInput)
        {
            m_audioSource = audioSource;
            m_conversationID = convID;
            m_dialogIdx = dialogIdx;

            m_waitForInput = waitForInput;
        }
    }
    
    /// <summary>
    /// Sent when an audio clip has finished playing.
    /// </summary>
    public AudioClipHandler AudioClipFinished;
    
    // Keep track if we were playing last frame
    private bool m_isPlaying = false;

    // static so insights can read it when gameplay code sets it
    static private bool m_isInsight = false;

    private List<Subtitle> m_subtitles = null;

    private AudioObject m_audioObject = null;
    private GenericMoviePlayer m_moviePlayer = null;

    private UILabel m_label = null;
    private UIManager m_uiManager = null;

    private GameSettingsService m_settings = null;

    /// <summary>
    /// Sets whether Insight subtitles should be shown or not.
    /// </summary>
    static public bool IsInsight
    {
        set
        {
            m_isInsight = value;
        }
    }
    
    /// <summary>
    /// Expects strict four-line blocks (number, times, text, blank). The array holds lines/4
    /// entries, so an incomplete final block is dropped. A multi-line subtitle text shifts every
    /// later block out of step.
    /// </summary>
    static public Subtitle[] ParseSubtitlesSrt(string srtFile)
    {
        // split file by newlines
        string[] lines = System.Text.RegularExpressions.Regex.Split(srtFile, "\n");

        // make new array for all the subtitle structs
        Subtitle[] subtitles = new Subtitle[lines.Length / 4];

        Subtitle sub = new Subtitle();

        for (int idx = 0; idx < lines.Length; ++idx)
        {
            switch (idx % 4)
            {
                case 0:
                    if (lines[idx] != "")
                    {
                        // this is sub #
                        sub = new Subtitle();
                    }
                    break;

                case 1:
                    // this is the timestamp
                    string[] times = System.Text.RegularExpressions.Regex.Split(lines[idx], " --> ");

                    string[] parts = times[0].Split(new char[] { ',' });
                    string[] timesHMS = parts[0].Split(new char[] { ':' });

                    // With fewer than three time fields, both times become -100. The entry then
                    // never matches a non-negative playback time.
                    if (timesHMS.Length < 3)
                    {
                        // old-style SRT file, rewrite time .. 
                        sub.m_startMs = -100;
                        sub.m_stopMs = -100;
                    }
                    else
                    {
                        // Example: "01:02:03,450" gives 1*3600000 + 2*60000 + 3*1000 + 450 =
                        // 3723450 ms.
                        sub.m_startMs = long.Parse(timesHMS[0]) * 60*60*1000 + long.Parse(timesHMS[1]) * 60*1000 + long.Parse(timesHMS[2])*1000 + long.Parse(parts[1]);

                        // second set of times is when the subtitle ends
                        string[] parts2 = times[1].Split(new char[] { ',' });
                        string[] timesHMS2 = parts2[0].Split(new char[] { ':' });

                        sub.m_stopMs = long.Parse(timesHMS2[0]) * 60 * 60 * 1000 + long.Parse(timesHMS2[1]) * 60 * 1000 + long.Parse(timesHMS2[2]) * 1000 + long.Parse(parts2[1]);
                    }

                    break;

                case 2:
                    // this is subtitle itself, trim it
                    MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
                    string trim_line = lines[idx].Trim();
                    if(localization != null)
                    {
                        // The trimmed text is used as a localization key when Localization is
                        // present.
                        trim_line = localization.GetString(trim_line);
                    }
                    sub.m_text = trim_line;
                    break;

                case 3:
                    // empty line to split subtitles, we write our struct
                    subtitles[(idx - 3) / 4] = sub;
                    break;
            }
        }

        return subtitles;
    }

    /// <summary>
    /// Returns an empty array when no save manager or serializer exists. Without a stored language
    /// code, the "en" division is used.
    /// </summary>
    static public Subtitle[] ParseSubtitlesDfxp(string dfxpFile)
    {
        SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
        if(saveLoad == null)
        {
            return new Subtitle[0];
        }

        GamestateSerializer serializer = saveLoad.GetSerializer();
        if(serializer == null)
        {
            return new Subtitle[0];
        }

        string langSelection = "en";
        if(serializer.HasKey(LanguageSettings.LANGUAGE_SHORTCODE))
        {
            langSelection = serializer.LoadString(LanguageSettings.LANGUAGE_SHORTCODE);
        }

        // Removing the default namespace and the "xml:" prefix lets plain XPath without a
        // namespace manager match the div elements by a bare "lang" attribute.
        string cleanXml = dfxpFile.Replace("xml:lang=\"\"", string.Empty).Replace("xmlns=\"http://www.w3.org/ns/ttml\"", string.Empty).Replace("xml:", string.Empty);

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, no external entities or DTDs are fetched while loading.
        xmlDoc.XmlResolver = null;

        xmlDoc.LoadXml(cleanXml); // load the file

        XmlNodeList ttmlNodes = xmlDoc.SelectNodes("//div[@lang='" + langSelection + "']/p");

        Subtitle[] subtitles = new Subtitle[ttmlNodes.Count];

        int subtitleIdx = 0;

        // A missing begin or end attribute makes the indexer return null, so InnerText throws.
        foreach(XmlElement ttmlElem in ttmlNodes)
        {
            Subtitle subtitle = new Subtitle();

            // start time
            string start_time = ttmlElem.Attributes["begin"].InnerText;
            subtitle.m_startMs = ConvertTimeToMs(start_time);
            
            // stop time
            string stop_time = ttmlElem.Attributes["end"].InnerText;
            subtitle.m_stopMs = ConvertTimeToMs(stop_time);
            
            // text
            subtitle.m_text = ttmlElem.InnerText;

            subtitles[subtitleIdx++] = subtitle;
        }

        return subtitles;
    }
    
    /// <summary>
    /// Turns an asset path into a Resources.Load style path by stripping the folder prefix and
    /// known extensions.
    /// </summary>
    static public string CleanResourcePath(string resource)
    {
        return resource.Replace("Assets/Resources/", string.Empty).Replace(".mp3", string.Empty).Replace(".wav", string.Empty).Replace(".txt", string.Empty);
    }
    
    /// <summary>
    /// Expects "HH:MM:SS.fff", for example "00:00:05.250" gives 5250. The fraction is parsed as a
    /// plain integer, so ".25" adds 25 ms. A value without a '.' throws.
    /// </summary>
    static public long ConvertTimeToMs(string time)
    {
        string[] parts = time.Split(new char[] { '.' });
        string[] timesHMS = parts[0].Split(new char[] { ':' });

        long stop = long.Parse(timesHMS[0]) * 60 * 60 * 1000 + long.Parse(timesHMS[1]) * 60 * 1000 + long.Parse(timesHMS[2]) * 1000 + long.Parse(parts[1]);
        return stop;
    }

    /// <summary>
    /// Gets or sets the subtitle label instance that the manager should use.
    /// </summary>
    public UILabel SubtitleLabel
    {
        get
        {
            return m_label;
        }
        set
        {
            m_label = value;
        }
    }

    /// <summary>
    /// Sets a movie to be managed and with what subtitles.
    /// </summary>
    /// <param name="movie">Movie instance to set.</param>
    /// <param name="subtitles">Subtitles to play with the movie.</param>
    public void SetMovie(GenericMoviePlayer movie, IEnumerable<Subtitle> subtitles)
    {
        // Clears the previous source and subtitles first. m_subtitles exists only after OnStart
        // and m_label must be set, so call this only after both.
        Stop();

        m_moviePlayer = movie;
        m_subtitles.AddRange(subtitles ?? new List<Subtitle>());
    }

    public void SetAudio(AudioObject audioObject, IEnumerable<Subtitle> subtitles)
    {
        Stop();

        m_audioObject = audioObject;
        m_subtitles.AddRange(subtitles ?? new List<Subtitle>());
    }

    /// <summary>
    /// Destroys the audio object but only drops the movie reference, without stopping playback.
    /// m_label must be non-null here.
    /// </summary>
    public void Stop()
    {
		if(m_audioObject != null)
        {
			m_audioObject.DestroyAudioObject();
			m_audioObject = null;
		}

        if (m_moviePlayer != null)
        {
            m_moviePlayer = null;
        }

        m_subtitles.Clear();
        m_label.text = string.Empty;
    }
    
    public override void OnStart()
    {
        m_subtitles = new List<Subtitle>();

        m_uiManager = Game.AcquireComponent<UIManager>();

        // Save off settings service. We'll need it.
        m_settings = Game.Acquire<GameSettingsService>();
        if(m_settings == null)
        {
            // Fails fast at startup because UpdateSubtitle reads settings with no null check.
            throw new System.InvalidOperationException("Game is missing GameSettingsService");
        }
    }

    public override void OnLateStart()
    {
    }

    public override void OnUpdate()
    {
        if (m_moviePlayer != null && m_moviePlayer.IsPlaying())
        {
            // current time is in seconds
            UpdateSubtitle(m_moviePlayer.PositionSeconds());
        }

        if (m_audioObject != null)
        {
            // Paused audio still counts as playing, so subtitles stay up, except in capture mode,
            // where only actual playback counts.
            if (m_audioObject.IsPlaying() || (m_audioObject.IsPaused(true) && GameObjectSingleton<GamestateManager>.Instance.CaptureMode == false))
            {
                // set this so we know we should send an event when it finishes
                m_isPlaying = true;

                // time is in seconds
                UpdateSubtitle((float)m_audioObject.audioObjectTime);

                // Audio capture is going too slow to enforce lip-sync. If for
                // some reason it ends up past the subtitles, then cut it off
                if (GameObjectSingleton<GamestateManager>.Instance.CaptureMode)
                {
                    m_audioObject.Stop();
                }
            }
            else
            {
                // Stop runs before the event, so handlers see a cleared label and may start new
                // audio in the same frame. The event is raised with conversation 0 and dialog 0.
                Stop();
                // We've finished - report!
                if (AudioClipFinished != null)
                {
                    AudioClipFinished(this, new AudioClipArgs(null, null, 0, 0));
                }

                // clear in case we play another audio source this frame ..
                m_isPlaying = false;
                return;
            }
        }
        else
        {
            // Covers audio removed by an outside Stop while it was playing. The finish event fires
            // once, then the flag resets.
            if(m_isPlaying)
            {
                // audio has gone away, report that it finished
                if (AudioClipFinished != null)
                {
                    AudioClipFinished(this, new AudioClipArgs(null, null, 0, 0));
                }
            }

            // clear in case we play another audio source this frame ..
            m_isPlaying = false;
        }
    }
    #region Private Methods

    /// <summary>
    /// Settings and capture mode are checked first and leave the label untouched. Among the
    /// subtitles, the first one whose inclusive [start, stop] range contains the time wins.
    /// </summary>
    void UpdateSubtitle(float elapsedS)
    {
        // respect the subtitle settings for game and insight dialog
        if( m_isInsight == false && m_settings.ShowSubtitlesGame == false)
        {
            return;
        }

        if(m_isInsight && m_settings.ShowSubtitlesInsights == false)
        {
            return;
        }

        if(GameObjectSingleton<GamestateManager>.Instance.CaptureMode)
        {
            return;
        }

        // Pausing blanks the label unless insights are showing or no UI manager was found.
        if(GameObjectSingleton<GamestateManager>.Instance.IsGamePaused() && m_uiManager != null && m_uiManager.InsightsShowing == false)
        {
            // Don't show subtitles when the game is paused.
            m_label.text = string.Empty;
            return;
        }
        
        float elapsedMs = elapsedS * 1000.0f;

        bool displayed = false;

        for (int idx = 0; idx < m_subtitles.Count; ++idx)
        {
            Subtitle sub = m_subtitles[idx];
            if(sub.m_startMs <= elapsedMs && elapsedMs <= sub.m_stopMs)
            {
                if (!String.Equals(m_label.text, sub.m_text))
                {
                    // On screens under 1000 pixels high, line breaks become spaces. Only the local
                    // copy changes, so the stored text keeps its newlines.
                    if (Screen.height < 1000)
                    {
                        sub.m_text = sub.m_text.Replace("\n", " ");
                    }

                    m_label.text = sub.m_text;
                }
                displayed = true;
                break;
            }
        }

        if (!displayed)
        {
            m_label.text = string.Empty;
        }
    }

    #endregion
}
