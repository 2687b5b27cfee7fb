using UnityEngine;

public class CameraModifier : MonoBehaviour
{
	public bool m_pitchToTarget = false;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Only the pitch flag is passed. The camera behaviour decides how to use it.
	/// </summary>
	public void DoWork(CameraBehavior cam)
	{
		cam.ApplyMods(m_pitchToTarget);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "icons_utility_curvePointModifier.png", false);
	}
}
