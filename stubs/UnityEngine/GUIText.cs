// Stand-in for Unity 4's GUIText and Font: a text drawn on the screen, which the host prints.
namespace UnityEngine
{
    public class Font : Object
    {
        public Material material { get; set; } = new Material((Shader)null);
    }

    public class GUIText : Behaviour
    {
        Material m_material;

        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
        public Material material
        {
            get { return m_material ?? (m_material = new Material((Shader)null) { name = "Font Material" }); }
            set { m_material = value; }
        }
    }
}
