/*
 * Holds the GUI camera's letterbox, overlays and video playback, and exposes most of them through
 * read-only properties.
 */
using UnityEngine;

public class GUICamera : MonoBehaviour
{
	public Letterbox m_letterbox;
	public CameraOverlay m_overlayDeath;      // For Flairs death overlay.
	public CameraOverlay m_overlayCES;        // For GUIGame cinematic effects.
	public CameraOverlay m_overlayCES2;       // For particle effect.
	public VideoPlayback m_videoPlayback;

	public CameraOverlay OverlayDeath { get{ return m_overlayDeath; } }
	public CameraOverlay OverlayCES { get{ return m_overlayCES; } }
	public CameraOverlay OverlayCES2 { get{ return m_overlayCES2; } }
	public Letterbox Letterbox { get{ return m_letterbox; } }

	/// <summary>
	/// Hides the letterbox and clears the death and CES overlays to zero alpha with no texture. The
	/// second CES overlay and the video playback are left as they are.
	/// </summary>
	public void Reset()
	{
		if(m_letterbox != null)
			m_letterbox.Show(false);

		if(m_overlayDeath != null)
		{
			m_overlayDeath.Alpha = 0f;
			m_overlayDeath.Overlay = null;
		}

		if(m_overlayCES != null)
		{
			m_overlayCES.Alpha = 0f;
			m_overlayCES.Overlay = null;
		}
	}
}
