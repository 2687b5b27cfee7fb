// Stand-in for Unity's Light: keeps its intensity, colour and range.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; } = LightType.Point;
    }

    public enum LightType { Spot, Directional, Point, Area }
}
