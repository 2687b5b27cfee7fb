/// <summary>
/// The kinds of actor that triggers and tasks tell apart. Triggers also use the values as bit
/// positions in a mask, so every value stays below 32.
/// </summary>
public enum ActorType
{
	Girl,
	Companion,
	Other,
	Anything,
	LittlePeople,
	Owl,
	Rabbit,
	PolarBear,
	Manslayer,
	AllPlayers,
	AllPrey,
	AllPredators,
	AnyAI,
	AudioListener,
	CurrentResponders,
	BuoyantObjects,
	CommunicatedGirl,
	CommunicatedCompanion,
}
