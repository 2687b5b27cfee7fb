/*
 * Reports m_achievement to the online service as a one-shot action, then completes.
 */
using MIVIRO;

public class CES2ActionTaskAwardAchievement : CESActionTask
{
	public Achievement m_achievement = Achievement.Invalid;

	public override ActionTaskType GetTaskType () { return ActionTaskType.AwardAchievement; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_award_achievement.png"; }

	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AwardAchievement); }
	
	public override void Init (CES2Action parent) { base.Init(parent); }
	public override void Term() { base.Term(); }
	
	public override void DoWork()
	{
		global::SystemServices sys = Game.Acquire<global::SystemServices>();
		// If the system services or their online service are absent, the award is skipped, but the
		// action still completes.
		if (sys != null)
		{
			MIVIRO.IOnlineService service = sys.OnlineService;
			if (service != null)
			{
				service.SetAchievement(m_achievement);
			}
		}
		
		m_parent.ActionCompleted = true;
	}
}
