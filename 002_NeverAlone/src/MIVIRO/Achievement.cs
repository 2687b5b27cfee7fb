namespace MIVIRO
{
    /// <summary>
    /// Invalid is 0, so an unset field means no achievement. NONE, the default of the scene list,
    /// is the same value, so a scene without one is never awarded.
    /// </summary>
    public enum Achievement
    {
        Invalid = 0,
        NONE = Invalid,
        FinishedChapter00,
        FinishedChapter01,
        FinishedChapter02,
        FinishedChapter03a,
        FinishedChapter03b,
        FinishedChapter04,
        FinishedChapter05,
        FinishedChapter06,
        FinishedChapter07,
        Insights_Tundra,
        Insights_TundraVillage,
        Insights_IceFloes,
        Insights_Whale,
        Insights_Coastal,
        Insights_Forest,
        Insights_All,
    }
}
