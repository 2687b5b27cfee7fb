/*
 * A test component that draws buttons to play an mp4 full screen from the temporary cache, the
 * persistent data folder or the web, or to download it into the cache first and then play it. The
 * download coroutine and OnGUI share m_www, which marks a download in progress.
 */
using UnityEngine;
using System.IO;
using System.Collections;

namespace NeverAlone.Test
{
			public class PlayDownloadedVideoMobile : MonoBehaviour
			{
						/// <summary>
						/// Non-null only while a download runs, so OnGUI shows progress in place of
						/// the download button.
						/// </summary>
						WWW m_www;

						// Where the test video is served from.
						public string m_videoAddress = "http://www.gamestudio.example/neveralone/videos/";

						// Use this for initialization
						void Start ()
						{
								Debug.Log ("PlayDownloadedVideoMobile cache=" + Application.temporaryCachePath + ", persistent="+Application.persistentDataPath);
						}

						void OnGUI ()
						{ 
								if (GUI.Button (new Rect (10, 10, 500, 200), "PLAY FROM CACHE")) {
										Handheld.PlayFullScreenMovie ("file://" + Application.temporaryCachePath + "/video.mp4");
								}

								if (GUI.Button (new Rect (10, 210, 500, 200), "PLAY FROM DOCS")) {
										Handheld.PlayFullScreenMovie ("file://" + Application.persistentDataPath + "/video.mp4");
								}

								if (GUI.Button (new Rect (510, 10, 500, 200), "STREAM FROM WEB")) {
										Handheld.PlayFullScreenMovie (m_videoAddress + "video.mp4");
								}

								// Hiding the button during a download stops a second coroutine
								// from replacing the shared request.
								if (m_www == null) {
										if (GUI.Button (new Rect (510, 210, 500, 200), "DOWNLOAD THEN PLAY")) {
												StartCoroutine (DownloadThenPlay ("video.mp4"));
										}
								} else {
										GUI.Label (new Rect (510, 210, 500, 200), "Progress: " + m_www.progress);
								}
						}

						IEnumerator DownloadThenPlay (string videoPath)
						{
								m_www = new WWW (m_videoAddress + videoPath);
								yield return m_www;

								string file = Application.temporaryCachePath + "/" + videoPath;

								// On error nothing is written, yet playback still targets the
								// cache path, which may hold an older copy or nothing.
								if (m_www != null && m_www.isDone && m_www.error == null) {
										//Write the file to the temporary cache
										FileStream stream = new FileStream (file, FileMode.Create);
										stream.Write (m_www.bytes, 0, m_www.bytes.Length);
										stream.Close ();
								}

								m_www.Dispose ();
								// Setting this back to null brings back the download button.
								m_www = null;

								Handheld.PlayFullScreenMovie ("file://" + file);
						}
			}
}
