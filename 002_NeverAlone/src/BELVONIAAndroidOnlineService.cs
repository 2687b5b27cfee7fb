/*
 * Online service whose achievement calls do nothing: SetAchievement ignores its argument and
 * AchievementUnlocked always returns false.
 */
using MIVIRO;
using Miviro.Engine.Bll;
using Miviro.Engine.Bll.Platform;

public class BELVONIAAndroidOnlineService : OnlineService
{
	public override void SetAchievement(Achievement ach) { }

	public bool AchievementUnlocked(Achievement ach) {
		return false;
	}
}
