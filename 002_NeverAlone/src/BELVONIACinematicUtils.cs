using System.Collections;
using UnityEngine;

public class BELVONIACinematicUtils
{
	// Because of a Unity bug (which is not fixed with 5.2.1)
	// Scripts can execute on frame before the cinematic is finished and the HUD needs to appear on screen (animation of HUD becomes visible)
	// This causes the bug that the first enemy after the cinematic in ChapterOne is sometimes very far away of the Battlemech, but the AI tree is executed.
	// This causes the Battlemech to attack an imaginary enemy.
	// workaround: a few frames after the cinematic is finished, call this coroutine
	public static IEnumerator FixAIPausedAfterCinematicCoroutine() 
	{
		// Wait for 1 second to let camera and script settle
		yield return new WaitForSeconds(1.0f);

		// The flag is set before pausing and cleared before unpausing, so it stays true for the
		// whole pause.
		UIManager.HackPausedAFewFramesToFixAI = true;
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(true, true);
		// Four end-of-frame waits hold the pause for about four rendered frames.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if(Logging.logWarnings) Debug.LogWarning("FixAIPausedAfterCinematicCoroutine");
		UIManager.HackPausedAFewFramesToFixAI = false;
			
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
	}
}
