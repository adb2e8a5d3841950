/*
 * Forwards every lifecycle and logging call to two trackers, a FlurryUpdaterAndroid and a
 * MobileTrackerUpdater, both created in the constructor. Because this class is itself a
 * FlurryUpdater, inherited helpers such as LogLevelEvent reach both trackers through these
 * overrides, and they use this object's own user and affiliate ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonTrackerAndroidUpdater : FlurryUpdater
{
	private FlurryUpdater flurryUpdater;
	private MobileTrackerUpdater mobileTrackerUpdater;

	public CommonTrackerAndroidUpdater()
	{
		flurryUpdater = new FlurryUpdaterAndroid();
		mobileTrackerUpdater = new MobileTrackerUpdater();
	}

	public override void Initialize()
	{
		if (flurryUpdater != null)
		{
			flurryUpdater.Initialize();
		}

		if (mobileTrackerUpdater != null)
		{
			mobileTrackerUpdater.Initialize();
		}
	}

	public override void Deinitialize()
	{
		if (flurryUpdater != null)
		{
			flurryUpdater.Deinitialize();
		}

		if (mobileTrackerUpdater != null)
		{
			mobileTrackerUpdater.Deinitialize();
		}
	}

	public override void LogEvent(string eventName, bool isTimed)
	{
		if (flurryUpdater != null)
		{
			flurryUpdater.LogEvent(eventName, isTimed);
		}

		if (mobileTrackerUpdater != null)
		{
			// The mobile tracker has no timed form, so isTimed reaches only the Flurry side.
			mobileTrackerUpdater.LogEvent(eventName);
		}
	}
	
	public override void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		if (flurryUpdater != null)
		{
			flurryUpdater.LogEvent(eventName, parameters, isTimed);
		}

		if (mobileTrackerUpdater != null)
		{
			mobileTrackerUpdater.LogEvent(eventName, parameters);
		}
	}
	
	/// <summary>
	/// Only the Flurry tracker is told when a timed event ends.
	/// </summary>
	public override void EndTimedEvent( string eventName)
	{
		if (flurryUpdater != null)
		{
			flurryUpdater.EndTimedEvent(eventName);
		}
	
	}

}
