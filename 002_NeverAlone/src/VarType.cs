/// <summary>
/// The kind of value a Variable holds; Invalid until a value is set.
/// </summary>
public enum VarType
{
	Invalid,
	Integer,
	Float,
	String,
}
