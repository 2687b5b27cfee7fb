using UnityEngine;

/// <summary>
/// Base of the condition tasks. CES2Condition calls Init when it is initialised and CheckConditions
/// on every tick while it is active; the task sets m_parent.ConditionSatisfied.
/// </summary>
public abstract class CESConditionTask : CESTask
{
	/// <summary>
	/// One value for each condition task, as its GetTaskType returns it.
	/// </summary>
	public enum ConditionTaskType
	{
		AIState,
		Activating,
		ActivePlayer,
		ActiveQuest,
		AlwaysTrue,
		Angle,
		AnimationClip,
		AnimationPlayhead,
		AnimationState,
		AudioIsPlaying,
		Bola,
		BypassCharacterController,
		CaptureOccupancy,
		Carrying,
		Digging,
		Swimming,
		Thumbstick,
		TimeOfDay,
		TimerStatus,
		TransformValue,
		Traversal,
		TwoPlayer,
		VariableDB,
		Velocity,
		WeatherEffect,
		WindSafety,
	}

	protected CES2Condition m_parent;

	public abstract ConditionTaskType GetTaskType();

	public abstract void CheckConditions();

	public virtual void Init(CES2Condition parent)
	{
		m_parent = parent;
	}

	/// <summary>
	/// Green while the condition holds, red while it does not, grey before activation.
	/// </summary>
	public override Color GetExtraColor()
	{
		if(m_parent == null || !m_parent.IsActivated)
			return Color.gray;
		return m_parent.ConditionSatisfied ? Color.green : Color.red;
	}
}
