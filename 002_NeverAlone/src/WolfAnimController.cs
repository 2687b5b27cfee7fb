using UnityEngine;

/// <summary>
/// A wolf. Hit heavily it recoils: it turns around over the recoil animation while sliding back
/// away from its facing.
/// </summary>
public class WolfAnimController : QuadrupedAnimController
{
	public const string STATE_RECOIL_HEAVY = "Base Layer.RecoilHeavy";

	/// <summary>
	/// Share of the half turn made each second of a heavy recoil.
	/// </summary>
	public float m_heavyRecoilRotationPct = 2.0f;
	public float m_recoilSpeed = 1.5f;

	private float m_cumulativeTurn;

	protected override void CreateAnimStates()
	{
		base.CreateAnimStates();
		AddMainState(STATE_RECOIL_HEAVY, new WolfRecoilHeavyState(gameObject));
	}

	public bool DoRecoilRotation { get; set; }
	public bool DoRecoilTranslation { get; set; }

	public void ResetCumulativeTurn()
	{
		m_cumulativeTurn = 0.0f;
	}

	/// <summary>
	/// Turns by pct of a half turn (per second when timed), never past the half turn since the last
	/// ResetCumulativeTurn. snap finishes the half turn at once; updateFacing toggles the facing
	/// direction when the half turn completes.
	/// </summary>
	public void Turn(float pct, bool timed, bool snap, bool updateFacing)
	{
		float degrees = snap ? 180.0f : pct * 180.0f * (timed ? Time.deltaTime : 1.0f);
		degrees = Mathf.Min(degrees, 180.0f - m_cumulativeTurn);
		if (degrees <= 0.0f)
			return;

		transform.Rotate(Vector3.up, degrees);
		m_cumulativeTurn += degrees;
		if (updateFacing && m_cumulativeTurn >= 180.0f)
		{
			ToggleFacingDirection();
		}
	}

	/// <summary>
	/// Slides back, away from the facing it had when the recoil began.
	/// </summary>
	public void RecoilTranslate()
	{
		Vector3 motion = new Vector3((IsForwardDirection ? -1.0f : 1.0f) * m_recoilSpeed * Time.deltaTime, 0.0f, 0.0f);
		if (m_charCtrl != null)
			m_charCtrl.Move(motion);
		else
			transform.position += motion;
	}
}
