/*
 * Provides the do-nothing social service: its lifecycle hooks are empty and its queries return
 * false or an empty string. The factory returns it on platforms other than iOS and Android, and
 * MobileSocialService builds on it.
 */
using UnityEngine;

using MIVIRO;

public class SocialService : SystemService, ISocialService
{
	public SocialService() : base() {}
	
	public override void OnStart()
	{
	}
	
	public override void OnLateStart()
	{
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
	
	public virtual void PostInsightTwitter(int id, string message)
	{
	}
	
	public virtual void PostInsightFacebook(int id)
	{
	}

	public virtual void PostInsightToUserChoice(int id, string message)
	{
	}
	
	public virtual void Login(SocialNetwork socialType)
	{
	}
	
	public virtual void Logout(SocialNetwork socialType)
	{
	}
	
	/// <summary>
	/// Returns false for every network, so callers treat the user as logged out.
	/// </summary>
	public virtual bool IsLoggedIn(SocialNetwork socialType)
	{
		return false;
	}

	public virtual bool HasFacebookPublishAuth()
	{
		return false;
	}

	public virtual string GetLink(int insightID)
	{
		return string.Empty;
	}
}
