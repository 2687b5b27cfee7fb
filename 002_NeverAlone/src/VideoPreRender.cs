/*
 * Forwards OnPreRender to the shared static movie player, but only while it is playing.
 */
using UnityEngine;

public class VideoPreRender : MonoBehaviour 
{
	public static MIVIRO.GenericMoviePlayer m_moviePlayer;

	void OnPreRender()
	{
		if (m_moviePlayer != null && m_moviePlayer.IsPlaying())
		{
			m_moviePlayer.OnPreRender();
		}
	}
}
