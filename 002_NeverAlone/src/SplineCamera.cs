/*
 * Moves a camera toward a target along a path guide's spline. Each Update takes the spline point
 * nearest the camera and replaces the chosen axes with the target's position. It can then shift X
 * for look-ahead, lerps toward the result, and can pitch the camera to face the target. ApplyMods
 * swaps in look-ahead, look height and lerp speed, and it must be called every frame to stay in
 * effect.
 */
using UnityEngine;

public class SplineCamera : MonoBehaviour {
	
	public PathGuide pathGuide;
	public Transform target;
	public float speed = 10.0f;
	public bool followTargetX = true;
	public bool followTargetY = true;
	public bool followTargetZ = false;
	public float m_targetOffsetY;
	public bool orientToTargetOnX = false;
	public float orientSpeed = 1.0f;
    public bool m_lookAhead = false;
    public Texture m_debugTexture;
    public float m_debugBoxWidthPercentage = 0.85f;
    public float m_debugBoxHeightPercentage = 0.85f;
    public float m_lookAheadPercentage = 35.0f;
    public float m_lookHeight = 0.0f;
	public float m_failStateZoomout = 10.0f;

	Camera m_cam = null;

	float m_lastTimeMod = 0.0f;
	bool m_modsActive = false;
	float m_mod_lookAheadPercentage = 0.0f;
	float m_mod_lookHeight = 0.0f;
	float m_mod_lerp = 1.0f;

	void Start () 
	{
		m_cam = gameObject.GetComponent<Camera>();
	}

	void Update () 
	{
		if(m_cam == null) return;
		if(pathGuide == null) return;
		if(pathGuide.GetSpline() == null) return;
		if(target == null) return;

		float lookAheadPercentage = m_lookAheadPercentage;
		float lookHeight = m_lookHeight;
		float lerpSpeed = speed;

		if(m_modsActive)
		{
			// The mods lapse once 0.1 s passes without a call to ApplyMods, but they still apply
			// on the frame in which they lapse.
			if(Time.time > m_lastTimeMod + 0.1f)
			{
				m_modsActive = false;
			}

			lookAheadPercentage = m_mod_lookAheadPercentage;
			lookHeight = m_mod_lookHeight;
			lerpSpeed = m_mod_lerp;
		}

		Vector3 posOnSplineCurve = pathGuide.GetSpline().CalculateSplinePointFromPosition(transform.position, false);

		if(followTargetX)
			posOnSplineCurve.x = target.position.x;
		if(followTargetY)
			posOnSplineCurve.y = target.position.y;
		// The offset is added even when followTargetY is false.
		posOnSplineCurve.y += m_targetOffsetY;
		if(followTargetZ)
			posOnSplineCurve.z = target.position.z;
		

		if(m_lookAhead)
		{
			// The ray passes through the screen point at lookAheadPercentage of the width (35
			// means 35%) and at mid-height. Its angle from forward is measured after flattening
			// the ray onto the plane perpendicular to the camera's up.
			Ray debugRay = m_cam.ScreenPointToRay(new Vector3(Screen.width * (lookAheadPercentage * 0.01f), Screen.height * 0.5f, 0.0f));

			Vector3 dirFromCamToTargetWorld = Vector3.Cross(transform.up, debugRay.direction);
			dirFromCamToTargetWorld.Normalize();

			Vector3 targetDir = Vector3.Cross(dirFromCamToTargetWorld, transform.up);
			targetDir.Normalize();
			Debug.DrawRay(transform.position, targetDir * 10.0f, Color.red);

			Vector3 normal = transform.forward;

			Vector3 refl = targetDir - 2.0f * normal * Vector3.Dot(normal, targetDir);
			refl.Normalize();


			Vector3 dirVert = Vector3.Cross(transform.up, refl);
			dirVert.Normalize();

			Vector3 dirCross = Vector3.Cross(dirVert, transform.up);
			dirCross.Normalize();

			Debug.DrawRay(transform.position, -dirCross * 10.0f, Color.green);



			float r1 = Mathf.Acos(Vector3.Dot(transform.forward, targetDir));
			float camtodist = Mathf.Abs(target.position.z - transform.position.z);
			// The X offset is tan(angle) × the Z distance to the target, applied along
			// target.forward. Acos keeps the angle non-negative, so the side comes from the
			// target's facing. At 30° and 10 units the offset is about 5.77.
			float ydist = Mathf.Tan(r1) * camtodist;

			Vector3 debugCircleCenterLookAhead = target.position + target.forward * ydist;

			posOnSplineCurve.x = debugCircleCenterLookAhead.x;

			debugCircleCenterLookAhead = posOnSplineCurve;
			debugCircleCenterLookAhead.z = target.position.z;

			DebugTools.DrawCircle(debugCircleCenterLookAhead, 0.25f, 16, Color.red);
			DebugTools.DrawCircleOnZ(debugCircleCenterLookAhead, 0.25f, 16, Color.red);
		}

		// Each frame closes deltaTime × lerpSpeed of the remaining gap, so speed 10 at 60 fps
		// closes about 17% per frame.
		Vector3 lerpedPos = Vector3.Lerp(transform.position, posOnSplineCurve, Time.deltaTime * lerpSpeed);//can increase speed
		transform.position = lerpedPos;
		
		if(orientToTargetOnX)
		{
			Vector3 targ = target.transform.position + Vector3.up * lookHeight;
			Vector3 dirFromCamToPlayer = targ - lerpedPos;
			dirFromCamToPlayer.Normalize();
			Vector3 resultDir = Vector3.Cross(dirFromCamToPlayer, Vector3.right);
			resultDir.Normalize();

			// This is the direction to the target projected onto the plane perpendicular to world
			// X, so the camera only pitches about X and never yaws or rolls.
			Vector3 dirFromPlayerToSide = Vector3.Cross(Vector3.right, resultDir);

			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dirFromPlayerToSide, resultDir), Time.deltaTime * orientSpeed);//can increase speed
		}
	}

	public void ApplyMods(float lookAhead, float lookHeight, float lerp)
	{
		m_lastTimeMod = Time.time;

		m_mod_lookAheadPercentage = lookAhead;
        m_mod_lookHeight = lookHeight;
		m_mod_lerp = lerp;
		m_modsActive = true;
	}

	public void MoveToPercentageOnSpline(float precentage)
	{
		transform.position = pathGuide.GetSpline().CalculateSplinePointFromPercentage(precentage);
	}

	void OnDrawGizmosSelected()
	{
	}
}
