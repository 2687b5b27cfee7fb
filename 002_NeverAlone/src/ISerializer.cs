/// <summary>
/// Saves the state of one object: Fill copies it in, Load writes it back to the object, and Key
/// names the entry for a save slot and the object's UUID.
/// </summary>
public interface ISerializer<T>
{
	void Fill(T obj);
	T Load(T obj);
	string Key(int saveSlot, string uuid);
}
