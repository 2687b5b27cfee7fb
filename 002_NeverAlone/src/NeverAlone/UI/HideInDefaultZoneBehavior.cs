/*
 * Deactivates its own game object at Start when the zone manager reports the default zone.
 */
namespace NeverAlone.UI
{
    using UnityEngine;

    public class HideInDefaultZoneBehavior : MonoBehaviour
    {
        private void Start()
        {
            if (ZoneManager.Instance.InDefaultZone)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
