// Stand-in for Unity's Canvas: the root of a UI. A screen space canvas's rectangle covers the
// screen in pixels; after LateUpdate each frame the canvases are updated (their rectangles, then
// the layout groups that need it), and the pointer is tested against their graphics.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_renderMode = RenderMode.ScreenSpaceOverlay;

        public RenderMode renderMode { get { return m_renderMode; } set { m_renderMode = value; } }

        bool IsRoot
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null)
                        return false;
                return true;
            }
        }

        // The enabled root canvases on the screen, in the order they were made.
        static List<Canvas> ScreenCanvases()
        {
            var list = new List<Canvas>();
            foreach (Object o in Engine.FindAll(typeof(Canvas)))
            {
                Canvas c = (Canvas)o;
                if (c.enabled && c.m_renderMode != RenderMode.WorldSpace && c.IsRoot && c.transform is RectTransform)
                    list.Add(c);
            }
            return list;
        }

        internal static void UpdateCanvases()
        {
            foreach (Canvas c in ScreenCanvases())
                ((RectTransform)c.transform).FillScreen();
            foreach (Object o in Engine.FindAll(typeof(LayoutGroup)))
                if (((LayoutGroup)o).isActiveAndEnabled)
                    ((LayoutGroup)o).Rebuild();
            foreach (Object o in Engine.FindAll(typeof(ScrollRect)))
                ((ScrollRect)o).AfterLayout();
        }

        // The top-most graphic under a screen point: the last drawn of the last canvas, leaving out
        // what a CanvasGroup keeps from blocking raycasts.
        internal static GameObject Raycast(Vector2 screenPoint)
        {
            GameObject hit = null;
            foreach (Canvas c in ScreenCanvases())
                Raycast(c.transform, screenPoint, ref hit);
            return hit;
        }

        static void Raycast(Transform t, Vector2 screenPoint, ref GameObject hit)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                if (!g.blocksRaycasts)
                    return;
            RectTransform rt = t as RectTransform;
            foreach (Graphic g in t.GetComponents<Graphic>())
                if (g.enabled && rt != null && rt.ContainsScreenPoint(screenPoint))
                    hit = t.gameObject;
            for (int i = 0; i < t.childCount; ++i)
                Raycast(t.GetChild(i), screenPoint, ref hit);
        }
    }
}
