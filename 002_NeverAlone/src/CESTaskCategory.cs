/// <summary>
/// The area of the game under which a task is grouped.
/// </summary>
public enum CESTaskCategory
{
	AI,
	Animation,
	Audio,
	Camera,
	Cinematic,
	Demo,
	Effects,
	Gameplay,
	Input,
	Miscellaneous,
	Physics,
	Transform,
}
