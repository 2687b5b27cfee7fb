/// <summary>
/// A target that blends between two consecutive data objects: the previous and the next one, by
/// an amount from 0 to 1.
/// </summary>
public interface IMultistepKeyframeGameObject<T>
{
	void SetNextObject(T obj);
	void SetPrevObject(T obj);
	void Blend(float amount);
}
