/*
 * Registers with the CameraManager on enable and again when its zone enables, and unregisters only
 * on destroy. Each step is skipped when no CameraManager is acquired.
 */
using UnityEngine;

public class ZoneCamera : MonoBehaviour
{
	private void OnEnable()
	{
		var cameraManager = Game.Acquire<CameraManager>();
		if(cameraManager != null)
			cameraManager.RegisterCamera(this);
	}
	
	public void OnZoneEnable()
	{
		var cameraManager = Game.Acquire<CameraManager>();                
		if(cameraManager != null)
			cameraManager.RegisterCamera(this);
	}
	
	private void OnDisable()
	{
	}
	
	private void OnDestroy()
	{
		var cameraManager = Game.Acquire<CameraManager>();
		if(cameraManager == null)
			return;
		
		cameraManager.UnregisterCamera(this);
	}
}
