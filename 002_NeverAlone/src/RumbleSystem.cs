using UnityEngine;

/// <summary>
/// Runs the master input device's rumble motors for a while, if the player has rumble on. The
/// setting is kept in the profile under RUMBLE_ENABLED.
/// </summary>
public class RumbleSystem : GameSystem
{
	public const string RUMBLE_ENABLED = "RUMBLE_ENABLED";

	private bool m_enabled = true;
	private float m_left = 0.0f;
	private float m_right = 0.0f;
	private float m_attack = 0.0f;
	private float m_duration = 0.0f;
	private float m_started = 0.0f;
	private bool m_rumbling = false;

	/// <summary>
	/// Turning rumble off stops a rumble in progress.
	/// </summary>
	public bool Enabled
	{
		get { return m_enabled; }
		set
		{
			m_enabled = value;
			if (!m_enabled)
			{
				Stop();
			}
		}
	}

	public void Rumble(RumbleConstants.RumbleSize size, RumbleConstants.RumbleAttack attack, RumbleConstants.RumbleDuration duration)
	{
		float strength = (int)size / 100.0f;
		Rumble(strength, strength, (int)duration / 1000.0f, (int)attack / 1000.0f);
	}

	/// <summary>
	/// Left and right motor strengths from 0 to 1, for the given seconds of real time.
	/// </summary>
	public void Rumble(float left, float right, float duration)
	{
		Rumble(left, right, duration, 0.0f);
	}

	private void Rumble(float left, float right, float duration, float attack)
	{
		if (!m_enabled)
		{
			return;
		}

		m_left = left;
		m_right = right;
		m_duration = duration;
		m_attack = attack;
		m_started = Time.realtimeSinceStartup;
		m_rumbling = true;
		OnUpdate();
	}

	public override void OnUpdate()
	{
		if (!m_rumbling)
		{
			return;
		}

		float elapsed = Time.realtimeSinceStartup - m_started;
		if (elapsed >= m_duration)
		{
			Stop();
			return;
		}

		InputDevice device = InputSystem.MasterInputDevice;
		if (device != null)
		{
			float scale = m_attack > 0.0f ? Mathf.Clamp01(elapsed / m_attack) : 1.0f;
			device.SetRumble(m_left * scale, m_right * scale);
		}
	}

	public override void OnShutdown()
	{
		Stop();
	}

	public override void OnSaveSettings(GamestateSerializer ser)
	{
		ser.Save(RUMBLE_ENABLED, m_enabled);
	}

	public override void OnLoadSettings(GamestateSerializer ser)
	{
		if (ser.HasKey(RUMBLE_ENABLED))
		{
			m_enabled = ser.LoadBool(RUMBLE_ENABLED);
		}
	}

	private void Stop()
	{
		if (m_rumbling)
		{
			InputDevice device = InputSystem.MasterInputDevice;
			if (device != null)
			{
				device.ResetRumble();
			}
		}
		m_rumbling = false;
	}
}
