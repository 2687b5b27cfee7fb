/*
 * Tracks one master ZoneCamera, set by RegisterCamera, and an optional external camera GameObject
 * that ActivateCamera swaps in and out in its place. ActiveCameraObject and ActiveCamera resolve
 * which of the two is live, and the external one wins while it is active in the hierarchy. The
 * depth-of-field focus on the master camera is pointed at the active player when a camera is
 * registered, a zone is enabled or a player is added. GetLookatPosition asks the master camera's
 * LockedCamera, then its DynamicCamera, for a look-at point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager for all ZoneCameras.
/// </summary>
public class CameraManager : GameSystem
{
	/// <summary>
	/// The master camera is a singleton. The game should usually revolve around it,
	/// and objects should know to access it via CameraManager.Instance.MasterCamera.
	/// </summary>
	private ZoneCamera m_masterCamera;
	
    /// <summary>
    /// Some zones they back a real unity camera in the scene for some reason.
    /// </summary>
	private GameObject m_externalCamera;

    /// <summary>
    /// Gates OnDrawDebugGUI, and m_drawGui starts false, so the debug panel stays hidden until this
    /// is set.
    /// </summary>
    public bool IsDrawGui { get { return m_drawGui; } set { m_drawGui = value; } }
	
	/// <summary>
	/// Includes all second priority camera's. Cannot include the master camera.
	/// </summary>
	List<ZoneCamera> m_cameras = new List<ZoneCamera>();
	
    /// <summary>
    /// Off by default, so LogCameraManagerEvent drops every message unless this is set to true;
    /// messages that do pass go out as warnings.
    /// </summary>
    private bool logCameraManagerEvents = false;
    private bool m_drawGui = false;
	private void LogCameraManagerEvent(string msg)
	{
        if (logCameraManagerEvents)
        {
            Debug.LogWarning(msg);
        }
	}
	
	/// <summary>
	/// Resolved through Game.Acquire on every access rather than held in a static field.
	/// </summary>
	public static CameraManager Instance
	{
		get
		{
			return Game.Acquire<CameraManager>();
		}
	}
	
	public bool HasMasterCamera
	{
		get
		{
			return m_masterCamera != null;
		}
	}
	
	public ZoneCamera MasterCamera
	{
		get
		{
			return m_masterCamera;
		}
	}
	
	public GameObject MasterCameraObject
	{
		get
		{
			if (m_masterCamera != null)
			{
				return m_masterCamera.gameObject;
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// The external camera takes priority only while it is active in the hierarchy. If one is set
	/// but inactive and the master is active, the master's object is returned; if neither is
	/// active, the result is null.
	/// </summary>
	public GameObject ActiveCameraObject
	{
		get
		{
			if (m_externalCamera != null && m_externalCamera.activeInHierarchy)
				return m_externalCamera;
			
			if (m_masterCamera != null && m_masterCamera.gameObject.activeInHierarchy)
			{
				return m_masterCamera.gameObject;
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Null when there is no active object or when that object has no Camera component.
	/// </summary>
	public Camera ActiveCamera
	{
		get
		{
			GameObject obj = ActiveCameraObject;
			
			if (obj == null)
			{
				return null;
			}
			
			Camera cam = obj.GetComponent<Camera>();
			return cam;
		}
	}
	
	/// <summary>
	/// Builds a new list on each call, with the master first and then the secondary cameras. With a
	/// master and two secondaries the result is 3; with no master it is just m_cameras.Count.
	/// </summary>
	public int GetCameraList(out List<ZoneCamera> cameras)
	{
		cameras = new List<ZoneCamera>();
		
		if (m_masterCamera != null)
		{
			cameras.Add(m_masterCamera);
		}
		
		cameras.AddRange(m_cameras);
		
		return cameras.Count;
	}
	
	public void OnZoneEnable()
	{
		ResetDepthOfField();
	}
	
	/// <summary>
	/// Returning early when there is no master skips the GamestateManager lookup, since
	/// ResetDepthOfField would change nothing without a master anyway.
	/// </summary>
	public void OnPlayerAdded()
	{
		if (!HasMasterCamera)
		{
			return;
		}
		
		ResetDepthOfField();
	}
	
	/// <summary>
	/// Tries a LockedCamera with a target first, then a DynamicCamera, and finally the camera's own
	/// position. A component that is disabled or has CalculateValuesOnly set is skipped. A
	/// LockedCamera with a null target falls through to the DynamicCamera, and with no master the
	/// result is Vector3.zero.
	/// </summary>
	public Vector3 GetLookatPosition()
	{
		if (m_masterCamera == null)
			return Vector3.zero;
		
		LockedCamera lockedCam = m_masterCamera.GetComponent<LockedCamera>();
		
		if (lockedCam != null && lockedCam.enabled && !lockedCam.CalculateValuesOnly)
		{
			GameObject lockTarget = lockedCam.LockTarget;
			
			if (lockTarget != null)
			{
				return lockTarget.transform.position;
			}
		}
		
		DynamicCamera dynCam = m_masterCamera.GetComponent<DynamicCamera>();
		
		if (dynCam != null && dynCam.enabled && !dynCam.CalculateValuesOnly)
		{
			return dynCam.LookatDynamic;
		}
		
		// Fall back to just returning the position of the camera.
		return m_masterCamera.transform.position;
	}
	
	/// <summary>
	/// Does nothing without a GamestateManager instance, an active player, a master camera or a
	/// DepthOfField34 on it.
	/// </summary>
	private void ResetDepthOfField()
	{
		if (!GamestateManager.HasInstance())
			return;
		
		GameObject playerObj = GamestateManager.Instance.GetActivePlayer();
		
		if (playerObj != null && m_masterCamera != null)
		{						
			DepthOfField34 dof = m_masterCamera.GetComponent<DepthOfField34>();
			
			if (dof)
			{
				LogCameraManagerEvent("[CAMERAMANAGER] - ResetDepthOfField "+m_masterCamera.gameObject.name);
				dof.objectFocus = playerObj.transform;
			}
		}	
	}
	
	/// <summary>
	/// Same as the master-camera overload but aimed at gobj, which must not be null because
	/// GetComponent is called on it.
	/// </summary>
	private void ResetDepthOfField(GameObject gobj)
	{
		if (!GamestateManager.HasInstance())
			return;
		
		GameObject playerObj = GamestateManager.Instance.GetActivePlayer();
		
		if (playerObj != null)
		{						
			DepthOfField34 dof = gobj.GetComponent<DepthOfField34>();
			
			if (dof) 
			{
				dof.objectFocus = playerObj.transform;
			}
		}
	}
	
	/// <summary>
	/// Replaces the master unconditionally, and the previous master is not moved into m_cameras.
	/// Passing null clears it, so HasMasterCamera becomes false. Always returns true.
	/// </summary>
	public bool RegisterCamera(ZoneCamera cam)
	{
		m_masterCamera = cam;
		ResetDepthOfField();
		return true;
	}
	
	/// <summary>
	/// Adds cam to the secondary list only once; a duplicate leaves the list unchanged and returns
	/// false.
	/// </summary>
	private bool AddCamera(ZoneCamera cam)
	{
		if (m_cameras.FindIndex(x => x == cam) == -1)
		{
			m_cameras.Add(cam);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// m_masterCamera must be set, since both branches toggle its GameObject. Either way
	/// m_externalCamera ends up as the argument, so passing null both restores the master and
	/// clears the external reference.
	/// </summary>
	public void ActivateCamera(GameObject camera, bool startFaded = true)
	{
		if (camera != null)
		{
			// swapping to external camera
			if (m_externalCamera != null && m_externalCamera != camera)
			{
				m_externalCamera.SetActive(false);
			}
			m_masterCamera.gameObject.SetActive(false);
			camera.SetActive(true);
		}
		else
		{
			// we are going back to internal camera.
			if (m_externalCamera != null)
			{
				m_externalCamera.SetActive(false);
			}
			
			m_masterCamera.gameObject.SetActive(true);
		}
		
		m_externalCamera = camera;
	}
	
	public void UnregisterCamera(ZoneCamera cam)
	{
	}
	
	private void DisableOtherCameras()
	{
	}
	
	/// <summary>
	/// The panel sits against the right edge, 300 wide, starting a quarter of the way down and half
	/// the screen tall, with one label per camera 22 pixels apart. On a 1080-high screen the box
	/// spans y 270 to 810 and the first label is at y 295.
	/// </summary>
	public override void OnDrawDebugGUI ()
	{
        if (!m_drawGui)
            return;


        float drawHeight = Screen.height*0.5f;
		float drawWidth = Screen.width - 300;
		float drawDepth = Screen.height*.25f;
		
		string label = "Camera Manager";
		
		Rect box = new Rect(drawWidth, drawDepth, 300, drawHeight);
		
		GUI.Box(box, label);
		
		drawWidth += 5;
		drawDepth += 25;
		
		// draw all cameras in scene
		foreach (Camera cam in Camera.allCameras)
		{
			GUI.Label(new Rect(drawWidth, drawDepth, box.width, 35),"[CAM] - "+cam.gameObject.name);
			
			drawDepth+= 22;
		}
	}
}
