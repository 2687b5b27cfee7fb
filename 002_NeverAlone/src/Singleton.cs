/// <summary>
/// Creates one shared T the first time Instance is read; HasInstance checks for it without creating
/// it.
/// </summary>
public class Singleton<T> where T : new()
{
	private static T instance = default(T);
	
	public static bool HasInstance()
	{
		return !object.ReferenceEquals( instance, default(T) );
	}
	
	public static T Instance
	{
		get
		{
			if( object.ReferenceEquals( instance, default(T) ) )
			{
				instance = new T();
			}
			
			return instance;
		}
	}

	public void DoNothing()
	{
	}
}
