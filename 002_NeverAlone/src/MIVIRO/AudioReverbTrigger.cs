/*
 * Gives a trigger volume its own reverb zone, spawned from a prefab in Awake, parented to the
 * trigger and destroyed with it. Start can replace the prefab's radii with the inspector values.
 * In Fill mode, LateUpdate places the zone each frame at the point ClosestPointOnAabb returns for
 * the listener's position, within the collider bounds adjusted by the zone's maximum distance.
 * Editor gizmos show those bounds and the radii.
 */
using System;
using UnityEngine;

namespace MIVIRO
{
    public class AudioReverbTrigger : AudioTriggerBase
    {
        [SerializeField]
        private AudioReverbZone m_audioReverbZonePf;

        [SerializeField]
        private bool m_overrideRadii;

        [SerializeField]
        [Range(0f, 1000f)]
        private float m_minRadiusOverride = 10f;

        [SerializeField]
        [Range(0f, 1000f)]
        private float m_maxRadiusOverride = 15f;

        [SerializeField]
        private AabbFillType m_aabbFill = AabbFillType.Fill;

        private AudioReverbZone m_audioReverbZone;

        protected override void Awake()
        {
            base.Awake();

            DebugTools.Assert( m_audioReverbZonePf != null, "AudioReverbTrigger.Awake - m_audioReverbZonePf is null!" );

            var transform = gameObject.GetComponent<Transform>();
            // The zone is created at the trigger's position and rotation and parented so it moves
            // with the trigger.
            m_audioReverbZone = (AudioReverbZone)Instantiate( m_audioReverbZonePf, transform.position, transform.rotation );
            m_audioReverbZone.gameObject.transform.parent = transform;
        }

        protected void Start()
        {
            if( m_overrideRadii )
            {
                // Min and Max keep swapped inspector values usable: a min of 15 and a max of 10
                // become a 10 to 15 range.
                m_audioReverbZone.minDistance = Mathf.Min( m_minRadiusOverride, m_maxRadiusOverride );
                m_audioReverbZone.maxDistance = Mathf.Max( m_minRadiusOverride, m_maxRadiusOverride );
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The zone's GameObject is destroyed explicitly along with this trigger, and the
            // reference is cleared.
            Destroy( m_audioReverbZone.gameObject );
            m_audioReverbZone = null;
        }

        void LateUpdate()
        {
            if( m_aabbFill == AabbFillType.Fill && m_audioReverbZone != null && Listener != null )
            {
                // The bounds are adjusted by minus maxDistance on every axis before the listener
                // position is mapped into them. This repeats each frame, so the zone follows the
                // listener.
                Bounds bounds = AdjustBounds( Collider.bounds, -Vector3.one * m_audioReverbZone.maxDistance );
                m_audioReverbZone.gameObject.transform.position = ClosestPointOnAabb( Listener.gameObject.transform.position, bounds );
            }
        }
        
        private static readonly Color s_radiusGizmoColor = new Color( 125f / 255f, 170f / 255f, 238f / 255f );

        void OnDrawGizmosSelected()
        {
            // The radius comes from the live zone first, then the override values, then the
            // prefab, else 0, so the gizmo still has a size before Awake has created the zone.
            float minRadius = m_audioReverbZone != null ? m_audioReverbZone.minDistance :
                m_overrideRadii ? Mathf.Min( m_minRadiusOverride, m_maxRadiusOverride ) :
                m_audioReverbZonePf != null ? m_audioReverbZonePf.minDistance : 0f;

            float maxRadius = m_audioReverbZone != null ? m_audioReverbZone.maxDistance :
                m_overrideRadii ? Mathf.Max( m_minRadiusOverride, m_maxRadiusOverride ) :
                m_audioReverbZonePf != null ? m_audioReverbZonePf.maxDistance : 0f;

            var collider = gameObject.GetComponent<Collider>();
            if( collider != null )
            {
                Bounds bounds = AdjustBounds( collider.bounds, -Vector3.one * maxRadius );

                Gizmos.color = Color.white;
                Gizmos.DrawWireCube( bounds.center, bounds.size );
            }

            // The spheres are drawn only while no zone instance exists.
            if( m_audioReverbZone == null ) // These can look wrong because of nonuniformly scaled attached gameObjects anyway
            {
                var transform = gameObject.GetComponent<Transform>();
                Gizmos.color = s_radiusGizmoColor;
                Gizmos.DrawWireSphere( transform.position, minRadius );
                Gizmos.DrawWireSphere( transform.position, maxRadius );
            }
        }
    }
}
