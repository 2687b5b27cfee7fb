// Stand-in for NGUI's UILabel: a widget that keeps its text, its font (an NGUI bitmap font or a
// TrueType font), font size, letter spacing and the shadow/outline effect with its color and
// distance. Nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    [SerializeField] string m_text = "";
    [SerializeField] UIFont m_bitmapFont;
    [SerializeField] Font m_trueTypeFont;
    [SerializeField] int m_fontSize = 16;
    [SerializeField] int m_spacingX;
    [SerializeField] Effect m_effectStyle = Effect.None;
    [SerializeField] Color m_effectColor = Color.black;
    [SerializeField] Vector2 m_effectDistance = Vector2.one;

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }

    public UIFont bitmapFont
    {
        get { return m_bitmapFont; }
        set { m_bitmapFont = value; }
    }

    public Font trueTypeFont
    {
        get { return m_trueTypeFont; }
        set { m_trueTypeFont = value; }
    }

    public int fontSize
    {
        get { return m_fontSize; }
        set { m_fontSize = value; }
    }

    public int spacingX
    {
        get { return m_spacingX; }
        set { m_spacingX = value; }
    }

    public Effect effectStyle
    {
        get { return m_effectStyle; }
        set { m_effectStyle = value; }
    }

    public Color effectColor
    {
        get { return m_effectColor; }
        set { m_effectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return m_effectDistance; }
        set { m_effectDistance = value; }
    }
}
