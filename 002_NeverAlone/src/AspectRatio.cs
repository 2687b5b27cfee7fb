/*
 * Each frame this sizes four bar objects to letterbox or pillarbox the view to 16:9 and records
 * the bar size in pixels. When the screen aspect changes, it rescales the field of view of the
 * active camera and of any AlphaCamera child. Start must run first, because it collects the
 * cameras and bar transforms that LateUpdate and AdjustFovRaw use.
 */
using UnityEngine;

public class AspectRatio : MonoBehaviour
{
	public Camera m_orthoCamera;
	
	public GameObject m_top;
	public GameObject m_bottom;
	
	public GameObject m_left;
	public GameObject m_right;
	
	DynamicCamera m_dynamicCamera;
	
	/// <summary>
	/// Holds the active camera, plus the camera on an AlphaCamera child when one exists; every FOV
	/// change is applied to each entry.
	/// </summary>
	Camera[] m_cameras;
	
	Transform m_topTransform;
	Transform m_bottomTransform;
    Transform m_leftTransform;
    Transform m_rightTransform;

	/// <summary>
	/// Starts at 0, so the first LateUpdate always calls AdjustFov. After that the FOV is only
	/// recomputed when the width/height ratio changes, so a changed DynamicFov is not picked up
	/// until then or until AdjustFov is called explicitly.
	/// </summary>
	float m_prevAspect;
	
	Vector2 m_offsetPixels;
	
	void Start()
	{
		Camera cam = CameraManager.Instance.ActiveCamera;
		
		AlphaCamera alpha = cam.GetComponentInChildren<AlphaCamera>();
		Camera alphaCam = alpha != null ? alpha.camera : null;
		
		if(alphaCam != null)
		{
			m_cameras = new Camera[2];
			m_cameras[0] = cam;
			m_cameras[1] = alphaCam;
		}
		else
		{
			m_cameras = new Camera[1];
			m_cameras[0] = cam;
		}
		
		m_dynamicCamera = cam.GetComponent<DynamicCamera>();
		
		if(m_top != null)
		{
			m_topTransform = m_top.transform;
		}
		
		if(m_bottom != null)
		{
			m_bottomTransform = m_bottom.transform;
		}
		
		if(m_left != null)
		{
			m_leftTransform = m_left.transform;
		}
		
		if(m_right != null)
		{
			m_rightTransform = m_right.transform;
		}
	}
	
	void LateUpdate()
	{
		float vert = m_orthoCamera.orthographicSize;
        float horz = m_orthoCamera.aspect * vert;

        // setting our aspect to 16:9, which is what we want to fit
        float targetAspect = 9f/16f;
        float horzTarget = horz * targetAspect;
        float vertTarget = vert * (1f/targetAspect);

        if(m_topTransform != null && m_bottomTransform != null)
        {
            // This is the fraction of the half-height to cover. At 4:3, horz = 1.333 vert and
            // horzTarget = 0.75 vert, so heightPercent = 0.25. At 16:9 it is 0, and it goes
            // negative on wider screens.
            float heightPercent = 1f - (horzTarget / vert);
            m_topTransform.localPosition = new Vector3(-horz, vert, 20);
            m_topTransform.localScale = new Vector3((horz*2), (vert*heightPercent), 1);	// scale to match screen exactly

            m_bottomTransform.localPosition = new Vector3(-horz, -1*vert + (vert * heightPercent), 20);
            m_bottomTransform.localScale = new Vector3((horz*2), (vert*heightPercent), 1);	// scale to match screen exactly

            // Wider-than-16:9 screens give a negative fraction, so the vertical offset is reported
            // as 0 rather than a negative pixel count.
            if(heightPercent > 0)
            {
                m_offsetPixels.y = (Screen.height * heightPercent)/2f;
            }
            else
            {
                m_offsetPixels.y = 0;
            }
        }

        if(m_leftTransform != null && m_rightTransform != null)
        {
            // At 21:9, horz ≈ 2.333 vert and vertTarget ≈ 1.778 vert, which gives widthPercent ≈
            // 0.24. At 16:9 it is 0, and it goes negative on narrower screens.
            float widthPercent = 1f - (vertTarget / horz);

            m_leftTransform.localPosition = new Vector3(-horz, vert, 20);
            m_leftTransform.localScale = new Vector3(horz*(widthPercent), (vert*2), 1);	// scale to match screen exactly

            m_rightTransform.localPosition = new Vector3(horz - (horz * widthPercent), vert, 20);
            m_rightTransform.localScale = new Vector3(horz*(widthPercent), (vert*2), 1);	// scale to match screen exactly

            if(widthPercent > 0)
            {
                m_offsetPixels.x = (Screen.width * widthPercent)/2f;
            }
            else
            {
                m_offsetPixels.x = 0;
            }
        }
		
		//so we can remember fov even if aspect changes slightly
		float currAspect = (float)Screen.width/(float)Screen.height;
        
		if( m_prevAspect != currAspect )
		{
			m_prevAspect = currAspect;	
			AdjustFov();
		}
	}
	
	public void AdjustFov( float newfov = -1 )
	{
		float targetfov = ConvertFov( newfov );
		AdjustFovRaw( targetfov );
	}
	
	/// <summary>
	/// Scales a FOV by height/width and then by 16/9, so it is unchanged at 16:9 and grows on
	/// taller screens: 60 at 4:3 gives 60 × 0.75 × 1.778 = 80. A newfov of 0 or less means the
	/// DynamicCamera's DynamicFov is used instead. Without a DynamicCamera, the input is returned
	/// untouched.
	/// </summary>
	public float ConvertFov( float newfov )
	{
		if( m_dynamicCamera == null )
	    {
			return newfov;
		}
	
		float screenRatio = (float)Screen.height/(float)Screen.width;
		float fov = newfov > 0f ? newfov : m_dynamicCamera.DynamicFov;
		float newFov = fov * screenRatio; //calculates new fov for device based on screen ratio
        
		newFov = newFov * 16f/9f;	// adjusting relative to our technically defined FOV

	    return newFov;
	}
	
	public void AdjustFovRaw( float newfov = -1 )
	{
		for( int i = 0; i < m_cameras.Length; ++i )
		{
			Camera cam = m_cameras[i];
			if(cam != null)
			{
				m_cameras[i].fieldOfView = newfov;
			}
		}
	}
    
    /// <summary>
    /// Half of the screen fraction the bars cover on each axis, in pixels. For example, 4:3 on a
    /// 1200-pixel-high screen gives y = 1200 × 0.25 / 2 = 150. An axis with no bars, or with
    /// missing bar objects, stays 0.
    /// </summary>
    public Vector2 LetterboxOffset
    {
        get
        {
            return m_offsetPixels;
        }
    }
}
