namespace MIVIRO
{
    /// <summary>
    /// The progress stats sent to the online service.
    /// </summary>
    public enum Stat
    {
        Chapters_Completed,
        Game_Progress,
        Insights_Unlocked,
        Insights_Watched,
    }
}
