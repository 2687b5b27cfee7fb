using UnityEngine;
using AdvTex4;

/// <summary>
/// Runs a timed benchmark, then shows average, minimum and maximum FPS.
/// </summary>
public class TextMonitor : MonoBehaviour {
    /// <summary>
    /// Length of the benchmark run in seconds; also the divisor for the average.
    /// </summary>
    private const float m_length = 42.362f;

    public float updateInterval = 0.5f;

    	private float accum   = 0.0f; // FPS accumulated over the interval
	private int   frames  = 0;    // Frames drawn over the interval
	private float timeleft;       // Left time for current interval

    private float m_totalFrames;

    private float m_minFPS;
    private float m_maxFPS;

    private float m_startTime;

    public TextureBlending m_terrain;

    private bool m_firstInterval;
    private bool m_resetFPS;

	// Use this for initialization
	void Start() 
	{
 	    if (GetComponent<GUIText>())
        {
            // scale font size with the same ratio as the elements in the GUI.
            float scaleFactor = Screen.height / 480.0f;
            // Scales the font by the same height ratio as the 640x480 GUI; at 960 pixels high the
            // size doubles.
            GetComponent<GUIText>().fontSize = (int)(GetComponent<GUIText>().fontSize * scaleFactor);

            GetComponent<GUIText>().material.color = new Color(0.78f, 0.78f, 0.78f);

            if (m_terrain != null && m_terrain.POMAvailable())
            {
                GetComponent<GUIText>().text = "Advanced Texturing Demo\nParallax Occlusion Mapping";
            }
            // Not confident on getting this right for mobile platforms.
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GetComponent<GUIText>().text = "Advanced Texturing Mobile Demo";
            }
            else
            {
                GetComponent<GUIText>().text = "Advanced Texturing Demo\nParallax Occlusion Mapping not supported\non this card\nusing fallback";
            }
        }

		timeleft = updateInterval;
        m_startTime = Time.time;
        m_totalFrames = 0.0f;

        // Minimum starts high and maximum at zero so the first measured interval replaces both.
        m_minFPS = 100000.0f;
        m_maxFPS = 0.0f;

        m_firstInterval = true;
	}
	
	// Update is called once per frame
	void Update() 
	{
		// Draw some text on screen that gives FPS
		if (GetComponent<GUIText>())
        {
            // Reset the counters after allowing for the Unity update lag
            if (m_firstInterval)
            {
                // The first frame only resets timing, so loading time does not enter the
                // statistics.
                timeleft = updateInterval;
                m_startTime = Time.time;
                m_firstInterval = false;
                GetComponent<GUIText>().material.color = new Color(0.78f, 0.78f, 0.78f);

                // Change displacement type to fallback if necessary
                if (m_terrain != null && !m_terrain.POMAvailable())
                {
                    // Switches to Parallax when POM is unavailable; the closing message checks
                    // this value.
                    m_terrain.m_displacement = TextureBlending.Displacement.Parallax;
                }

                m_minFPS = 100000.0f;
                m_maxFPS = 0.0f;
                return;
            }

            GetComponent<GUIText>().anchor = TextAnchor.MiddleCenter;
            GetComponent<GUIText>().alignment = TextAlignment.Center;

            // Current time of this update
            float currentTime = Time.time;

            // Time elapsed since start
            float elapsedTime = currentTime - m_startTime;

            if (elapsedTime < m_length)
            {
                // Count the frames
                float fps = 0.0f;
                timeleft -= Time.deltaTime;
                accum += Time.timeScale / Time.deltaTime;
                ++frames;

                // Interval ended - calculate FPS
                if (timeleft <= 0.0)
                {
                    fps = accum / frames;
                    timeleft = updateInterval;
                    accum = 0.0f;
                    frames = 0;

                    if (fps > m_maxFPS)
                    {
                        m_maxFPS = fps;
                    }

                    // Intervals at or below 1 FPS never count as the minimum, which keeps stalls
                    // out.
                    if (fps < m_minFPS && fps > 1.0f)
                    {
                        m_minFPS = fps;
                    }
                }
                
                ++m_totalFrames;

                // Wait ~2s before showing FPS - don't show varying starting FPS
                if (elapsedTime > 2.0f)
                {
                    GetComponent<GUIText>().text = string.Empty;

                    // A single-shot event to reset the Min and Max
                    if (!m_resetFPS)
                    {
                        m_minFPS = 100000.0f;
                        m_maxFPS = 0.0f;
                        m_resetFPS = true;
                    }
                }
            }
            else
            {
                // Counts every frame after the first, including the warm-up, divided by the full
                // run; 2118 frames gives about 50 FPS.
                float averageFPS = m_totalFrames / m_length;
                GetComponent<GUIText>().material.color = new Color(0.78f, 0.78f, 0.78f);
                string t = "Thank you for watching.\n";
                t += string.Format("Average FPS:{0:F2}\n", averageFPS);
                t += string.Format("Minimum FPS:{0:F2}\n", m_minFPS);
                t += string.Format("Maximum FPS:{0:F2}", m_maxFPS);

                if (m_terrain != null && m_terrain.m_displacement != TextureBlending.Displacement.POM)
                {
                    t += "\nYour card doesn't support\nParallax Occlusion Mapping\nand so the fallback was used.";
                }

                GetComponent<GUIText>().text = t;
            }
        }
	}
}
