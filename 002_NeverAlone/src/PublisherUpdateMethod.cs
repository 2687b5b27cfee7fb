/// <summary>
/// Names the three update methods a publisher can be set to use.
/// </summary>
public enum PublisherUpdateMethod
{
	Override,
	Scaled,
	Additive,
}
