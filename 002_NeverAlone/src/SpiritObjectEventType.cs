/// <summary>
/// The steps of a spirit object's appearance: it starts appearing, finishes appearing, and starts
/// disappearing.
/// </summary>
public enum SpiritObjectEventType
{
	StartAppearing,
	FinishAppearing,
	StartDisappearing,
}
