/// <summary>
/// Hands jobs to worker threads; null when there is none left.
/// </summary>
public interface IJobProducer
{
	JobBase GetNextJob();
}
