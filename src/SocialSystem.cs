/*
 * Base class for social posting that keeps an on/off posting flag in PlayerPrefs, builds localized
 * achievement names and descriptions through a LanguageDictionaryScript, and assembles link posts
 * for achievements. The constructor restores the saved flag. EnablePostings saves a new value and
 * calls Login when postings are on and no successful login is recorded. The login callbacks only
 * set or clear loggedSuccessfully. The network methods here are empty virtuals, so PostAchievement
 * reaches a service only through an override of PostWithLink.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SocialSystem
{
	
	public LanguageDictionaryScript langDict;
	public Texture2D texture;
	private Queue<string> queue = new Queue<string>();
	protected bool enablePostings;
	protected string[] permissions = { "publish_actions" };
	protected string linkToGame = "http://social.example/game";
	protected string linkToGameName = "HOPPING HERBERT";
	protected string linktToGameCaption = "ACHIEVEMENT";
	protected string facebookAppId = "YOUR_FACEBOOK_APP_ID";
	protected bool loggedSuccessfully;
 
	/// <summary>
	/// PlayerPrefs key for the posting flag, stored as 1 when enabled and 0 otherwise; the
	/// constructor treats a missing key as disabled.
	/// </summary>
	protected string JJ_SOCIAL_POST_ENABLED = "jjsocialpostenabled";
	private AchievementConfig achievementConfig = new AchievementConfig();
 
	private string imageServer = "http://images.example/";
	
	public SocialSystem()
	{
		bool postingsEnabled = false; 
 
		if (PlayerPrefs.HasKey(JJ_SOCIAL_POST_ENABLED))
		{
			postingsEnabled = (PlayerPrefs.GetInt(JJ_SOCIAL_POST_ENABLED) == 1);
		}
 
		EnablePostingsInternal(postingsEnabled);
	}
	
	/// <summary>
	/// Must be called before any text lookup with a non-empty key, since those lookups dereference
	/// langDict.
	/// </summary>
	public void SetLanguageMapper(LanguageDictionaryScript langDict)
	{
		this.langDict = langDict;
	}
	
	public string GetAchievementText(string achievement)
	{
		string s = "";
		if(!string.IsNullOrEmpty(achievement))
		{
			s = langDict.GetAchNameForKey(achievement);
			s += "\n";
			s += langDict.GetAchDescrForKey(achievement);
		}
		
		// Turns literal backslash-n sequences from the dictionary into real line breaks; a null or
		// empty key yields an empty string.
		s = s.Replace("\\n", "\n");
		
		return s;
	}
	
	public string GetAchivementName(string achievement)
	{
		string s = "";
		if(!string.IsNullOrEmpty(achievement))
		{
			s = langDict.GetAchNameForKey(achievement);
		}
		
		s = s.Replace("\\n", "\n");
		
		return s;
	}
	
	public string GetAchivementDescription(string achievement)
	{
		string s = "";
		if(!string.IsNullOrEmpty(achievement))
		{
			s = langDict.GetAchDescrForKey(achievement);
		}
		
		s = s.Replace("\\n", "\n");
		
		return s;
	}
	
	public void EnablePostings(bool enable)
	{
		EnablePostingsInternal(enable);
 
		// Logs in only when enabling with no recorded success; disabling never calls Logout.
		if (enablePostings && !loggedSuccessfully)
		{
			this.Login();
		}
	}
 
	protected void facebookLogin()
	{
		loggedSuccessfully = true;
	}
 
	protected void facebookLoginFailed(string error)
	{
		loggedSuccessfully = false;
	}
 
	protected void facebookDidLogoutEvent()
	{
		loggedSuccessfully = false;
		// A logout triggers an immediate new login attempt, so the session is requested again
		// whenever it ends.
		this.Login();
	}
 
	protected void facebookDidExtendTokenEvent(DateTime newExpiry)
	{
	}
 
	protected void facebookFailedExtendTokenEvent()
	{
		loggedSuccessfully = false;
	}
 
	protected void facebookSessionInvalidatedEvent()
	{
		loggedSuccessfully = false;
	}
 
	protected void EnablePostingsInternal(bool enable)
	{
		enablePostings = enable;
		// Each change is written to PlayerPrefs at once, including the one made during
		// construction.
		PlayerPrefs.SetInt(JJ_SOCIAL_POST_ENABLED, (enable ? 1 : 0));
	}
 
	protected virtual void ExtendSession()
	{
 
	}
 
	protected virtual bool IsLoggedIn()
	{
		return false;
	}
 
	public virtual void Initialize()
	{
 
	}
 
	public virtual void Deinitialize()
	{
 
	}
 
	public virtual void Login()
	{
 
	}
 
	public virtual void Logout()
	{
 
	}
 
	public virtual void Post(string s)
	{
 
	}
 
	public virtual void PostWithLink(string achievementName, string linkToImage, string linkToGame, string linkToGameName,
	                                 string linkToGameCaption, string achievementMessage)
	{
 
	}
 
	public virtual void PostWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption)
	{
 
	}
	
	public virtual void PostImage(Texture2D t, string message)
	{
 
	}
 
	public virtual void PostImage(byte[] t, string message)
	{
 
	}
	
	public virtual void PostAchievement(string achievement)
	{
		string desc = this.GetAchievementText(achievement);
 
		string achievementName = this.GetAchivementName(achievement);
		string achievementMessage = this.GetAchivementDescription(achievement);
 
		string link = "http://images.example/gfx/promotional.jpg";
 
		// Keys missing from achievementConfig keep the promotional image; otherwise imageServer
		// plus the entry's TextureName forms the image link.
		if (achievementConfig.ContainsKey(achievement))
		{
			link = imageServer + achievementConfig[achievement].TextureName;
		}
 
		this.PostWithLink(achievementName, link, linkToGame, linkToGameName, linktToGameCaption, achievementMessage);
	}
 
	protected void completionHandler(string error, object result)
	{
		if (error != null)
		{
			Debug.LogError(error);
		}
	}
 
	protected void completionHandlerAchievements(string error, object result)
	{
		if (error != null)
		{
			Debug.LogError(error);
		}
	}
}
