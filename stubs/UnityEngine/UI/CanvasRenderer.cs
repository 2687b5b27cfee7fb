// Stand-in for Unity's CanvasRenderer: the colour (with alpha) that a UI graphic is drawn with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_color = Color.white;

        public Color GetColor() { return m_color; }
        public void SetColor(Color color) { m_color = color; }
    }
}
