/// <summary>
/// Get returns true once after one or more Set calls, then false until Set is called again.
/// </summary>
public class SimpleEvent
{
	private int counter = 0;
	private int set_counter = 0;

	public SimpleEvent()
	{
	}

	public void Set()
	{
		set_counter++;
	}

	public bool Get()
	{
		if( counter == set_counter )
		{
			return false;
		}

		counter = set_counter;
		return true;
	}
}
