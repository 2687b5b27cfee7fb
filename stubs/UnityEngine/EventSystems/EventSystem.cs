// Stand-in for Unity's EventSystem: the first enabled one is current; each frame (Update) it runs
// the input module on its object, which sends the pointer events; it keeps the selected object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [SerializeField] int m_pixelDragThreshold = 5;
        GameObject m_currentSelected;

        public static EventSystem current { get { return s_systems.Count > 0 ? s_systems[0] : null; } }

        // How far in pixels a pressed pointer moves before a drag begins.
        public int pixelDragThreshold { get { return m_pixelDragThreshold; } set { m_pixelDragThreshold = value; } }

        public GameObject currentSelectedGameObject { get { return m_currentSelected; } }
        public void SetSelectedGameObject(GameObject selected) { m_currentSelected = selected; }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_systems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
                return;
            StandaloneInputModule module = GetComponent<StandaloneInputModule>();
            if (module != null && module.isActiveAndEnabled)
                module.Process();
        }

        internal static void Reset() { s_systems.Clear(); }
    }
}
