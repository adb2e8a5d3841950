/// <summary>
/// Groups event-name strings as public static fields: app start, level enter, reset, lost and won,
/// entering and leaving the shop, buying items, and achievements.
/// </summary>
public class FlurryEvent
{
	public static string START_APP = "StartApp";
	public static string LEVEL_ENTER = "LevelEnter";
	public static string LEVEL_RESET = "LevelReset";
	public static string LEVEL_LOST = "LevelLost";
	public static string LEVEL_WON = "LevelWon";
	public static string ENTER_SHOP = "EnterShop";
	public static string LEAVE_SHOP = "LeaveShop";
	public static string CLICK_BUY_ITEM = "ClickBuyItem";
	public static string BOUGHT_ITEM = "BoughtItem";
	public static string ACHIEVEMENT = "Achievement";
}
