using UnityEngine;

/// <summary>
/// Holds the camera still where a player died: once the game enters its dying states it stops
/// the dynamic camera from following. The respawn turns following back on and calls Reset, so the
/// next death is caught again.
/// </summary>
public class DeathCamera : MonoBehaviour
{
	private bool m_holding = false;

	void Update()
	{
		if (m_holding || !GamestateManager.HasInstance())
		{
			return;
		}
		GamestateManager.Gamestate state = GamestateManager.Instance.GetGamestate();
		if (state != GamestateManager.Gamestate.Dying && state != GamestateManager.Gamestate.DyingWait)
		{
			return;
		}
		DynamicCamera dynamicCamera = GetComponent<DynamicCamera>();
		if (dynamicCamera != null)
		{
			dynamicCamera.Follow = false;
		}
		m_holding = true;
	}

	public void Reset()
	{
		m_holding = false;
	}
}
