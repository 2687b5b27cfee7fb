/*
 * Ends a cinematic by handing both players back to normal control. For the girl and then the
 * companion, it turns path following and gravity back on, returns partner AI to its follow state
 * and forces an idle animation. It can also teleport each character to a set point. A missing
 * player only logs a warning, and the action always completes in the same call.
 */
using UnityEngine;

/// <summary>
/// Cancel Cinematic task.
/// </summary>
public class CES2ActionTaskCancelCinematic : CESActionTask
{
	/// <summary>
	/// Optional. When null, characters keep their current position and velocity.
	/// </summary>
	public Transform									m_playerTeleport;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CancelCinematic;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_director_stop.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Cinematic) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CancelCinematic);
	}
	
	public override void DoWork()
	{
		GameObject girlPlayer = PlayerManager.GetPlayer(ActorType.Girl);
		if(girlPlayer)
		{
			ConfigureObject(girlPlayer);
		}
		else
		{
			Debug.LogWarning("WARNING!, could not find girl player");
		}

		GameObject companionPlayer = PlayerManager.GetPlayer(ActorType.Companion);
		if(companionPlayer)
		{
			ConfigureObject(companionPlayer);			
		}
		else
		{
			Debug.LogWarning("WARNING!, could not find companion player");
		}
		
		m_parent.ActionCompleted = true;
	}
	
	private void ConfigureObject(GameObject obj)
	{	
		// Setup Controlling Components
		PathController pathController = obj.GetComponent<PathController>();
		if(pathController != null)
		{
			pathController.Following = true;
			pathController.Orienting = true;
		}
	
		ActorController actorController = obj.GetComponent<ActorController>();
		if(actorController != null)
		{
			actorController.Bypass = false;
			actorController.UseGravity = true;
		}
		
		CharacterAnimBase characterAnim = obj.GetComponent<CharacterAnimBase>();
				
		// Bring back AI refresh
		PartnerAI partnerAI = obj.GetComponent<PartnerAI>();
		if(partnerAI != null)
		{
			partnerAI.GotoFollowState();
			partnerAI.ResetDestinations();
			partnerAI.ResetIntent();
			// The AI input proxy is switched off only for a partner that PartnerAI flags as
			// previously AI-controlled.
			if(characterAnim != null && partnerAI.WasAutomatonPreviouslyAIControlled)
			{
				characterAnim.EnableAIInputProxy(false);
				characterAnim.OnSwitchFromAI();
			}
		}
				
		if(characterAnim != null)
		{
			characterAnim.SetAnimFlag("ForceIdle", true);
		}		
				
		if(m_playerTeleport != null)
		{		
			Vector3 safePoint = m_playerTeleport.position;
			// Lifted 0.1 above the mark, so a mark at y 2.0 places the character at y 2.1 instead
			// of exactly on the mark.
			safePoint.y += 0.1f;
			obj.transform.position = safePoint;
			
			// Velocity and the jump and fall tracking are cleared after the move, so motion from
			// before the teleport does not carry over.
			VelocityAggregate velAggregate = obj.GetComponent<VelocityAggregate>();
			if(velAggregate != null)
			{
				velAggregate.ClearVelocity();
			}
			
			if(characterAnim != null)
			{
				characterAnim.TrajectoryVelocityX = characterAnim.TrajectoryVelocityY = 0f;
				characterAnim.ResetFallDetection();
				characterAnim.ResetInitialJumpPosition();
				characterAnim.ResetJumpApex();
			}			
		}
	}
}
