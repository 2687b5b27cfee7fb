/// <summary>
/// An object that hands out a serializer filled with its current state.
/// </summary>
public interface ISerializable<T>
{
	T GetSerializer();
}
