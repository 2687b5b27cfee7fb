/// <summary>
/// Which part of a transform a value refers to: position, rotation or scale.
/// </summary>
public enum TransformValueType
{
	Position,
	Rotation,
	Scale,
}
