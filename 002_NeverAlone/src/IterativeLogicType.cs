/// <summary>
/// Two logic choices, And and Or, valued 0 and 1 in declared order.
/// </summary>
public enum IterativeLogicType
{
	And,
	Or,
}
