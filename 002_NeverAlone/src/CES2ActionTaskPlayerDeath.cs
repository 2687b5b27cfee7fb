using UnityEngine;

/// <summary>
/// Kills the subject player by dealing the configured damage definition in full through its Health
/// component.
/// </summary>
public class CES2ActionTaskPlayerDeath : CESActionTask
{

	
	public int m_deathDamageDefID = Def.DefaultValue;

	public override ActionTaskType GetTaskType() { return ActionTaskType.PlayerDeath; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_death.png"; } //Return path from ActionTask to Icon in assets folder

	PartnerAI m_theSubject;
	DamageDef m_damageDef;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.PlayerDeath);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		// An Other subject is never resolved, so the action never completes for it.
		if (m_parent.m_subjectType != CESSubjectType.Other)
		{
			//Get the specifically targeted player
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<PartnerAI>();
			}
		}

		//Grab the DamageDef for the death - default fatal damage if not set up
		DamageDefDB damageDefDatabase = Game.AcquireDatabase<DamageDefDB>();
		if(damageDefDatabase != null)
		{
			// The ID is looked up once at init; an ID with no entry leaves the definition null and
			// DoWork does nothing.
			m_damageDef = damageDefDatabase.FindByID(m_deathDamageDefID) as DamageDef;
		}
	}

	public override void DoWork()
	{
		// Completion is set only when both the subject and the definition resolved; otherwise the
		// action stays pending on every call.
		if ((m_theSubject != null) &&
			(m_damageDef != null))
		{
			//Find our health component
			Health health = m_theSubject.GetComponent<Health>();
			if(health != null)
			{
				//Give damage
				health.GiveDamage(m_parent.System.gameObject, m_damageDef, m_damageDef.InitialDamage);
			}

			m_parent.ActionCompleted = true;
		}
	}
}
