/*
 * Holds the posting flow shared by the mobile social services. Each post request first stores the
 * insight id, and for Twitter the message, in fields. It then posts at once through a DoPost hook
 * or, if logged out, starts a login. The login and reauthorization success handlers read those
 * same fields later to finish the post. Subclasses supply Initialize, Login and the DoPost hooks,
 * and they attach the handlers to plugin events.
 */
using UnityEngine;

public abstract class MobileSocialService : SocialService
{
	protected MobileSocialService() : base() {}
	
	/// SocialService
	
	public override void OnStart()
	{
		Initialize();
	}
	
	public override void OnShutdown()
	{
	}
	
	public override void OnUpdate()
	{
	}
	
	public override void OnDrawDebugGUI()
	{
	}
	
	/// <summary>
	/// Only records the id and message; nothing is posted from here.
	/// </summary>
	public override void PostInsightToUserChoice(int id, string message)
	{
		m_currentInsightID = id;
		m_currentMessage = message;
	}

	public override void PostInsightTwitter(int id, string message)
	{
		m_currentInsightID = id;
		m_currentMessage = message;

		// When logged out the post is deferred, and OnTwitterLoginSuceeded later posts
		// m_currentMessage.
		if (!IsLoggedIn(MIVIRO.SocialNetwork.Twitter))
		{
			Login(MIVIRO.SocialNetwork.Twitter);
		}
		else
		{
			DoPostInsightTwitter(message);
		}
	}

	protected virtual void DoPostInsightTwitter(string message)
	{
	}

	public override void PostInsightFacebook(int id)
	{
		m_currentInsightID = id;
		
		if (!IsLoggedIn(MIVIRO.SocialNetwork.Facebook))
		{
			Login(MIVIRO.SocialNetwork.Facebook);
		}
		else
		{
			DoPostInsightFacebook();
		}
	}

	protected virtual void DoPostInsightFacebook()
	{
	}

	protected virtual void Initialize()
	{
	}
	
	public override void Login(MIVIRO.SocialNetwork socialType)
	{
	}
	
	public override string GetLink(int insightID)
	{
		// The table holds 24 links, so only ids 0 to 23 give a link; -1 or 24 give an empty
		// string.
		if (insightID < 0 || insightID >= m_youtubeLinks.Length)
		{
			return string.Empty;
		}

		return m_youtubeLinks[insightID];
	}

	protected virtual void ReauthorizeFacebookForPublishing()
	{
	}

	protected void OnTwitterLoginSuceeded(string username)
	{
		DoPostInsightTwitter(m_currentMessage);
	}

	protected void OnTwitterLoginFailed(string error)
	{
	}
	
	protected void OnTweetSheetCompleted(bool success)
	{
	}
	
	protected void OnFacebookLoginSuceeded()
	{
		DoPostInsightFacebook();
	}

	protected void OnFacebookLoginFailed(Prime31.P31Error error)
	{
	}

	/// <summary>
	/// A successful reauthorization retries the Facebook post with the id stored by the last
	/// request.
	/// </summary>
	protected void OnFacebookReauthSucceeded()
	{
		DoPostInsightFacebook();
	}
	
	protected void OnFacebookReauthFailed(Prime31.P31Error error)
	{
	}

	protected bool m_canUseTweetSheet;
	protected int m_currentInsightID;
	protected string m_currentMessage;

	/// <summary>
	/// Links are looked up by insight id, so the position of each entry matters.
	/// </summary>
	private string[] m_youtubeLinks = new string[]
	{
		"https://youtu.be/nprBURlFjug",
		"https://youtu.be/Bx2vGgCyT0M",
		"https://youtu.be/jptTphGx8sY",
		"https://youtu.be/DQDHrK1NdfE",
		"https://youtu.be/iwxxxWINMEM",
		"https://youtu.be/uvj80I_oeq4",
		"https://youtu.be/QvuRq7RybQE",
		"https://youtu.be/VOAMbAZn3Zc",
		"https://youtu.be/JXAyVXxcuV0",
		"https://youtu.be/u-tYU6Rm4oM",
		"https://youtu.be/p-HvHQsKtp8",
		"https://youtu.be/P6P0TMQMIDk",
		"https://youtu.be/tO1EuXZC4yc",
		"https://youtu.be/T0PGbwh0t_g",
		"https://youtu.be/fB4jBF0HBDQ",
		"https://youtu.be/AbduHat3HzE",
		"https://youtu.be/LOLWh0VM4S8",
		"https://youtu.be/HLdtglEA5ig",
		"https://youtu.be/fxaCD8W4mGQ",
		"https://youtu.be/GvKsr-fMofw",
		"https://youtu.be/0L1twQx6EH4",
		"https://youtu.be/tm3inJCr5dA",
		"https://youtu.be/EmSrR-UtBTM",
		"https://youtu.be/ZEPRn9z4tx4",
	};
}
