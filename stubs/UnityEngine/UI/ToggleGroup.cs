// Stand-in for Unity's ToggleGroup: of its active toggles, at most one is on.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        bool m_allowSwitchOff;

        // Whether the toggle that is on may be turned off, leaving none on.
        public bool allowSwitchOff { get { return m_allowSwitchOff; } set { m_allowSwitchOff = value; } }

        // Turns off the group's other toggles.
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Object o in Engine.FindAll(typeof(Toggle)))
            {
                Toggle other = (Toggle)o;
                if (other != toggle && other.group == this && other.IsActive())
                    other.isOn = false;
            }
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (Object o in Engine.FindAll(typeof(Toggle)))
            {
                Toggle other = (Toggle)o;
                if (other != toggle && other.group == this && other.IsActive() && other.isOn)
                    return true;
            }
            return false;
        }
    }
}
