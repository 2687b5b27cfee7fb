// Stand-in for Unity's CanvasGroup: the alpha, interactable and blocksRaycasts of a part of a UI;
// a group that is not interactable makes the Selectables below it not interactable, and one that
// does not block raycasts keeps the pointer from the graphics below it.
namespace UnityEngine
{
    public sealed class CanvasGroup : Component
    {
        float m_alpha = 1f;
        bool m_interactable = true;
        bool m_blocksRaycasts = true;

        public float alpha { get { return m_alpha; } set { m_alpha = value; } }
        public bool interactable { get { return m_interactable; } set { m_interactable = value; } }
        public bool blocksRaycasts { get { return m_blocksRaycasts; } set { m_blocksRaycasts = value; } }
    }
}
