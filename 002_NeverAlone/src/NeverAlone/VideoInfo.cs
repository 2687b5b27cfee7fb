/*
 * Holds the download URL, local cache path and playback path for one video, identified by an id
 * and an optional subtitle language. Each path is formatted the first time it is read and then
 * kept. Changing the static URL formats after that has no effect on an instance that has already
 * been read. A subtitled video gets its own URL and its own cache file name that includes the
 * language. cacheFileExists stays false until CheckCacheFile has been called.
 */
using UnityEngine;
using System;
using System.IO;

namespace NeverAlone
{
	class VideoInfo
	{
		// Settings: where the videos are served from (a run or test points them at its own server).
		public static string DOWNLOAD_URL_FORMAT			= "http://videos.example/{0}.mp4";
		/// <summary>
		/// {0} is the video id and {1} the subtitle language, in the order downloadUrl passes them.
		/// </summary>
		public static string SUBTITLED_DOWNLOAD_URL_FORMAT	= "http://videos.example/subtitled/{1}/{0}.mp4";
		public const string CACHE_FILE_PATH_FORMAT		= "{0}/ci/{1}.mp4";
		/// <summary>
		/// {0} is the temporary cache root, {1} the id and {2} the language.
		/// </summary>
		const string SUBTITLED_CACHE_FILE_PATH_FORMAT	= "{0}/ci/{1}_{2}.mp4";

		string m_playFilePath;
		string m_cacheFilePath;
		string m_downloadUrl;

		public VideoInfo (string insightId, string subtitleLang)
		{
			insightName = insightId;
			this.subtitleLang = subtitleLang;
		}
		
		public static string CachePath { get { return Application.temporaryCachePath + "/ci/"; } }

		public void CheckCacheFile ()
		{
			cacheFileExists = File.Exists (cacheFilePath);
		}

		public bool		cacheFileExists		{ get; private set; }
		/// <summary>
		/// A null or empty language means the unsubtitled URL and cache name are used.
		/// </summary>
		public bool		hasSubtitles		{ get { return !String.IsNullOrEmpty (subtitleLang); } }
		
		public string	subtitleLang		{ get; private set; }
		
		public string	cacheFilePath		
		{ 
			get 
			{   
				if (null == m_cacheFilePath)
				{
					if (hasSubtitles)
					{
						// For example, id "intro" with language "fr" gives
						// "<temporaryCachePath>/ci/intro_fr.mp4".
						m_cacheFilePath = String.Format (SUBTITLED_CACHE_FILE_PATH_FORMAT, Application.temporaryCachePath, insightName, subtitleLang);
					}
					else
					{
						m_cacheFilePath = String.Format (CACHE_FILE_PATH_FORMAT, Application.temporaryCachePath, insightName);
					}
				}
				
				return m_cacheFilePath;
			} 
		}

		public string	downloadUrl			
		{ 
			get 
			{
				if (null == m_downloadUrl)
				{
					if (hasSubtitles)
					{
						m_downloadUrl = String.Format (SUBTITLED_DOWNLOAD_URL_FORMAT, insightName, subtitleLang);
					}
					else
					{
						m_downloadUrl = String.Format (DOWNLOAD_URL_FORMAT, insightName);
					}	
				}
				
				return m_downloadUrl;
			} 
		}
		
		public string	playFilePath		
		{ 
			get
			{
				if (null == m_playFilePath)
				{
					// Built from cacheFilePath, so it inherits the subtitled or plain file name.
					m_playFilePath = ("file://" + cacheFilePath);
				}
				
				return m_playFilePath;
			}
		}
		
		public string	insightName			{ get; private set; }
	}
}
