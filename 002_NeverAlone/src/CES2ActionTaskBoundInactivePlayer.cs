/*
 * Adds one player to the dynamic camera's bounded objects, or removes one, and can ease the change
 * through a temporary target. DoWork picks the player whose bounding differs from the requested
 * state. It then either applies the change at once or creates a temporary GameObject that is
 * bounded in the player's place. DoUpdate moves that object between the camera's LookatDynamic
 * point and the player along m_boundingLerpCurve. When the curve's last key time is reached,
 * DoUpdate applies the final state and destroys the object.
 */
using UnityEngine;

public class CES2ActionTaskBoundInactivePlayer : CESActionTask
{
	public bool m_boundGirlToCamera = true;
	public bool m_boundCompanionToCamera = true;
	public AnimationCurve m_boundingLerpCurve;
	/// <summary>
	/// Set by DoWork: true when the chosen player is being added to the camera bounds, false when
	/// it is being removed.
	/// </summary>
	public bool m_registerBoundedObject;


	private GameObject m_theSubject;
	private Transform m_lerpTarget;
	private Timer m_lerpTimer;
	private DynamicCamera m_dynamicCamera;

	public override ActionTaskType GetTaskType () { return ActionTaskType.BoundInactivePlayer; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_ignore.png"; }
	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.BoundInactivePlayer); }
	
	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		CameraManager camManager = Game.Acquire<CameraManager>();
		Camera cam =  camManager.ActiveCamera;
		m_dynamicCamera = cam.GetComponent<DynamicCamera>();
	}

	public override void DoUpdate ()
	{
		base.DoUpdate();

		if (m_dynamicCamera == null)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		if (m_lerpTimer.IsTiming())
		{
			// The curve is sampled at the raw elapsed time, not a percentage, so its key times are
			// in the timer's units.
			float lerpValue = m_boundingLerpCurve.Evaluate(m_lerpTimer.GetElapsed());

			if(m_registerBoundedObject)
			{
				// Adding eases from the look-at point toward the player; removing eases the other
				// way, from the player toward the look-at point.
				Vector3 pos = Vector3.Lerp(m_dynamicCamera.LookatDynamic, m_theSubject.transform.position, lerpValue);
				m_lerpTarget.position = pos;
			}
			else
			{
				Vector3 pos = Vector3.Lerp(m_theSubject.transform.position, m_dynamicCamera.LookatDynamic, lerpValue);
				m_lerpTarget.position = pos;
			}

			// Indexing the curve at length-1 reads its last key, so the ease lasts until that
			// key's time.
			if (m_lerpTimer.IsRunElapsed(m_boundingLerpCurve[m_boundingLerpCurve.length-1].time))
			{
				m_lerpTimer.StopTiming();

				// At the end the temporary target leaves the bounds and is destroyed. A player
				// that is being added joins the bounds only at this point.
				m_dynamicCamera.RemoveBoundedObject(m_lerpTarget.gameObject);

				if(m_registerBoundedObject)
				{
					m_dynamicCamera.AddBoundedObject(m_theSubject);
				}

				GameObject.Destroy(m_lerpTarget.gameObject);
				m_parent.ActionCompleted = true;
			}
		}
	}

	public override void DoWork()
	{
		if (m_dynamicCamera == null)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		// Only one player changes per run, and the girl takes priority; when neither flag differs
		// from the camera's current state, there is nothing to change. The subject type on the
		// parent is overwritten here.
		if(m_boundGirlToCamera != m_dynamicCamera.m_boundGirlPlayer)
		{
			m_parent.m_subjectType = CESSubjectType.Girl;
			m_registerBoundedObject = m_boundGirlToCamera;
		}
		else if(m_boundCompanionToCamera != m_dynamicCamera.m_boundCompanionPlayer)
		{
			m_parent.m_subjectType = CESSubjectType.Companion;
			m_registerBoundedObject = m_boundCompanionToCamera;
		}
		else
		{
			m_parent.ActionCompleted = true;
			return;
		}

		if (m_parent.m_subjectType == CESSubjectType.Girl || m_parent.m_subjectType == CESSubjectType.Companion)
		{
			m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
		}
		else
		{
			m_parent.ActionCompleted = true;
		}

		// A curve with keys eases the change; without keys the player is added or removed
		// immediately.
		if (m_boundingLerpCurve != null && m_boundingLerpCurve.keys.Length > 0)
		{
			m_lerpTimer = new Timer();
			m_lerpTimer.StartTiming();
			
			GamestateManager gamestateMan = Game.AcquireComponent<GamestateManager>();
			GameObject dynamicContainer = gamestateMan.DynamicObjectsContainer;
			// The name includes the action and system names, so a leftover object can be traced
			// back to the action that made it.
			GameObject go = new GameObject("Camera Bound Temp Object ( created by CES Action " + m_parent.m_name + ": " + m_parent.System.name + " )");
			m_lerpTarget = go.transform;
			m_lerpTarget.parent = dynamicContainer.transform;
			m_lerpTarget.transform.position = m_dynamicCamera.LookatDynamic;

			m_dynamicCamera.AddBoundedObject(go);

			if(!m_registerBoundedObject)
			{
				// When removing, the player leaves the bounds at once, and the temporary target
				// bound just above stands in for it during the ease.
				m_dynamicCamera.RemoveBoundedObject(m_theSubject);
			}
		}
		else
		{
			if(m_registerBoundedObject)
			{
				m_dynamicCamera.AddBoundedObject(m_theSubject);
			}
			else
			{
				m_dynamicCamera.RemoveBoundedObject(m_theSubject);
			}
				   
			m_parent.ActionCompleted = true;
		}
	}


}
