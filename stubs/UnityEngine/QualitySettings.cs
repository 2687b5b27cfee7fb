// Stand-in for Unity's QualitySettings: the chosen quality level and the vertical sync setting.
namespace UnityEngine
{
    public static class QualitySettings
    {
        // The six levels of a new Unity project (Fastest to Fantastic); Good by default.
        const int LevelCount = 6;
        static int s_level = 3;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, LevelCount - 1); }

        internal static void Reset()
        {
            s_level = 3;
            vSyncCount = 1;
        }
    }
}
