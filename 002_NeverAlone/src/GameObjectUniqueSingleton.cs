using UnityEngine;

/// <summary>
/// Base of a component of which one instance leads: the first that calls SetInstance wins, and
/// later ones are told so and keep out of the way.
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
			return false;
		}

		s_instance = instance;
		return true;
	}
}
