/// <summary>
/// Something that adjusts itself to the device's quality level (QualityManager.ApplyOptimization).
/// </summary>
public interface Optimizable
{
	void OptimizeForLowQualityDevice();
	void OptimizeForMidQualityDevice();
	void OptimizeForHighQualityDevice();
}
