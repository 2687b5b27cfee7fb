using UnityEngine;

/// <summary>
/// A spirit object that can be stood on and moves: it tips to one side for a ledge (rotating up to
/// m_tipAngle degrees and back over m_tipDuration), sinks under a jump landing (down to
/// m_depressionDepth and back over m_depressionDuration), and travels along its parent's X axis at
/// m_moveSpeed. Tip and dip are applied as changes to the current pose, so other movers still
/// work.
/// </summary>
public class SpiritPlatformBase : SpiritObject
{
	public float m_tipAngle = 15.0f;
	public float m_tipDuration = 1.0f;
	public float m_depressionDepth = 0.25f;
	public float m_depressionDuration = 0.5f;
	public float m_moveSpeed = 1.0f;

	private Timer m_tipTimer = new Timer();
	private float m_tipSign;
	private float m_appliedTip;
	private Timer m_depressionTimer = new Timer();
	private float m_appliedDip;
	private float m_moveDirection;

	public void StartLedgeTipLeft()
	{
		m_tipSign = 1.0f;
		m_tipTimer.StartTiming();
	}

	public void StartLedgeTipRight()
	{
		m_tipSign = -1.0f;
		m_tipTimer.StartTiming();
	}

	public void StartJumpDepression()
	{
		m_depressionTimer.StartTiming();
	}

	public void StartForwardMotion()
	{
		m_moveDirection = 1.0f;
	}

	public void StartReverseMotion()
	{
		m_moveDirection = -1.0f;
	}

	public void StopMotion()
	{
		m_moveDirection = 0.0f;
	}

	public override void Reset()
	{
		base.Reset();
		m_tipTimer.StopTiming();
		m_depressionTimer.StopTiming();
		m_moveDirection = 0.0f;
		ApplyPose(0.0f, 0.0f);
	}

	protected override void Update()
	{
		base.Update();
		transform.localPosition += Vector3.right * m_moveDirection * m_moveSpeed * Time.deltaTime;
		ApplyPose(Pulse(m_tipTimer, m_tipDuration) * m_tipAngle * m_tipSign,
		          Pulse(m_depressionTimer, m_depressionDuration) * m_depressionDepth);
	}

	/// <summary>
	/// Rises from 0 to 1 and back to 0 over the duration, then stops the timer.
	/// </summary>
	private static float Pulse(Timer timer, float duration)
	{
		if (!timer.IsTiming())
		{
			return 0.0f;
		}
		float pct = timer.GetElapsedPercentage(duration);
		if (pct >= 1.0f)
		{
			timer.StopTiming();
			return 0.0f;
		}
		return Mathf.Sin(pct * Mathf.PI);
	}

	private void ApplyPose(float tip, float dip)
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(0.0f, 0.0f, tip - m_appliedTip);
		transform.localPosition += Vector3.down * (dip - m_appliedDip);
		m_appliedTip = tip;
		m_appliedDip = dip;
	}
}
