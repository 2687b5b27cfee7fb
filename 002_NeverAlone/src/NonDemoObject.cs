using UnityEngine;

/// <summary>
/// In demo builds, Awake removes the whole GameObject and its children.
/// </summary>
public class NonDemoObject : MonoBehaviour
{
	void Awake()
	{
		// Destroy in demo build but keep in full release
		if (MIVIRO.Build.DemoBuild)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
	}
}
