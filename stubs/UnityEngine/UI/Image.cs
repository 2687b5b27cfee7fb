// Stand-in for Unity's UI Image: the sprite shown (an override sprite, when set, takes its place)
// and how much of it is filled.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        Sprite m_sprite;
        Sprite m_overrideSprite;
        float m_fillAmount = 1f;

        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
        public Sprite overrideSprite { get { return m_overrideSprite != null ? m_overrideSprite : m_sprite; } set { m_overrideSprite = value; } }
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
    }
}
