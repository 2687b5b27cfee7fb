/// <summary>
/// Index into CES2Scheduler.s_priorityRates: Low ticks every 10th frame, Medium every 3rd, High
/// every frame.
/// </summary>
public enum CESPriority
{
	Low,
	Medium,
	High,
}
