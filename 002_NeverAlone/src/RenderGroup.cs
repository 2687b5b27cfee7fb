using UnityEngine;

/*
 * Toggles rendering and hierarchy visibility of all child objects.
*/
[ExecuteInEditMode]
public class RenderGroup : MonoBehaviour {

	/// <summary>
	/// Locks this instance by hiding child objects in the hierarchy.
	/// Unlocking makes them selectable again.
	/// </summary>
	public bool m_Lock = false;
	/// <summary>
	/// Previous values let changes be applied once, when the flag flips, rather than every frame.
	/// </summary>
	private bool m_PrevLock = false;
	
	public bool m_EnableRender = true;
	private bool m_PrevEnableRender = true;
	
	// Update is called once per frame
	
	void Update () {
	
		if(m_EnableRender != m_PrevEnableRender) {
			// Includes renderers on this object as well as its children. Only inactive children
			// are skipped, so they keep their state.
			Renderer[] renders = GetComponentsInChildren<Renderer>();
			foreach(var r in renders) {
				
				if(m_EnableRender) {
					r.enabled = true;
				} else {
					r.enabled = false;
				}
			}
			m_PrevEnableRender = m_EnableRender;
		}
			
		if(m_Lock != m_PrevLock) {
			Transform[] trans = GetComponentsInChildren<Transform>();
			foreach(var r in trans) {
				
				// The group object stays visible so it can still be selected to unlock.
				if(r == transform) {
					continue;					
				}
				
				if(m_Lock) {
					// Only the HideInHierarchy bit is changed; other hide flags are kept.
					r.gameObject.hideFlags |= HideFlags.HideInHierarchy;
				} else {
					r.gameObject.hideFlags &= ~HideFlags.HideInHierarchy; 
				}
			}
			m_PrevLock = m_Lock;
		}
	}
}
