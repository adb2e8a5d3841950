// Stands in for the Facebook plugin (Facebook, FacebookAndroid, FacebookManager): no sign-in
// service here; login and logout only switch a local session, and each post is written to the
// console and answered with no error.
using System;
using System.Collections.Generic;
using UnityEngine;

// Events the stand-in never raises (nothing here fails, cancels or verifies) are kept for the game's handlers.
#pragma warning disable 0414

public class Facebook {
	static Facebook shared;
	static int posts;

	static Facebook() {
		Host.Resetting += () => {
			shared = null;
			posts = 0;
		};
	}

	public static Facebook instance {
		get {
			if (shared == null) shared = new Facebook();
			return shared;
		}
	}

	public void postMessage(string message, Action<string, object> completionHandler) {
		Send("message=" + Quote(message), completionHandler);
	}

	public void postMessageWithImageLink(string message, string imageLink, string link, string linkName,
		string caption, string description, Action<string, object> completionHandler) {
		Send("message=" + Quote(message) + ", picture=" + Quote(imageLink) + ", link=" + Quote(link)
			+ ", name=" + Quote(linkName) + ", caption=" + Quote(caption) + ", description=" + Quote(description),
			completionHandler);
	}

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string imageLink,
		string caption, Action<string, object> completionHandler) {
		Send("message=" + Quote(message) + ", link=" + Quote(link) + ", name=" + Quote(linkName)
			+ ", picture=" + Quote(imageLink) + ", caption=" + Quote(caption), completionHandler);
	}

	public void postImage(byte[] image, string message, Action<string, object> completionHandler) {
		Send("image=" + (image == null ? 0 : image.Length) + " bytes, message=" + Quote(message), completionHandler);
	}

	static string Quote(string s) {
		return s == null ? "null" : "\"" + s + "\"";
	}

	static void Send(string what, Action<string, object> completionHandler) {
		posts++;
		Debug.Log("Facebook post: " + what);
		var result = new Dictionary<string, object> { { "id", "local-post-" + posts } };
		// Each post succeeds at once with a null error and a made-up id, and nothing is sent; the
		// plugin posts through Facebook's API and calls back when it answers.
		if (completionHandler != null) completionHandler(null, result);
	}
}

public static class FacebookAndroid {
	static bool session;

	static FacebookAndroid() {
		Host.Resetting += () => session = false;
	}

	public static void init(string appId) {
	}

	public static bool isSessionValid() {
		return session;
	}

	public static void loginWithRequestedPermissions(string[] permissions) {
		// The local session switches on and login succeeds at once without asking the user, where
		// the plugin shows Facebook's login first.
		session = true;
		Debug.Log("Facebook login (" + string.Join(", ", permissions ?? new string[0]) + ")");
		FacebookManager.RaiseLoginSucceeded();
	}

	public static void logout() {
		session = false;
		Debug.Log("Facebook logout");
		FacebookManager.RaiseLoggedOut();
	}

	public static void extendAccessToken() {
		// The expiry is fixed at 60 days from now instead of coming from Facebook.
		DateTime expiry = DateTime.Now.AddDays(60);
		Debug.Log("Facebook access token extended");
		FacebookManager.RaiseAccessTokenExtended(expiry);
	}
}

public static class FacebookManager {
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action loggedOutEvent;
	public static event Action<DateTime> accessTokenExtendedEvent;
	public static event Action failedToExtendTokenEvent;
	public static event Action sessionInvalidatedEvent;

	static FacebookManager() {
		Host.Resetting += () => {
			loginSucceededEvent = null;
			loginFailedEvent = null;
			loggedOutEvent = null;
			accessTokenExtendedEvent = null;
			failedToExtendTokenEvent = null;
			sessionInvalidatedEvent = null;
		};
	}

	internal static void RaiseLoginSucceeded() {
		if (loginSucceededEvent != null) loginSucceededEvent();
	}

	internal static void RaiseLoggedOut() {
		if (loggedOutEvent != null) loggedOutEvent();
	}

	internal static void RaiseAccessTokenExtended(DateTime expiry) {
		if (accessTokenExtendedEvent != null) accessTokenExtendedEvent(expiry);
	}
}
