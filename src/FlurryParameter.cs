/// <summary>
/// Parameter key names that FlurryUpdater's helper methods put into the event dictionaries they
/// log.
/// </summary>
public class FlurryParameter
{
	public static string USER_ID="userId";
	public static string AFFILIATE_ID="affiliateId";
	public static string LEVEL_ID="levelId";
	public static string FLY_COUNT="flyCount";
	public static string SCORE="score";
	public static string ITEM_ID="itemId";
	public static string ACH_ID="achId";
}
