using UnityEngine;

/// <summary>
/// Something that can say where it is.
/// </summary>
public interface IPositionReporter
{
	Vector3 ReportPosition();
}
