using UnityEngine;

/// <summary>
/// Keeps one of several versions of an object active, chosen by the device's quality level: the
/// objects listed for that level are activated and those listed only for the others deactivated.
/// </summary>
public class OptimizeByMultiplexing : MonoBehaviour, Optimizable
{
	public GameObject[] m_lowQuality = new GameObject[0];
	public GameObject[] m_midQuality = new GameObject[0];
	public GameObject[] m_highQuality = new GameObject[0];

	public void OptimizeForLowQualityDevice()
	{
		Select(m_lowQuality);
	}

	public void OptimizeForMidQualityDevice()
	{
		Select(m_midQuality);
	}

	public void OptimizeForHighQualityDevice()
	{
		Select(m_highQuality);
	}

	/// <summary>
	/// True when a multiplexer above the object decides over it, so it is not handled on its own.
	/// </summary>
	public static bool IsMultiplexed(Transform t)
	{
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			if (p.GetComponent<OptimizeByMultiplexing>() != null)
			{
				return true;
			}
		}
		return false;
	}

	void Select(GameObject[] chosen)
	{
		SetActive(m_lowQuality, false);
		SetActive(m_midQuality, false);
		SetActive(m_highQuality, false);
		SetActive(chosen, true);
	}

	static void SetActive(GameObject[] objects, bool active)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null)
			{
				objects[i].SetActive(active);
			}
		}
	}
}
