/*
 * Keeps a box, set by a centre and size, that turns its own GameObject on or off when
 * UpdateForCameraFrustum is called with a camera frustum. By default the object is active only
 * while the box intersects the frustum, and activation conditions can force it on or off instead.
 * While the object is active, a ZoneAreaGameObjectDisabler found or added in Awake also gets the
 * frustum bounds. Encapsulate grows the box to cover the colliders, renderers and lights under a
 * transform, skipping branches marked with ZoneAreaIgnoreBranch. ForceActiveFor forces the area on
 * for a time and then a coroutine restores the earlier conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace NeverAlone
{
public class ZoneArea : MonoBehaviour
{
		/// <summary>
		/// Running mean of how many zone areas were active per frame, updated one frame at a time
		/// without storing the samples.
		/// </summary>
		[Serializable]
		public class ZoneAreaOverlapStats
		{
				public int m_nFrames = 0;
				public float m_avgActiveZoneAreas = 0;
				
				public float avgActiveZoneAreas{ get{ return m_avgActiveZoneAreas; } }
				public int nFrames{ get{ return m_nFrames; } }
				
				public void Reset()
				{
						m_avgActiveZoneAreas = 0; 
						m_nFrames = 0;
				}
				
				public void AddFrame(  int nActiveZoneAreas )
				{
						// Uses the old frame count, so it must run before the increment. Example:
						// mean 2 over 3 frames plus a frame with 4 gives (4 + 2*3) / 4 = 2.5 over
						// 4 frames. The first frame gives (n + 0) / 1 = n.
						m_avgActiveZoneAreas = (nActiveZoneAreas + (avgActiveZoneAreas * nFrames)) / (nFrames+1);
						++m_nFrames;
				}
				
				private void AddFrame( ref float pct, bool addOne )
				{
						if( addOne )
						{
								pct = (1 + (pct*nFrames)) / (nFrames+1);
						}
						else
						{
								pct = (pct*nFrames) / (nFrames+1);
						}
				}
				
				public override string ToString()
				{
						return "[nFrames=" + nFrames + ", avgActiveZoneAreas=" + avgActiveZoneAreas + "]";
				}
		};
		
		/// <summary>
		/// DEFAULT lets frustum intersection decide; the FORCE values override it until the
		/// conditions are changed again.
		/// </summary>
		public enum ActivationConditions
		{
				DEFAULT,
				FORCE_ACTIVE,
				FORCE_INACTIVE,
		};

		/// <summary>
		/// Together with m_size this defines the box returned by bounds; Encapsulate grows it from
		/// collider and renderer bounds.
		/// </summary>
		public Vector3 m_center;
		public Vector3 m_size;

		public bool m_drawGizmos = true;
		public Color m_gizmoColor = Color.white;
		public Color m_gizmoSelectedOutlineColor = Color.green;
		public Color m_gizmoSelectedFillColor = new Color(1f, 1f, 1f, 0.5f);
		
		public ActivationConditions m_activationConditions;
		
		public bool m_disableGameObjectDisabler;
		private ZoneAreaGameObjectDisabler m_gameObjectDisabler;

		/// <summary>
		/// Bounds is a struct, so the grown copy has to be written back into the centre and size
		/// fields.
		/// </summary>
		public void Encapsulate( Transform t )
		{
				Bounds bounds = this.bounds;
				Encapsulate( t, ref bounds );
				this.m_center = bounds.center;
				this.m_size = bounds.size;
		}
		
		public void Encapsulate( Bounds b )
		{
				Bounds bounds = this.bounds;
				bounds.Encapsulate( b );
				this.m_center = bounds.center;
				this.m_size = bounds.size;
		}
		
		/// <summary>
		/// FORCE values take effect at once; DEFAULT changes nothing here and waits for the next
		/// UpdateForCameraFrustum.
		/// </summary>
		public void SetActivationConditions( ActivationConditions a )
		{
				m_activationConditions = a;
				switch( m_activationConditions )
				{
				case ActivationConditions.FORCE_ACTIVE:
						SetActive(true);
						break;
					
				case ActivationConditions.FORCE_INACTIVE:
						SetActive(false);
						break;
				}
		}
		
		public void ForceActiveFor(float duration=3)
		{
								
				Debug.LogWarning( "["+Time.frameCount+"] "+GetType()+"["+name+"]::ForceActiveFor "+duration );
				// Activating first matters because Unity will not start a coroutine on an inactive
				// GameObject.
				SetActive( true );
				StartCoroutine( DoForceActiveFor( duration ) );
		}

		private ActivationConditions m_forceActiveSave;
		private bool m_forceActivePending;
		/// <summary>
		/// Each call takes a new token, so only the latest wait restores the saved conditions.
		/// </summary>
		private int m_forceActiveToken;

		IEnumerator DoForceActiveFor(float duration)
		{
				// The previous conditions are restored after the wait. If two of these overlap,
				// the first saved conditions are kept and restored when the latest one ends.
				if( !m_forceActivePending )
				{
						m_forceActiveSave = this.m_activationConditions;
						m_forceActivePending = true;
				}
				int token = ++m_forceActiveToken;
				SetActivationConditions( ActivationConditions.FORCE_ACTIVE );
				
				yield return new WaitForSeconds(duration);
				
				// Example: a 3 s call at t=0 takes token 1 and a 3 s call at t=1 takes token 2. At
				// t=3 the first call sees 1 != 2 and does nothing; at t=4 the second call restores
				// the saved conditions.
				if( token == m_forceActiveToken )
				{
						m_forceActivePending = false;
						SetActivationConditions( m_forceActiveSave );
				}
		}
		
		/// <summary>
		/// Reads activeSelf, so a parent being inactive does not make this false.
		/// </summary>
		public bool isActive{ get{ return gameObject.activeSelf; } }
		
		public bool isIntersectingCameraFrustum{ get; set; }
		/// <summary>
		/// forceActive turns the object on without changing m_activationConditions, so the stored
		/// conditions apply again on the first call without it.
		/// </summary>
		public void UpdateForCameraFrustum(  CameraFrustumAtDepth camFrustum, bool forceActive=false )
		{
				isIntersectingCameraFrustum = camFrustum.Intersects( this.bounds );
				if( forceActive )
				{
						SetActive( true );
				}
				else
				{
						switch( m_activationConditions )
						{
						case ActivationConditions.FORCE_ACTIVE:
								SetActive(true);
								break;
							
						case ActivationConditions.FORCE_INACTIVE:
								SetActive(false);
								break;
								
						case ActivationConditions.DEFAULT:
								SetActive( isIntersectingCameraFrustum );
								break;
						}					
				}
				// The disabler is refreshed only while this object is active.
				if( m_gameObjectDisabler != null && gameObject.activeSelf )
				{
						m_gameObjectDisabler.UpdateForCameraFrustum( camFrustum.bounds );
				}
		}


		void Awake()
		{
				// Reuses a disabler already on the object and adds one only when none exists.
				if( !m_disableGameObjectDisabler )
				{
						m_gameObjectDisabler = GetComponent<ZoneAreaGameObjectDisabler>();
						if( m_gameObjectDisabler == null )
						{
								m_gameObjectDisabler = gameObject.AddComponent<ZoneAreaGameObjectDisabler>();
						}
				}
		}

		public Bounds bounds
		{
				get
				{
						return new Bounds(m_center, m_size);
				}
		}
		
		void SetActive( bool active )
		{
				// Skips the call when the state would not change.
				if( active == gameObject.activeSelf )
				{
						return;
				}
				gameObject.SetActive( active );
		}
		
		void Encapsulate( Transform t, ref Bounds bounds )
		{
				// A marked transform stops the walk, so its children are skipped as well.
				if( t.GetComponent<ZoneAreaIgnoreBranch>() != null )
						return;
						
				Collider b = t.GetComponent<Collider>();
				if( b != null )
				{
						Utils.EncapsulateOrInit( ref bounds, b.bounds);
				}
				
				Renderer r = t.GetComponent<Renderer>();
				if( r != null )
				{
						Utils.EncapsulateOrInit(ref bounds, r.bounds);
				}
				
				Light l = t.GetComponent<Light>();
				if( l != null )
				{
						// A light adds a cube centred on it whose edge equals its range, so each
						// half-extent is range / 2.
						Utils.EncapsulateOrInit(ref bounds, new Bounds( l.transform.position, new Vector3(l.range,l.range,l.range) ));
				}
				
				foreach( Transform child in t )
				{
						Encapsulate( child, ref bounds );
				}
		}
		
		void OnDrawGizmos()
		{
				if( m_drawGizmos )
				{
						Gizmos.color = m_gizmoColor;
						Gizmos.DrawWireCube( m_center, m_size );
				}
		}

		void OnDrawGizmosSelected()
		{
				if( m_drawGizmos )
				{
						// filled box
						Gizmos.color = m_gizmoSelectedFillColor;
						Gizmos.DrawCube( m_center, m_size );

						// outline
						Gizmos.color = m_gizmoSelectedOutlineColor;
						// Pads the outline by a tenth of the smaller of the x and y sizes on every
						// axis. Example: size (20,10,5) gives a = 1 and an outline of (21,11,6).
						Vector3 a = Vector3.one * (Mathf.Min(m_size.x, m_size.y) * 0.1f);
						Gizmos.DrawWireCube( m_center, m_size + a );
				}
		}
}

}
