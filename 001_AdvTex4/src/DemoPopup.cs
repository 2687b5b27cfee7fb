// This script is specifically to set the quality in the asset store demo.

using UnityEngine;
using AdvTex4;

public class DemoPopup : MonoBehaviour {
	private QualityManager m_qualityManager;
    public MouseLook m_mouseLookX;
    public MouseLook m_mouseLookY;
    
    /// <summary>
    /// Starts at 2, which is _Medium; the same integer is also the selected index in the selection
    /// grid.
    /// </summary>
    private int m_quality = 2;
    private bool m_showQualityMenu;
    private Rect m_windowRect;
    
	void Start () {
		m_qualityManager = GetComponent<QualityManager>();
        // Assigning the level raises QualityEvent straight away, and this needs a QualityManager
        // on the same GameObject.
        m_qualityManager.qualityLevel = (QualityTypes.Quality)m_quality;
		
		m_windowRect = new Rect(10, 10, 140, 160);
	}
	
	void Update () {
		// Show quality settings window.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Mouse look is turned off while the menu is open, so the mouse can click the grid
            // without turning the camera.
            m_showQualityMenu = !m_showQualityMenu;

            if (m_showQualityMenu)
            {
                m_mouseLookX.enabled = false;
                m_mouseLookY.enabled = false;
            }
            else
            {
                m_mouseLookX.enabled = true;
                m_mouseLookY.enabled = true;
            }
        }
	}

    void OnGUI() 
    {
        if (!m_showQualityMenu)
            return;

		// Keeping the returned Rect lets a dragged window stay where it was moved.
		m_windowRect = GUILayout.Window(0, m_windowRect, QualityWindow, "Quality Settings");
    }
    
    void QualityWindow(int id)
    {
        string[] quality = { "Very Low", "Low", "Medium", "High", "Very High" };
        int temp = m_quality;
        // One column lays the five options out vertically.
        m_quality = GUILayout.SelectionGrid(m_quality, quality, 1);

        // Only a changed selection is sent on, so the manager broadcasts once per click rather
        // than every frame.
        if (m_quality != temp)
        {
            m_qualityManager.qualityLevel = (QualityTypes.Quality)m_quality;
        }
    }
}
