namespace NeverAlone
{
    /// <summary>
    /// Where an insight video stands in the local cache.
    /// </summary>
    public enum DownloadStatus
    {
        NON_DOWNLOADED,
        IN_PROGRESS,
        DOWNLOADED,
    }
}
