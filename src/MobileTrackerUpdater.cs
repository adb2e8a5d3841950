/// <summary>
/// Sends the FlurryUpdater calls to MobileTrackerBinding. Construction initiates the binding and
/// reports an install. Events become tracked actions, and isTimed is ignored. Initialize reports an
/// open and Deinitialize reports a close.
/// </summary>
public class MobileTrackerUpdater : FlurryUpdater 
{
	public MobileTrackerUpdater ()
	{
		InitializeAtStart ();
	}

	public override void InitializeAtStart()
	{
		MobileTrackerBinding.Initiate(false);
		MobileTrackerBinding.trackInstall();
	}

	public override void LogEvent(string eventName, bool isTimed)
	{
		MobileTrackerBinding.trackAction(eventName);	
	}
	
	public override void LogEvent(string eventName, System.Collections.Generic.Dictionary<string,string> parameters, bool isTimed)
	{
		MobileTrackerBinding.trackActionByArrays(eventName,parameters);	
	}

	public override void Initialize()
	{
		MobileTrackerBinding.trackOpen();
	}
	
	public override void Deinitialize()
	{
		MobileTrackerBinding.trackClose();
	}
}
