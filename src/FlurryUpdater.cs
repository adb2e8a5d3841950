using System.Collections.Generic;

public class FlurryUpdater
{
	protected bool	authCompleted;
	/// <summary>
	/// Both keys are placeholders until real keys are set.
	/// </summary>
	protected string flurryapikeyTelnoza = "YOUR_FLURRY_API_KEY";
	protected string flurryapikey = "YOUR_FLURRY_API_KEY";
	/// <summary>
	/// "0" is sent as the user and affiliate id until OnAuthCompleted supplies real values.
	/// </summary>
	protected string userid="0";
	protected string affiliateid="0";

	/// <summary>
	/// The base class logs nothing. Subclasses override these hooks to reach a real tracker.
	/// </summary>
	public virtual void InitializeAtStart()
	{
	}

	public virtual void Initialize()
	{
	}

	public virtual void Deinitialize()
	{	
	}
	
	/**
	 * Logs an event with its name only.
	 * \param eventName  Name of the event.
	 */
	public void LogEvent(string eventName)
	{
		LogEvent(eventName, false);
	}

	/**
	 * Logs an event with its name and parameters.
	 * \param eventName  Name of the event.
	 * \param parameters A dictionary containing the parameters.
	 */
	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		LogEvent(eventName, parameters, false);
	}

    /**
     * Logs an event with its name only and considers time in event duration.
     * \param eventName  Name of the event.
     * \param isTimed Flag that determines whether the event will be timed. Call 'EndTimedEvent' to end the event.
     */
	public virtual void LogEvent(string eventName, bool isTimed)
	{}

    /**
     * Logs an event with its name and parameters and considers time in event duration.
     * \param eventName  Name of the event.
     * \param parameters A dictionary containing the parameters.
     * \param isTimed Flag that determines whether the event will be timed. Call 'EndTimedEvent' to end the event.
     */
	public virtual void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{}

    /**
     * Ends an event with the specefied event name.
     * \param eventName Name of the event.
     */
	public virtual void EndTimedEvent(string eventName)
	{}

	public void LogStartAppEvent()
	{
		// Dictionary.Add throws on duplicate keys, so each key is added once.
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		hash.Add(FlurryParameter.AFFILIATE_ID, affiliateid);
		LogEvent(FlurryEvent.START_APP, hash);
	}

	public void LogLevelEvent( string flurryEvent, string levelId)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		hash.Add(FlurryParameter.LEVEL_ID, levelId);
		LogEvent(flurryEvent, hash);
	}

	public void LogLevelSuccessEvent( string levelId, int flyCount, int score)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		hash.Add(FlurryParameter.LEVEL_ID, levelId);
		hash.Add(FlurryParameter.FLY_COUNT, flyCount.ToString());
		hash.Add(FlurryParameter.SCORE, score.ToString());
		LogEvent(FlurryEvent.LEVEL_WON, hash);
	}

	public void LogShopEvent( string flurryEvent)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		LogEvent(flurryEvent, hash);
	}

	public void LogBuyEvent( string flurryEvent, string itemId)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		hash.Add(FlurryParameter.AFFILIATE_ID, affiliateid);
		hash.Add(FlurryParameter.ITEM_ID, itemId);
		LogEvent(flurryEvent, hash);
	}

	public void LogAchievementEvent( string flurryEvent, string achId)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		hash.Add(FlurryParameter.USER_ID, userid);
		hash.Add(FlurryParameter.ACH_ID, achId);
		LogEvent(flurryEvent, hash);
	}

	/// <summary>
	/// Overwrites the ids and then sends START_APP, so start-app is only logged after auth.
	/// </summary>
	public void OnAuthCompleted(string userid, string affiliateid)
	{
		authCompleted = true;
		this.userid = userid;
		this.affiliateid = affiliateid;
		LogStartAppEvent();
	}
}
