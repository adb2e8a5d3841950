/*
 * Holds the string keys for the game's achievements, each made of one shared prefix and an
 * upper-case name. Callers hand one of these keys to the achievement system, as
 * AchievementAddButtonScript does through AddAchievementProgressElement. The fields are static but
 * not readonly, so any code could reassign them at run time.
 */
using UnityEngine;

public class Achievement 
{
	// achievements
	public static string LONGSLIDER 	= "HOPPINGHERBERT_LONGSLIDER";
	public static string SHORTCUT		= "HOPPINGHERBERT_SHORTCUT";
	public static string FEATHER 		= "HOPPINGHERBERT_FEATHER";
	public static string POWER 			= "HOPPINGHERBERT_POWER";
	public static string DWARF 			= "HOPPINGHERBERT_DWARF";
	public static string HUNGRY 		= "HOPPINGHERBERT_HUNGRY";
	public static string PUNCH 			= "HOPPINGHERBERT_PUNCH";
	public static string EXIT 			= "HOPPINGHERBERT_EXIT";
	public static string JUMPER 		= "HOPPINGHERBERT_JUMPER";
	public static string TOURIST 		= "HOPPINGHERBERT_TOURIST";
	public static string TRAVELLER 		= "HOPPINGHERBERT_TRAVELLER";
	public static string VOYAGER 		= "HOPPINGHERBERT_VOYAGER";
	public static string GLOBETROTTER 	= "HOPPINGHERBERT_GLOBETROTTER";
	public static string TRAINEE 		= "HOPPINGHERBERT_TRAINEE";
	public static string GIFTED 		= "HOPPINGHERBERT_GIFTED";
	public static string EXERCISED 		= "HOPPINGHERBERT_EXERCISED";
	public static string PERFECT 		= "HOPPINGHERBERT_PERFECT";
	public static string RATKILLER 		= "HOPPINGHERBERT_RATKILLER";
	public static string SPIDERKILLER 	= "HOPPINGHERBERT_SPIDERKILLER";
	public static string FOOD 			= "HOPPINGHERBERT_FOOD";
	public static string DELIGHT 		= "HOPPINGHERBERT_DELIGHT";
	public static string PEFORATED 		= "HOPPINGHERBERT_PEFORATED";
	public static string POISON 		= "HOPPINGHERBERT_POISON";
	public static string ELECTRICITY 	= "HOPPINGHERBERT_ELECTRICITY";
	public static string DOWNWARDS 		= "HOPPINGHERBERT_DOWNWARDS";
	public static string CROSSER	 	= "HOPPINGHERBERT_CROSSER";
	/// <summary>
	/// AchievementAddButtonScript maps its Scientist, Wife and Child choices to ENEMY_1, ENEMY_2
	/// and ENEMY_3 in that order, so changing these three keys changes which achievement each
	/// button advances.
	/// </summary>
	public static string ENEMY_1	 	= "HOPPINGHERBERT_ENEMY_1";
	public static string MUNCHIES	 	= "HOPPINGHERBERT_MUNCHIES";
	public static string STORMY		 	= "HOPPINGHERBERT_STORMY";
	public static string ENEMY_2	 	= "HOPPINGHERBERT_ENEMY_2";
	public static string ENEMY_3	 	= "HOPPINGHERBERT_ENEMY_3";
	public static string CRUSH	 		= "HOPPINGHERBERT_CRUSH";
}
