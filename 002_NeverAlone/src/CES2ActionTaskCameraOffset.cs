/*
 * Animates the dynamic camera's locked position, look-at and rotation offsets from nine per-axis
 * curves. DoWork starts the timer and finds the longest curve. Each frame, DoUpdate samples the
 * curves at the raw elapsed time, scales the three vectors and writes them into
 * m_dynamicCamera.m_offset. With m_waitForOffsetCompletion the action completes when the longest
 * curve ends; without it, the action completes as soon as DoWork runs.
 */
using System.Linq;
using UnityEngine;

public class CES2ActionTaskCameraOffset : CESActionTask
{
	public bool m_waitForOffsetCompletion= true;
	public bool m_lockOffset = true;
	
	public AnimationCurve m_offsetPositionX;
	public AnimationCurve m_offsetPositionY;
	public AnimationCurve m_offsetPositionZ;
	public AnimationCurve m_offsetRotationX;
	public AnimationCurve m_offsetRotationY;
	public AnimationCurve m_offsetRotationZ;
	public AnimationCurve m_offsetLookatX;
	public AnimationCurve m_offsetLookatY;
	public AnimationCurve m_offsetLookatZ;

	/// <summary>
	/// Fixed scale for all three offsets, used only when it is above zero; m_cameraOffsetScaleVar,
	/// if set, takes priority over it.
	/// </summary>
	public float m_cameraOffsetScaleVal;
	public string m_cameraOffsetScaleVar;

	private Timer m_timer;
	private float m_totalTime;

	private Vector3 m_cameraOffsetPosition;
	private Vector3 m_cameraOffsetRotation;
	private Vector3 m_cameraOffsetLookat;
	
	private DynamicCamera m_dynamicCamera;

	public override ActionTaskType GetTaskType () { return ActionTaskType.OffsetCamera; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_offset.png"; }
	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.OffsetCamera); }

	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		m_timer = new Timer();

		CameraManager camMan = Game.Acquire<CameraManager>();
		GameObject cam = camMan.ActiveCameraObject;
		m_dynamicCamera = cam.GetComponent<DynamicCamera>();
	}

	public override void DoWork()
	{
		m_timer.StartTiming();
		
		// The total time is the latest last-key time across all nine curves. Example: a position X
		// curve ending at 2 and a look-at Y curve ending at 3.5 give 3.5; with no usable curves
		// the total is 0.
		m_totalTime = GetMaxCurve();

		if(!m_waitForOffsetCompletion)
		{
			m_parent.ActionCompleted = true;
		}
	}

	private float GetMaxCurve()
	{
		float[] curveList = new float[]{
			GetCurveTime(m_offsetPositionX),
			GetCurveTime(m_offsetPositionY),
			GetCurveTime(m_offsetPositionZ),
			GetCurveTime(m_offsetRotationX),
			GetCurveTime(m_offsetRotationY),
			GetCurveTime(m_offsetRotationZ),
			GetCurveTime(m_offsetLookatX),
			GetCurveTime(m_offsetLookatY),
			GetCurveTime(m_offsetLookatZ)
		};

		return curveList.Max();
	}

	private float GetCurveTime(AnimationCurve c)
	{
		// Null and keyless curves count as 0, so they never extend the run.
		return c == null || c.keys.Length == 0 ? 0.0f : c.keys[c.keys.Length-1].time;
	}

	public override void DoUpdate ()
	{
		if (m_timer != null && m_timer.IsTiming())
		{
			float elap = m_timer.GetElapsed();

			// A group is recomputed only if at least one of its curves exists, and a missing axis
			// contributes 0. A group with no curves keeps its last value, which is zero unless it
			// was set earlier.
			if (m_offsetPositionX != null || m_offsetPositionY != null || m_offsetPositionZ != null)
			{
				float x = m_offsetPositionX == null ? 0.0f : m_offsetPositionX.Evaluate(elap);
				float y = m_offsetPositionY == null ? 0.0f : m_offsetPositionY.Evaluate(elap);
				float z = m_offsetPositionZ == null ? 0.0f : m_offsetPositionZ.Evaluate(elap);
				m_cameraOffsetPosition = new Vector3(x,y,z);
			}
			
			if(m_offsetLookatX != null || m_offsetLookatY != null || m_offsetLookatZ != null)
			{
				float lx = m_offsetLookatX == null ? 0.0f : m_offsetLookatX.Evaluate(elap);
				float ly = m_offsetLookatY == null ? 0.0f : m_offsetLookatY.Evaluate(elap);
				float lz = m_offsetLookatZ == null ? 0.0f : m_offsetLookatZ.Evaluate(elap);
				m_cameraOffsetLookat = new Vector3(lx,ly,lz);
			}

			if (m_offsetRotationX != null || m_offsetRotationY != null || m_offsetRotationZ != null)
			{
				float rx = m_offsetRotationX == null ? 0.0f : m_offsetRotationX.Evaluate(elap);
				float ry = m_offsetRotationY == null ? 0.0f : m_offsetRotationY.Evaluate(elap);
				float rz = m_offsetRotationZ == null ? 0.0f : m_offsetRotationZ.Evaluate(elap);
				m_cameraOffsetRotation = new Vector3(rx,ry,rz);
			}

			// The scale is 1 by default, m_cameraOffsetScaleVal when that is positive, and the
			// database float when a variable name is given. Example: a value of 0 with no name
			// gives 1; a value of 2 with no name gives 2.
			float scaleAmount = 1.0f;
			if (m_cameraOffsetScaleVal > 0.0f)
			{
				scaleAmount = m_cameraOffsetScaleVal;
			}
			
			if (!string.IsNullOrEmpty(m_cameraOffsetScaleVar))
			{
				VariableDatabase varDB = Game.Acquire<VariableDatabase>();
				
				scaleAmount = varDB.GetFloatValue(m_cameraOffsetScaleVar);
			}

			// This check comes after sampling, so without a camera the action completes on its
			// first timed frame.
			if (m_dynamicCamera == null)
			{
				m_parent.ActionCompleted = true;
				return;
			}
			
			m_dynamicCamera.m_offset.m_offsetPositionLock = m_cameraOffsetPosition * scaleAmount;
			m_dynamicCamera.m_offset.m_offsetLookatLock = m_cameraOffsetLookat * scaleAmount;
			m_dynamicCamera.m_offset.m_offsetRotationLock = m_cameraOffsetRotation * scaleAmount;

			// Without m_waitForOffsetCompletion this branch never runs, so the timer is not
			// stopped here, and offsets keep being written while DoUpdate is called and the timer
			// is running.
			if (m_timer.IsRunElapsed(m_totalTime) && m_waitForOffsetCompletion)
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
				
				// Unless m_lockOffset is set, OverrideDynamicOffsets is cleared at the end;
				// otherwise it is left as it was and the last written lock values remain.
				if( !m_lockOffset)
				{
					m_dynamicCamera.OverrideDynamicOffsets = false;
				}
			}
		}
	}
	
	public override bool UsesProgressBar () { return m_parent.IsActivated && !m_parent.ActionCompleted && m_waitForOffsetCompletion && m_totalTime > 0.0f; }
	public override float ProgressBarPct { get { return m_timer == null ? 0.0f : m_timer.GetElapsedPercentage(m_totalTime); } }

}
