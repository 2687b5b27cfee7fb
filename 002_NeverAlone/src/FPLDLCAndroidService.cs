/*
 * DLC service that reports no content as owned or installed, and answers every set request by
 * calling its handler with false before returning.
 */
using MIVIRO;
using Miviro.Engine.Bll;
using Miviro.Engine.Bll.Platform;

public class FPLDLCAndroidService : DlcService
{
	public override bool GetDlcOwned(int dlcId)
	{
		return false;
	}

	public override void SetDlcOwned(int dlcId, bool owned, SetDlcOwnedCompletionHandler handler)
	{
		handler(false);
	}

	public override bool GetDlcInstalled(int dlcId)
	{
		return false;
	}

	public override void SetDlcInstalled(int dlcId, bool installed, SetDlcInstalledCompletionHandler handler)
	{
		handler(false);
	}
}
