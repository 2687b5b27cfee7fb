/*
 * While LevelLoadProgress is set, waits for 0.9 progress, then allows activation, clears the
 * property and returns Idle; a cleared property returns Idle at once.
 */
using UnityEngine;

public class ZoneManagerStateLoading : ZoneManagerStateBase
{
	public ZoneManagerStateLoading()
	{
	}

	public override ZoneManagerState OnUpdate(ZoneManager zoneManager)
	{
		AsyncOperation progress = zoneManager.LevelLoadProgress;
		if (progress == null)
		{
			return ZoneManagerState.Idle;
		}
		else if (progress.progress >= 0.9f)
		{
			progress.allowSceneActivation = true;
			zoneManager.LevelLoadProgress = null;
			return ZoneManagerState.Idle;
		}
		else
		{
			return ZoneManagerState.Loading;
		}
	}
}
