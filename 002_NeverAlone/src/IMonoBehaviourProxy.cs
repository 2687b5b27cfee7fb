/// <summary>
/// An object without a GameObject of its own (an agent) that draws debug GUI through the
/// MonoBehaviourProxy component it made.
/// </summary>
public interface IMonoBehaviourProxy
{
	void OnGUIProxy();
}
