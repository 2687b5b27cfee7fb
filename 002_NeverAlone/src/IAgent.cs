/// <summary>
/// A game-wide service that Game's Supervisor owns: started, updated and shut down with the game,
/// and asked to save or load its settings through the profile's serializer.
/// </summary>
public interface IAgent
{
	void OnStart();
	void OnLateStart();
	void OnShutdown();
	void OnUpdate();
	void OnDrawDebugGUI();
	void OnSaveSettings(GamestateSerializer ser);
	void OnLoadSettings(GamestateSerializer ser);
}
