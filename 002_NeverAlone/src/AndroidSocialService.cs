/*
 * Connects the shared mobile posting flow to the Android Twitter and Facebook plugins. OnStart
 * runs the base start, which calls Initialize, and then hooks the inherited login and
 * reauthorization handlers to plugin events. This lets a login started by a post request finish
 * that post once the plugin reports success. Posting reads the insight id stored earlier by the
 * base class and builds its link with GetLink.
 */
using UnityEngine;
using Prime31;
using MIVIRO;
using System.Collections.Generic;

public class AndroidSocialService : MobileSocialService
{
	public AndroidSocialService() : base() {}
	
	public override void OnStart()
	{
		base.OnStart();

		// A successful Twitter login runs DoPostInsightTwitter with the message stored before the
		// login began.
		TwitterManager.loginSucceededEvent += OnTwitterLoginSuceeded;
		TwitterManager.loginFailedEvent += OnTwitterLoginFailed;
		TwitterManager.tweetSheetCompletedEvent += OnTweetSheetCompleted;
		
		FacebookManager.sessionOpenedEvent += OnFacebookLoginSuceeded;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent += OnFacebookReauthSucceeded;
		FacebookManager.reauthorizationFailedEvent += OnFacebookReauthFailed;
	}
	
	public override void OnShutdown()
	{
		base.OnShutdown();

		// The plugin events are static, so removing the handlers here stops them calling into this
		// service after shutdown.
		TwitterManager.loginSucceededEvent -= OnTwitterLoginSuceeded;
		TwitterManager.loginFailedEvent -= OnTwitterLoginFailed;
		TwitterManager.tweetSheetCompletedEvent -= OnTweetSheetCompleted;
		
		FacebookManager.sessionOpenedEvent -= OnFacebookLoginSuceeded;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnFacebookReauthSucceeded;
		FacebookManager.reauthorizationFailedEvent -= OnFacebookReauthFailed;
	}
	
	/// SocialService
	
	protected override void Initialize()
	{
		base.Initialize();

		// not switching accounts, facebook files unauthorized post permission prompt
		FacebookAndroid.init(true);
		
		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET", "twitterplugin");
		
		m_canUseTweetSheet = false;
	}
	
	public override void Login(SocialNetwork socialType)
	{
		base.Login(socialType);
		switch (socialType)
		{
		case SocialNetwork.Twitter:		TwitterAndroid.showLoginDialog(false); break;
		// Publish permission is requested at login, so OnFacebookLoginSuceeded can post straight
		// away.
		case SocialNetwork.Facebook:	FacebookAndroid.loginWithPublishPermissions(new string[] {"email", "publish_actions"}); break;
		}
	}
	
	public override void Logout(SocialNetwork socialType)
	{
		base.Logout(socialType);
		switch (socialType)
		{
		case SocialNetwork.Twitter:		TwitterAndroid.logout(); break;
		case SocialNetwork.Facebook:	FacebookAndroid.logout(); break;
		}
	}
	
	public override bool IsLoggedIn(SocialNetwork socialType)
	{
		switch (socialType)
		{
		case SocialNetwork.Twitter:		return TwitterAndroid.isLoggedIn();
		// Facebook counts as logged in while its session is valid; any network not listed falls
		// through to false.
		case SocialNetwork.Facebook:	return FacebookAndroid.isSessionValid();
		}
		
		return false;
	}
	
	//// Twitter
	
	protected override void DoPostInsightTwitter(string message)
	{
		base.DoPostInsightTwitter(message);

		// The tweet is the message, a newline, then the link; for an id outside the link table
		// GetLink returns an empty string, so the tweet ends with the newline.
		TwitterAndroid.postStatusUpdate(message + "\n" + GetLink(m_currentInsightID));
	}
	
	//// Facebook

	public override bool HasFacebookPublishAuth()
	{
		// The session permissions are copied into a list so Contains can look for
		// "publish_actions".
		return new List<object>(FacebookAndroid.getSessionPermissions()).Contains("publish_actions");
	}
	
	protected override void ReauthorizeFacebookForPublishing()
	{
		// once we present a dialog then you have to reset everything to publish any feed items.  ugh!!
		FacebookAndroid.loginWithPublishPermissions(new string[]{"publish_actions"});
	}
	
	/// <summary>
	/// The share dialog gets only a link and a caption, so the stored message text is not sent to
	/// Facebook.
	/// </summary>
	protected override void DoPostInsightFacebook()
	{
		base.DoPostInsightFacebook();

		var http = new Dictionary<string, object>();
		http.Add("link", GetLink(m_currentInsightID));
		http.Add("caption", "Never Alone: Ki Edition");
		
		FacebookAndroid.showFacebookShareDialog(http);
	}
}
