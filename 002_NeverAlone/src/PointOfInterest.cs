using UnityEngine;

/// <summary>
/// Registers itself with the point-of-interest system for its lifetime, which pulls the camera
/// toward its focus position.
/// </summary>
public class PointOfInterest : PointOfInterestBase
{
	public float m_zoomExtentUnits = 8f;		    // How much extra "space" should we attempt upon zoom.
	public float m_smoothingFactor = 1f;		    // The smooth interpolation on path for POI seleciton.
	public bool m_affectX = true;				    // Does this point affect the X position of the camera?
	public bool m_affectY = true;				    // Does this point affect the Y position of the camera?
	/// <summary>
	/// The must-be flags restrict this point to matching player states. Both a flag and its "not"
	/// twin set would exclude every state.
	/// </summary>
	public bool m_mustBeSliding = false;		    // Can this point only affect us the player is sliding?
	public bool m_mustBeNotSliding = false;		    // Can this point only affect us the player is NOT sliding?
	public bool m_mustBeFalling = false;		    // Can this point only affect us the player is falling?
	public bool m_mustBeNotFalling = false;		    // Can this point only affect us the player is NOT falling?
	public bool m_mustBeHangingFromTop = false;	    // Can this point only affect us the player is hanging from top?
	public bool m_mustBeHangingFromBottom = false;  // Can this point only affect us the player is hanging from bottom?
	public bool m_mustBeCovering = false;		    // Can this point only affect us the player is in cover?
	public bool m_mustBeWindGrabbing = false;	    // Can this point only affect us the player is doing a wind grab?
	public bool m_ignorePlayerExtents = false;      // Will we consider the "isShowing" flag on the player when computing focal x.

	private PointOfInterestSystem m_poiSystem = null;

	//////////////////////////////////////////////////////
	protected override void Start()
	{
		// With no system present, the point never registers, and OnDestroy then skips
		// unregistering.
		m_poiSystem = Game.Acquire<PointOfInterestSystem>();
		if(m_poiSystem == null)
			return;
		
		m_poiSystem.RegisterPoint(this);
	}
	
	////////////////////////////////////////////////////////
	private void OnDestroy()
	{
		if(m_poiSystem == null)
			return;
		
		m_poiSystem.UnregisterPoint(this);
	}
	
	////////////////////////////////////////////////////////////
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		
		// Draw position which will pull the camera.
		DebugTools.DrawWireSphere(GetFocusPosition(), 0.1f, 16, Color.yellow);
	}
}
