/*
 * Declares PsnDlcService, which adds nothing to DlcService.
 */
namespace Miviro.Engine.Bll
{
	public class PsnDlcService : DlcService
	{
	}
}
