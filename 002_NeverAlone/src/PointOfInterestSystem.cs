/*
 * Binds the generic point-of-interest system base to the PointOfInterest type.
 */
using UnityEngine;

public class PointOfInterestSystem : PointOfInterestSystemBase<PointOfInterest>
{
}
