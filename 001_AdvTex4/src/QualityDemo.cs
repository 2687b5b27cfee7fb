/*
 * Shows a row of quality buttons, a fallback-shader toggle and an averaged frame-rate label, and
 * passes any change to the QualityManager on the same GameObject. Update averages the frame rate
 * over intervals of m_updateInterval seconds.
 */
using UnityEngine;
using AdvTex4;

public class QualityDemo : MonoBehaviour {
    public float m_updateInterval = 0.5f;

	private QualityManager m_qualityManager;

	private int m_quality = 0;
    private bool m_useFallback = false;

    private float m_accum;
    private int m_frames;
    private float m_timeleft;
    private float m_currentFPS;

	// Pass the quality manager component to the button script
	void Start () {
		m_qualityManager = GetComponent<QualityManager>();
		// Assigning the level makes the manager broadcast the Very Low settings at startup.
		m_qualityManager.qualityLevel = (QualityTypes.Quality)m_quality;

        m_timeleft = m_updateInterval;
	}
	
    void Update()
    {
        m_timeleft -= Time.deltaTime;
        // Each frame adds an instant estimate of timeScale/deltaTime; for example, 25 frames of
        // 0.02 s add up to 1250, and dividing by 25 gives 50 FPS.
        m_accum += Time.timeScale / Time.deltaTime;
        ++m_frames;

        if (m_timeleft <= 0.0)
        {
            m_currentFPS = m_accum / m_frames;
            m_timeleft = m_updateInterval;
            m_accum = 0.0f;
            m_frames = 0;
        }
    }

	// Simple GUI grid of buttons
	void OnGUI () {
		// Scales the 640x480 layout to the actual screen size.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 640.0f, Screen.height / 480.0f, 1));

		bool temp = m_useFallback;
        GUILayout.BeginVertical();
        {
            QualityButtons();
            m_useFallback = GUILayout.Toggle(m_useFallback, "Use Fallback Shader");
            GUILayout.Label(string.Format("{0:F2} FPS", m_currentFPS));
        }
        GUILayout.EndVertical();

        // Only a changed toggle is sent on, because each assignment makes the manager broadcast.
        if (m_useFallback != temp)
        {
            m_qualityManager.useFallbackShader = m_useFallback;
        }
	}

    private void QualityButtons()
    {
        string[] quality = { "Very Low", "Low", "Medium", "High", "Very High" };
        int temp = m_quality;
        // Five columns put all the levels in a single row.
        m_quality = GUILayout.SelectionGrid(m_quality, quality, 5);

        if (m_quality != temp)
        {
            m_qualityManager.qualityLevel = (QualityTypes.Quality)m_quality;
        }
    }

}
