/*
 * Implements SocialSystem for Android with the Facebook plugin. Initialize subscribes the base
 * class's handlers to FacebookManager events and starts the plugin with facebookAppId.
 * Deinitialize removes the same handlers, so the two calls belong in pairs. Every posting method
 * does nothing unless enablePostings is set. The achievement posts report to
 * completionHandlerAchievements and the other posts to completionHandler.
 */
using UnityEngine;
public class SocialSystemAndroid : SocialSystem
{
	public SocialSystemAndroid ()
	{}
	
	public override void Initialize()
	{
		// Each added handler adds one more subscription, so a second Initialize without a
		// Deinitialize in between makes each handler run twice per event.
		FacebookManager.loginSucceededEvent += facebookLogin;
		FacebookManager.loginFailedEvent += facebookLoginFailed;
		FacebookManager.loggedOutEvent += facebookDidLogoutEvent;
		FacebookManager.accessTokenExtendedEvent += facebookDidExtendTokenEvent;
		FacebookManager.failedToExtendTokenEvent += facebookFailedExtendTokenEvent;
		FacebookManager.sessionInvalidatedEvent += facebookSessionInvalidatedEvent;
		FacebookAndroid.init(facebookAppId);
	}
	
	public override void Deinitialize()
	{
		// These have to be the same delegates that Initialize added, or the subscriptions remain.
		FacebookManager.loginSucceededEvent -= facebookLogin;
		FacebookManager.loginFailedEvent -= facebookLoginFailed;
		FacebookManager.loggedOutEvent -= facebookDidLogoutEvent;
		FacebookManager.accessTokenExtendedEvent -= facebookDidExtendTokenEvent;
		FacebookManager.failedToExtendTokenEvent -= facebookFailedExtendTokenEvent;
		FacebookManager.sessionInvalidatedEvent -= facebookSessionInvalidatedEvent;
	}
	
	protected override void ExtendSession(){
		FacebookAndroid.extendAccessToken();
	}
	
	/// <summary>
	/// The logged-in state is simply whether the plugin's session is valid.
	/// </summary>
	protected override bool IsLoggedIn()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	public override void Login()
	{
		// The permissions requested come from the base class field.
		FacebookAndroid.loginWithRequestedPermissions(permissions);
	}
	
	public override void Logout()
	{
		FacebookAndroid.logout();
	}
	
	public override void Post(string s)
	{
		if(enablePostings)
		{
			Facebook.instance.postMessage(s, completionHandlerAchievements);
		}
	}
	
	public override void PostWithLink(string achievementName, string linkToImage, string linkToGame, string linkToGameName, 
		string linkToGameCaption, string achievementMessage)
	{
		if(enablePostings)
		{
			Facebook.instance.postMessageWithImageLink(achievementName, linkToImage, linkToGame, linkToGameName, 
		          										linkToGameCaption, achievementMessage, completionHandlerAchievements);
		}
	}

	
	public override void PostWithLinkAndLinkToImage(string s, string link, string linkName, 
		string linkToImage, string caption)
	{
		if(enablePostings)
		{
			Facebook.instance.postMessageWithLinkAndLinkToImage(s, link, linkName, linkToImage, caption, completionHandler);	
		}
	}
	
	public override void PostImage(Texture2D tex, string message)
	{
		if(enablePostings)
		{
			// Encodes the texture to JPEG at quality 75, then reads the encoded bytes for upload.
			JPGEncoder encoder = new JPGEncoder(tex,75);
			encoder.doEncoding();
			
			byte[] bytes = encoder.GetBytes();
			
			Facebook.instance.postImage(bytes, message, completionHandler);
		}
	}
	
	/// <summary>
	/// This overload skips encoding and passes the given bytes straight to postImage.
	/// </summary>
	public override void PostImage(byte[] bytes, string message)
	{
		if(enablePostings)
		{
			Facebook.instance.postImage(bytes, message, completionHandler);
		}
	}
}
