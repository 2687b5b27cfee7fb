/*
 * Same spirit event effects as SpiritEffectsController, with nothing added or changed.
 */
namespace MIVIRO
{
	public class SpiritWalkerSpiritEffectsController : SpiritEffectsController
	{
	}
}
