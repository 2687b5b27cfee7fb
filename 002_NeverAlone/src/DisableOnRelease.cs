/*
 * Deactivates its own GameObject in Awake, so it is hidden as soon as it first wakes.
 */
using UnityEngine;

public class DisableOnRelease : MonoBehaviour
{
	void Awake()
	{
		gameObject.SetActive(false);
	}
}
