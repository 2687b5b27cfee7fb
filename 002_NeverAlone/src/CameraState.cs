/// <summary>
/// Whether the camera moves freely or stays locked to a position or target.
/// </summary>
public enum CameraState
{
	Dynamic,
	LockedToPosition,
	LockedToTarget,
}
