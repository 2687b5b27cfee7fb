// Stand-in for Unity's UI RawImage: the texture shown.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        Texture m_texture;

        public Texture texture { get { return m_texture; } set { m_texture = value; } }
    }
}
