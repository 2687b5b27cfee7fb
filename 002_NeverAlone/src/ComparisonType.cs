/// <summary>
/// Names the relation a comparison tests: equal, greater or less.
/// </summary>
public enum ComparisonType
{
	Equals,
	GreaterThan,
	LessThan,
}
