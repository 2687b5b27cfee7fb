/// <summary>
/// Animator layers of a character; each value is the Animator layer index.
/// </summary>
public enum AnimLayerType
{
	Main = 0,
}
