/// <summary>
/// Runs InitializeAtStart on construction; everything else is inherited unchanged from
/// FlurryUpdater.
/// </summary>
public class FlurryUpdaterIOS : FlurryUpdater
{
	public FlurryUpdaterIOS()
	{
		InitializeAtStart();
	}
}
