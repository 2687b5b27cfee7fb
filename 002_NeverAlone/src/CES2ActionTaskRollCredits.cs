/*
 * Shows the credits panel and marks the parent action completed only when the panel's
 * anchored-position tween finishes, so the action waits for the credits to roll.
 */
using UnityEngine;

public class CES2ActionTaskRollCredits : CESActionTask
{
	// Initialization
	public CES2ActionTaskRollCredits() : base() {}
	
	public override ActionTaskType GetTaskType() {return ActionTaskType.RollCredits;}
	public override string GetTaskIconPath() {return "Assets/Gizmos/CES/ces_action_credits.png";}
	
	public static string GetCategorizedType() { return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.RollCredits); }
	
	public override void DoWork()
	{
		UIManager uiManangerInstance = Game.AcquireComponent<UIManager>();
		MenuPanel menuPanelInstance = uiManangerInstance.ShowCredits();
		menuPanelInstance.m_ignoreStack = true;
		TweenAnchoredPosition tweenAchoredPositionInstance = menuPanelInstance.GetComponentInChildren<TweenAnchoredPosition>();
		// OnFinished is the only place completion is signalled, so the panel must contain a
		// TweenAnchoredPosition.
		tweenAchoredPositionInstance.AddOnFinished(new EventDelegate.Callback(OnFinished));
		// The scroll follows the game's time scale rather than real time.
		tweenAchoredPositionInstance.ignoreTimeScale = false;
		menuPanelInstance.GetComponent<CreditsMenu>().m_isMenu = false;
	}
	
	public void OnFinished()
	{
		// Runs when the tween ends, not when DoWork returns.
		m_parent.ActionCompleted = true;
	}
}
