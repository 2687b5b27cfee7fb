// Stand-in for Unity's Graphic: the base of the UI's drawn parts (Text, Image, RawImage), with
// their colour; the pointer is tested against the rectangles of the graphics.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_color = Color.white;

        public virtual Color color { get { return m_color; } set { m_color = value; } }
    }
}
