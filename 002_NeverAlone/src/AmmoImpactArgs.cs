/*
 * Carries the details of one projectile impact or timeout event: the projectile, its shooter, the
 * event kind, the world point and, for hits, the struck transform.
 */
using MIVIRO;
using UnityEngine;


public class AmmoImpactArgs : GameEventArgs {
	public enum EventType {
        Hit,
        Timeout,
    }
    
    public GameObject m_projectile;
    public Transform m_shooter;
    public Vector3 m_point;
    public Transform m_hitObj;
    public EventType m_type;

    public AmmoImpactArgs(GameObject projectile, Transform shooter, EventType t, Vector3 point, Transform hitObj = null) {
        m_projectile = projectile;
        m_shooter = shooter;
        m_type = t;
        m_point = point;
        m_hitObj = hitObj;
    }
}
