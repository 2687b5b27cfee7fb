// Stand-in for Unity's RenderSettings: the scene's fog and ambient light, as values.
namespace UnityEngine
{
    public static class RenderSettings
    {
        /// <summary>
        /// These values are only stored here; unlike in Unity, setting fog or ambient light changes
        /// nothing that is drawn.
        /// </summary>
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }

        internal static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        static RenderSettings() { Reset(); }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
}
