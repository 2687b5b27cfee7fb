/*
 * Rotates the sun root about its local Z axis each frame to follow the active zone's time of day.
 */
using UnityEngine;

public class WorldRotation : MonoBehaviour
{
    public GameObject m_sunRoot;

    void Update()
    {
        if (null == m_sunRoot)
        {
            return;
        }

        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        if (zone == null)
        {
            return;
        }

        EnvironmentManager environmentManager = zone.EnvironmentManager;
        if (environmentManager == null)
        {
            return;
        }

        float time = environmentManager.GetTimeOfDay();

        // Maps a 24-hour clock to a full turn: time 6 gives 90 degrees and 12 gives 180.
        float fRot = (time / 24f) * 360f;
        m_sunRoot.transform.localEulerAngles = new Vector3(0, 0, fRot);
    }
}
