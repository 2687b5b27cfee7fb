// Stand-in for Unity's UI Text: the string shown and its font.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_text = "";
        Font m_font;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public Font font { get { return m_font; } set { m_font = value; } }
    }
}
