/// <summary>
/// Spirit platform actions: showing or hiding it, authorizing, telegraphing, tipping, sinking and
/// moving.
/// </summary>
public enum SpiritPlatActionType
{
	Activate,
	Deactivate,
	AuthorizeMaterialization,
	Telegraph,
	LedgeTipLeft,
	LedgeTipRight,
	JumpDepression,
	StartMovingForward,
	StartMovingReverse,
	StopMoving,
}
