/// <summary>
/// What the camera does while a player dies: Nothing leaves it as it is.
/// </summary>
public enum CameraDeathMode
{
	Nothing,
}
