/*
 * ZoneAreaManager holds the zone areas and a camera frustum. In each Update it refreshes the
 * frustum and then updates each area, forcing all of them active until a set frame. The static
 * instance points to the manager that last ran Awake. A debug GUI, added when the flag is set,
 * lists the areas as buttons while the pause menu shows. A click forces the area's opposite state,
 * and the GUI blocks virtual gamepad screen taps while it is shown.
 */
using System;

using UnityEngine;


namespace NeverAlone
{
public class ZoneAreaDebug_ActiveAreasGUI : MonoBehaviour
{
		private bool m_isShowingGUI;
		
		private Mobile.VirtualGamepad m_virtualGamepad;
		private ZoneAreaManager m_mgr;
		
		void Awake()
		{
				m_mgr = GetComponent<ZoneAreaManager>();
		}
		
		void OnGUI()
		{
				if( Game.AcquireComponent<UIManager>().IsPauseMenuShowing == false)
				{
						ShowGUI(false);
						return;
				}
				ShowGUI(true);
				
				ZoneArea[] zones = m_mgr.areas;
				// With more than five zones the buttons share the screen height, so 10 zones at
				// 1080 px get 108 each. Fewer zones use a fifth of the height, 216 px.
				int height = zones.Length > 5 ? Screen.height / zones.Length : Screen.height / 5;
				int width = Screen.width / 4;
				Rect rect = new Rect( 10, 10, width, height );
				for( int i=0; i<zones.Length; ++i )
				{
						// A "-" prefix marks an active area and "+" an inactive one. A click sets
						// a FORCE state that this GUI never sets back to DEFAULT.
						if( GUI.Button( rect, (zones[i].isActive ? "-" : "+")+zones[i].name ) )
						{
								if( zones[i].isActive )
								{
										zones[i].SetActivationConditions(ZoneArea.ActivationConditions.FORCE_INACTIVE);
								}
								else
								{
										zones[i].SetActivationConditions(ZoneArea.ActivationConditions.FORCE_ACTIVE);
								}
						}
						rect.y += rect.height;
				}
		}
		
		private void ShowGUI( bool show )
		{
				// Returns early when the state is unchanged, so the gamepad search and flag write
				// happen only when the GUI appears or disappears.
				if( m_isShowingGUI == show ) return;
				if( m_virtualGamepad == null )
				{
						m_virtualGamepad = FindObjectOfType<Mobile.VirtualGamepad>();
				}
				m_virtualGamepad.disableScreenTap = show;
				m_isShowingGUI = show;
		}
}

public class ZoneAreaManager : MonoBehaviour 
{
		public ZoneArea[] m_areas;
		public CameraFrustumAtDepth m_cameraFrustrum;
		public bool m_debugShowActiveAreasGUI;
		private int m_forceAllZonesActiveThroughFrame = 0;
		
		private static ZoneAreaManager m_instance;
		public static ZoneAreaManager instance{ get{ return m_instance; } }

		public ZoneArea[] areas { get { return m_areas; } }

		void Awake()
		{
				// The last manager to run Awake wins, and OnDestroy clears the reference only if
				// it still points to this manager.
				m_instance = this;
				if( m_debugShowActiveAreasGUI && GetComponent<ZoneAreaDebug_ActiveAreasGUI>() == null )
				{
						gameObject.AddComponent<ZoneAreaDebug_ActiveAreasGUI>();
				}
		}
		
		void OnDestroy()
		{
				if( m_instance == this )
				{
						m_instance = null;
				}
		}
		
		void Start() 
		{
				// Passing true includes inactive children, which matters because areas deactivate
				// their own objects.
				if( m_areas == null || m_areas.Length==0 )
						m_areas = GetComponentsInChildren<ZoneArea>(true);
						
				if( m_cameraFrustrum == null )
						m_cameraFrustrum = GetComponentInChildren<CameraFrustumAtDepth>();
		}

		/// <summary>
		/// Every area whose box contains the position is forced, so overlapping areas are all kept
		/// active.
		/// </summary>
		public void EnsureContainingZoneActiveFor(Transform obj, float duration=3)
		{
				Vector3 withinPos = obj.position;
				for( int i = 0; i < m_areas.Length; ++i )
				{
						if( m_areas[i].bounds.Contains( withinPos ) )
						{
								m_areas[i].ForceActiveFor( duration );
						}
				}
		}
		
		public void ForceAllZonesActiveForFrames( int n=1 )
		{
				// Example: at frame 100 with n=2 the limit is 102, so frames 100 and 101 pass 102
				// > frameCount. Calling Update right away applies it within the current frame.
				m_forceAllZonesActiveThroughFrame = Time.frameCount + n;
				Update();
		}

		void Update() 
		{
				// Refreshed before the loop so every area tests against the same frustum for this
				// frame.
				m_cameraFrustrum.EnsureUpdatedForCurrentFrame();
				for( int i = 0; i < m_areas.Length; ++i )
				{
						m_areas[i].UpdateForCameraFrustum( m_cameraFrustrum, m_forceAllZonesActiveThroughFrame > Time.frameCount );
				}
		}
}

}
