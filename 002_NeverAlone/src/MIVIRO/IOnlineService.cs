namespace MIVIRO
{
    /// <summary>
    /// Stats, achievements and cloud saves of the platform's online service.
    /// </summary>
    public interface IOnlineService
    {
        void SetIntStat( Stat stat, int val );
        void SetFloatStat( Stat stat, float val );
        void SetAchievement( Achievement ach );
        void SaveToCloud( byte[] data );
    }
}
