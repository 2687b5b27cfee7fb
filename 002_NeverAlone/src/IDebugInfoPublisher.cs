/// <summary>
/// An object that can list its state for a debug display.
/// </summary>
public interface IDebugInfoPublisher
{
	void ReportDebugInfo(DebugInfo dbg);
}
