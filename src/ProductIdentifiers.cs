/// <summary>
/// Store product ids (lower-case, no comma: ShopConfig joins them with ',') and the gift link.
/// </summary>
public class ProductIdentifiers
{
	public static string LEVELUNLOCKER = "levelunlocker";
	public static string UNLIMITEDJUMPS = "unlimitedjumps";
	public static string SEASON4 = "season4";
	public static string GIFT_THIS_APP = "http://social.example/gift";
}
