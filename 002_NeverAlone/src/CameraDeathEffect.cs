/// <summary>
/// The screen effect shown while a player dies: none, or frost over the camera.
/// </summary>
public enum CameraDeathEffect
{
	None,
	Frost,
}
