/// <summary>
/// A spirit platform placed in a level; spirit spheres pulse when they touch it.
/// </summary>
public class SpiritPlatform : SpiritPlatformBase
{
}
