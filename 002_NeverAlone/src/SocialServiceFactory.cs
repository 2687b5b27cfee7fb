/*
 * Chooses the social service for the running platform: iOS and Android get their mobile classes,
 * and all other platforms get the do-nothing base.
 */
using NeverAlone.Mobile.Android;

public class SocialServiceFactory
{
	public static SocialService CreateSocialService()
	{
		switch (UnityEngine.Application.platform)
		{
		case UnityEngine.RuntimePlatform.IPhonePlayer:
			return new IOSSocialService();
		case UnityEngine.RuntimePlatform.Android:
			return new AndroidSocialService();
		// The Unity editor reports an editor platform, so it also gets the base service.
		default:
			return new SocialService ();
		}
	}
}
