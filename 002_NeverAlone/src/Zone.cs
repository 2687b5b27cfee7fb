using UnityEngine;

/// <summary>
/// The root of a playable zone in a scene. While enabled it is the ZoneManager's active zone, so
/// zone, checkpoint and weather jobs find it; it leaves when disabled. It holds the zone's
/// environment manager and the weather manager that registers with it.
/// </summary>
public class Zone : MonoBehaviour
{
	/// <summary>
	/// The ID of this zone's ZoneDef.
	/// </summary>
	public int m_zoneID;
	/// <summary>
	/// A scrimshaw (story cut-scene) zone: nobody dies or respawns in it.
	/// </summary>
	public bool m_isScrimshaw = false;

	private WeatherManager m_weatherManager;

	public int ZoneID
	{
		get { return m_zoneID; }
	}

	public bool IsScrimshaw
	{
		get { return m_isScrimshaw; }
	}

	public EnvironmentManager EnvironmentManager
	{
		get { return GetComponentInChildren<EnvironmentManager>(); }
	}

	public WeatherManager WeatherManager
	{
		get { return m_weatherManager; }
	}

	public void RegisterWeatherManager(WeatherManager manager)
	{
		m_weatherManager = manager;
	}

	void OnEnable()
	{
		ZoneManager.Instance.RegisterZone(this);

		foreach (ZoneCamera zoneCamera in GetComponentsInChildren<ZoneCamera>())
		{
			zoneCamera.OnZoneEnable();
		}
		CameraManager cameraManager = Game.Acquire<CameraManager>();
		if (cameraManager != null)
		{
			cameraManager.OnZoneEnable();
		}
	}

	void OnDisable()
	{
		ZoneManager.Instance.UnregisterZone(this);
	}
}
