/// <summary>
/// An object that a surface current carries: the current gives it its signed speed along X, and
/// zero when it leaves.
/// </summary>
public interface ISurfaceCurrentResponder
{
	void ApplyCurrent(float speed);
}
