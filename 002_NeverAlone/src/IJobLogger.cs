/// <summary>
/// Told how long each job took on a worker thread.
/// </summary>
public interface IJobLogger
{
	void LogTime(long nanoseconds);
}
