/// <summary>
/// Condition task that passes while AudioController reports the audio item named by m_audioItemId
/// as playing. It has no subject and needs no Init; it queries the controller again on every check.
/// </summary>
public class CES2ConditionTaskAudioIsPlaying : CESConditionTask
{
	public string m_audioItemId = string.Empty;
	
	public CES2ConditionTaskAudioIsPlaying() : base()
	{
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Audio) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.AudioIsPlaying);
	}
	
	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AudioIsPlaying;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_sound.png";
	}
	
	
	public override void CheckConditions()
	{
		m_parent.ConditionSatisfied = AudioController.IsPlaying(m_audioItemId);
	}
}
