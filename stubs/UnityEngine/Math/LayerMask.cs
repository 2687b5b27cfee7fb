// Stand-in for Unity's LayerMask: a 32-bit layer mask and the table of layer names (set by a host).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Stores a 32-bit layer mask and a static table of layer names. The table starts from Unity's
    /// built-in layer names, and SetLayerName changes it where Unity reads names from the project's
    /// layer settings.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_names = MakeNames();

        static string[] MakeNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        internal static void SetLayerName(int layer, string name) { s_names[layer] = name ?? ""; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_names[layer] : ""; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
