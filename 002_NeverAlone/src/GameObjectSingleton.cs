using UnityEngine;

/// <summary>
/// Base of a component that the scene holds once; Instance finds it in the scene and keeps it
/// until it is destroyed.
/// </summary>
public class GameObjectSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance = null;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (T)Object.FindObjectOfType(typeof(T));
			}
			return s_instance;
		}
	}

	public static bool HasInstance()
	{
		return Instance != null;
	}
}
