/*
 * Android implementation of the FlurryUpdater analytics interface that passes each call straight
 * to the FlurryAndroid plugin. Initialize starts a session with flurryapikey and Deinitialize ends
 * it, and events are logged between the two calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryUpdaterAndroid : FlurryUpdater
{
	public override void Initialize()
	{
		FlurryAndroid.onStartSession(flurryapikey);
	}
	
	public override void Deinitialize()
	{
		FlurryAndroid.onEndSession();
	}
	
	public override void LogEvent(string eventName, bool isTimed)
	{
		FlurryAndroid.logEvent(eventName, isTimed);
	}
	
	/// <summary>
	/// Parameters are passed on unchanged as string key/value pairs.
	/// </summary>
	public override void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}
	
	public override void EndTimedEvent(string eventName)
	{
		FlurryAndroid.endTimedEvent(eventName);
	}
}
