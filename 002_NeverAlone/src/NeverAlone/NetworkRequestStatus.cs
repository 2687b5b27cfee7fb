/*
 * The status a tracked NetworkRequest reports, while it runs and once it has ended.
 */
namespace NeverAlone
{
    public enum NetworkRequestStatus
    {
        IN_PROGRESS,
        FAILED,
        SUCCEEDED,
        CANCELLED,
    }
}
