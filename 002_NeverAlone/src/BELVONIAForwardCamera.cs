/*
 * Sets device display behavior when the camera object starts and pauses the game when the app is
 * paused or its focus changes. Start sets screen sleep, turns off autorotation on one device
 * model, can destroy the image effect components, and picks a 30 or 60 frame target by device
 * model, then frees unused assets and runs garbage collection. Outside the Credits level, and on
 * devices other than one console model, a coroutine keeps switching between keeping the screen
 * awake and letting the system decide.
 */
using System;
using System.Collections;
using UnityEngine;

public class BELVONIAForwardCamera : MonoBehaviour
{
    private void Start()
    {
        Screen.sleepTimeout = BELVONIADeviceCapabilities.GetDefaultSleepTimeoutSeconds();
        
        if(SystemInfo.deviceModel.ToString().Equals("NVIDIA Shield"))
        {
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
        }

        // Replaces the timeout set at the top of Start; -1 is Unity's SleepTimeout.NeverSleep.
        Screen.sleepTimeout = -1;

        if(SystemInfo.deviceModel != "NVIDIA SHIELD Console")
		{
			if(!Application.loadedLevelName.Equals("Credits"))
			{
				StartCoroutine(this.SleepTimeoutCoroutine());
			}
		}
        
        if (BELVONIATestingSettings.ForceDisableAllImageEffects())
        {
            UnityEngine.Object.Destroy(base.GetComponentInChildren<DepthOfField34>());
            UnityEngine.Object.Destroy(base.GetComponentInChildren<Miviro.Engine.AntialiasPostprocessBehavior>());
            UnityEngine.Object.Destroy(base.GetComponentInChildren<OutlineGlowEffectScript>());
            UnityEngine.Object.Destroy(base.GetComponentInChildren<Miviro.Engine.VignettePostprocessBehavior>());
        }

        Debug.Log("SystemInfo.deviceModel = " + SystemInfo.deviceModel);

        if (SystemInfo.deviceModel == "NVIDIA SHIELD Tablet")
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        
        Resources.UnloadUnusedAssets();
        
        System.GC.Collect();
    }

    private IEnumerator SleepTimeoutCoroutine()
	{
		
		while(true)
		{
   			Screen.sleepTimeout = -1;
			yield return new WaitForSeconds(BELVONIADeviceCapabilities.GetDefaultSleepTimeoutSeconds());
			
			// -2 is SleepTimeout.SystemSetting, which lets the device follow its own sleep setting
			// for 10 seconds before the loop keeps the screen awake again.
			Screen.sleepTimeout = -2;
			yield return new WaitForSeconds(10.0f);
		}
	}

	void OnApplicationPause(bool pauseStatus) {
    	GameObjectSingleton<GamestateManager>.Instance.SetPaused(true, true);
		AudioController.PauseCategory ("Master/Game", 0.0f);
	}

	void OnApplicationFocus(bool focusStatus) {
    	OnApplicationPause(!focusStatus);
	}
}
