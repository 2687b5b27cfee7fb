using UnityEngine;

/// <summary>
/// An object of the spirit world that materialises when activated and dematerialises when
/// deactivated, each over m_transitionDuration seconds. While dematerialised its renderers and
/// colliders are off. With m_requiresAuthorization, an activation waits until Authorize(true).
/// Listeners hear each step through SpiritPlatEventOccurred.
/// </summary>
public class SpiritObject : MonoBehaviour
{
	public delegate void SpiritObjectEventHandler(SpiritObject sender, SpiritObjectEventArgs args);

	private enum State
	{
		Hidden,
		Appearing,
		Visible,
		Disappearing,
	}

	public bool m_startActive = false;
	public bool m_requiresAuthorization = false;
	public float m_transitionDuration = 1.0f;
	/// <summary>
	/// How long a telegraph shows a hidden object.
	/// </summary>
	public float m_telegraphDuration = 0.5f;

	public SpiritObjectEventHandler SpiritPlatEventOccurred;

	private State m_state;
	private bool m_authorized;
	private bool m_activationPending;
	private Timer m_transitionTimer = new Timer();
	private Timer m_telegraphTimer = new Timer();

	protected virtual void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Back to the starting state at once, without events.
	/// </summary>
	public virtual void Reset()
	{
		m_authorized = !m_requiresAuthorization;
		m_activationPending = false;
		m_transitionTimer.StopTiming();
		m_telegraphTimer.StopTiming();
		m_state = m_startActive ? State.Visible : State.Hidden;
		SetMaterialized(m_startActive);
	}

	public bool IsMaterialized
	{
		get { return m_state != State.Hidden; }
	}

	public void ActivatePlatform()
	{
		if (!m_authorized)
		{
			m_activationPending = true;
			return;
		}
		if (m_state == State.Appearing || m_state == State.Visible)
		{
			return;
		}
		m_state = State.Appearing;
		m_telegraphTimer.StopTiming();
		SetMaterialized(true);
		m_transitionTimer.StartTiming();
		Fire(SpiritObjectEventType.StartAppearing);
	}

	public void DeactivatePlatform()
	{
		m_activationPending = false;
		if (m_state == State.Hidden || m_state == State.Disappearing)
		{
			return;
		}
		m_state = State.Disappearing;
		m_transitionTimer.StartTiming();
		Fire(SpiritObjectEventType.StartDisappearing);
	}

	public void Authorize(bool authorize)
	{
		m_authorized = authorize;
		if (authorize && m_activationPending)
		{
			m_activationPending = false;
			ActivatePlatform();
		}
	}

	/// <summary>
	/// Shows a hidden object briefly, as a hint; it stays intangible.
	/// </summary>
	public void Telegraph()
	{
		if (m_state != State.Hidden)
		{
			return;
		}
		SetRenderers(true);
		m_telegraphTimer.StartTiming();
	}

	protected virtual void Update()
	{
		if (m_telegraphTimer.IsRunElapsed(m_telegraphDuration))
		{
			m_telegraphTimer.StopTiming();
			if (m_state == State.Hidden)
			{
				SetRenderers(false);
			}
		}

		if (!m_transitionTimer.IsRunElapsed(m_transitionDuration))
		{
			return;
		}
		m_transitionTimer.StopTiming();
		if (m_state == State.Appearing)
		{
			m_state = State.Visible;
			Fire(SpiritObjectEventType.FinishAppearing);
		}
		else if (m_state == State.Disappearing)
		{
			m_state = State.Hidden;
			SetMaterialized(false);
		}
	}

	private void Fire(SpiritObjectEventType type)
	{
		if (SpiritPlatEventOccurred != null)
		{
			SpiritPlatEventOccurred(this, new SpiritObjectEventArgs(type));
		}
	}

	private void SetMaterialized(bool on)
	{
		SetRenderers(on);
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
		{
			c.enabled = on;
		}
	}

	private void SetRenderers(bool on)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = on;
		}
	}
}
