using UnityEngine;

/// <summary>
/// Base of a component of which one instance leads: the first that calls SetInstance wins and is
/// kept over scene loads; a later one (the copy that the next scene holds) is told so and removed.
/// </summary>
public class GameObjectUniqueSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance = null;

	public static T Instance
	{
		get { return s_instance; }
	}

	public static bool HasInstance()
	{
		return s_instance != null;
	}

	/// <summary>
	/// Returns true when the given object became the instance: there was none, or the former one
	/// was destroyed.
	/// </summary>
	protected static bool SetInstance(T instance)
	{
		if (s_instance != null && !object.ReferenceEquals(s_instance, instance))
		{
			DestroyImmediate(instance.gameObject);
			return false;
		}

		s_instance = instance;
		DontDestroyOnLoad(instance.gameObject);
		return true;
	}
}
