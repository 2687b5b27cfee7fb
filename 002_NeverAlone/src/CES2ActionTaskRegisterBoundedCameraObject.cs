using UnityEngine;

/// <summary>
/// Adds a subject to the dynamic camera's bounded objects or removes it from them, either at once
/// or by moving a temporary proxy along a curve.
/// </summary>
public class CES2ActionTaskRegisterBoundedCameraObject : CESActionTask
{
	public GameObject          m_boundToCameraSpace;
	public AnimationCurve	   m_boundingLerpCurve;
	public bool				   m_registerBoundedObject;

	public override ActionTaskType GetTaskType() { return ActionTaskType.RegisterBoundedCameraObject; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_bounded.png"; } //Return path from ActionTask to Icon in assets folder

	GameObject				   m_theSubject;
	Transform                  m_lerpTarget;
	Timer					   m_lerpTimer;
	DynamicCamera			   m_dynamicCamera;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.RegisterBoundedCameraObject);
	}

	public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
	{
		m_boundToCameraSpace = theObject.ValidateCESMapping("m_boundToCameraSpace", m_boundToCameraSpace);
		if (m_boundToCameraSpace)
		{
			referenceList.Add(new CESReferenceObject(m_boundToCameraSpace, CESObjectType.Action));
		}
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		//Figure the subject
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_boundToCameraSpace;
		}
		else
		{
			m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
		}

		//Get the current running dynamic camera
		CameraManager cameraMgr = Game.Acquire<CameraManager>();
		// This assumes the camera manager and its master camera exist; only a missing
		// DynamicCamera is tolerated later.
		ZoneCamera cameraRig = cameraMgr.MasterCamera;
		m_dynamicCamera = cameraRig.GetComponent<DynamicCamera>();
	}

	public override void DoUpdate()
	{
		base.DoUpdate();

		//Safety check
		if (!m_dynamicCamera)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		//Updated by our timer?
		if (m_lerpTimer.IsTiming())
		{
			// The curve value is the blend factor, so curve time is in seconds and its values
			// should run from 0 to 1.
			float delta = m_boundingLerpCurve.Evaluate(m_lerpTimer.GetElapsed());

			//Lerp the lookat transform from the camera to the subect
			//Lerp the bounding object is replacing with the subject
			if (m_registerBoundedObject)
			{
				// Registering moves the proxy from the camera's look-at point to the subject;
				// unregistering moves it the other way.
				Vector3 newpos = Vector3.Lerp(m_dynamicCamera.LookatDynamic, m_theSubject.transform.position, delta);
				m_lerpTarget.position = newpos;
			}
			//Lerp the subject is being replaced with the lookat transform of the camera
			else
			{
				Vector3 newpos = Vector3.Lerp(m_theSubject.transform.position, m_dynamicCamera.LookatDynamic, delta);
				m_lerpTarget.position = newpos;
			}

			//See if we have completed the lerp
			if (m_lerpTimer.IsRunElapsed(m_boundingLerpCurve[m_boundingLerpCurve.length-1].time))
			{
				m_lerpTimer.StopTiming();

				//All logic is now
				if (m_registerBoundedObject)
				{
					m_dynamicCamera.RemoveBoundedObject(m_lerpTarget.gameObject);
					// The proxy is swapped for the real subject only after the proxy has reached
					// it, so the camera does not jump.
					m_dynamicCamera.AddBoundedObject(m_theSubject);
				}
				else
				{
					m_dynamicCamera.RemoveBoundedObject(m_lerpTarget.gameObject);
				}

				//Cleanup
				Destroy(m_lerpTarget.gameObject);

				//Action completed
				m_parent.ActionCompleted = true;
			}
		}
	}

	public override void DoWork()
	{
		//Safety check
		if (!m_theSubject)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		//Safety check
		if (!m_dynamicCamera)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		//Are we doing a lerp?
		if (m_boundingLerpCurve != null && m_boundingLerpCurve.keys.Length > 0)
		{
			//Setup our timer
			m_lerpTimer = new Timer();
			m_lerpTimer.StartTiming();

			//Make the lerp target
			//
			//Grab the Transform for the folder we want to put the transform into
			GamestateManager gm = Game.AcquireComponent<GamestateManager>();
			GameObject parentObject = gm.DynamicObjectsContainer;
			
			//Create the object
			GameObject targetObject = new GameObject("Camera Bound Temp Object ( created by CES Action " + m_parent.m_name + ": " + m_parent.System.name + " )");
			m_lerpTarget = targetObject.transform;
			m_lerpTarget.parent = parentObject.transform;

			//Set up the object
			m_lerpTarget.transform.position = m_dynamicCamera.LookatDynamic;

			//Add it as a bounded object so the camera will follow it
			m_dynamicCamera.AddBoundedObject(targetObject);

			//If we are replacing the target, remove it
			if (!m_registerBoundedObject)
			{
				// When unregistering, the subject is dropped at once because the proxy now stands
				// in for it while the proxy moves away.
				m_dynamicCamera.RemoveBoundedObject(m_theSubject);
			}
		}
		else
		{
			//Are we adding the object or removing the object from the camera's bounded objects?
			if (m_registerBoundedObject)
			{
				m_dynamicCamera.AddBoundedObject(m_theSubject);
			}
			else
			{
				m_dynamicCamera.RemoveBoundedObject(m_theSubject);
			}
			
			//This action is now considered complete
			m_parent.ActionCompleted = true;
		}
	}
}
