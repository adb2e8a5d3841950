/*
 * Builds a fixed lookup table that maps each Achievement constant to an AchievementData record,
 * filled entirely in the constructor so a new instance is complete as soon as it exists. Each
 * record is built from a large integer, the key itself, 0, a per-achievement number and a PNG file
 * name. Because the class derives from Dictionary, callers read entries through the normal
 * indexer, TryGetValue or enumeration, and there is no separate load step. Every instance builds
 * its own copy of the table, so changes made to one instance stay local to it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inheriting from Dictionary rather than wrapping it exposes every mutating member too, so callers
/// can still add, replace or remove entries after construction.
/// </summary>
public class AchievementConfig : Dictionary<string, AchievementData>
{
	/// <summary>
	/// Each entry uses Add, which throws ArgumentException on a duplicate key, so two Achievement
	/// constants with the same string value would make construction fail.
	/// </summary>
	public AchievementConfig()
	{
		// Argument order as used in every entry: a large integer, the same constant used as the
		// dictionary key, 0, a number, then the image file name. For LONGSLIDER those are 1659012,
		// LONGSLIDER, 0, 50 and its PNG. The third argument is 0 in every entry here.
		this.Add (Achievement.LONGSLIDER, new AchievementData (1659012, Achievement.LONGSLIDER, 0, 50, "01_Achievements_Longslider_01.png"));
		this.Add (Achievement.SHORTCUT, new AchievementData (1659032, Achievement.SHORTCUT, 0, 10, "02_Achievements_Shortcut_Spezi_01.png"));
		this.Add (Achievement.FEATHER, new AchievementData (1659042, Achievement.FEATHER, 0, 30, "03_Achievements_Light_as_a_Feather_01.png"));
		this.Add (Achievement.POWER, new AchievementData (1659052, Achievement.POWER, 0, 30, "04_Achievements_Broadjump_01.png"));
		this.Add (Achievement.DWARF, new AchievementData (1659062, Achievement.DWARF, 0, 30, "05_Achievements_Dwarfer_01.png"));
		this.Add (Achievement.HUNGRY, new AchievementData (1659072, Achievement.HUNGRY, 0, 500, "06_Achievements_HungryGuy_01.png"));
		this.Add (Achievement.PUNCH, new AchievementData (1659082, Achievement.PUNCH, 0, 150, "07_Achievements_Punchingball_01.png"));
		this.Add (Achievement.EXIT, new AchievementData (1659092, Achievement.EXIT, 0, 80, "08_Achievements_Exit_Found_01.png"));
		this.Add (Achievement.JUMPER, new AchievementData (1659102, Achievement.JUMPER, 0, 1000, "09_Achievements_Jumper_01.png"));
		// From here through PERFECT the fourth argument is 1, while the surrounding entries use
		// larger values such as 10, 500 or 1000.
		this.Add (Achievement.TOURIST, new AchievementData (1659112, Achievement.TOURIST, 0, 1, "10_Achievements_Traveller_01.png"));
		this.Add (Achievement.TRAVELLER, new AchievementData (1659132, Achievement.TRAVELLER, 0, 1, "11_Achievements_Traveller_02.png"));
		this.Add (Achievement.VOYAGER, new AchievementData (1659142, Achievement.VOYAGER, 0, 1, "12_Achievements_Traveller_03.png"));
		this.Add (Achievement.GLOBETROTTER, new AchievementData (1659152, Achievement.GLOBETROTTER, 0, 1, "13_Achievements_Traveller_04.png"));
		this.Add (Achievement.TRAINEE, new AchievementData (1659162, Achievement.TRAINEE, 0, 1, "14_Achievements_Perfect_01.png"));
		this.Add (Achievement.GIFTED, new AchievementData (1659172, Achievement.GIFTED, 0, 1, "15_Achievements_Perfect_02.png"));
		this.Add (Achievement.EXERCISED, new AchievementData (1659182, Achievement.EXERCISED, 0, 1, "16_Achievements_Perfect_03.png"));
		this.Add (Achievement.PERFECT, new AchievementData (1659192, Achievement.PERFECT, 0, 1, "17_Achievements_Perfect_04.png"));
		this.Add (Achievement.RATKILLER, new AchievementData (1659202, Achievement.RATKILLER, 0, 10, "18_Achievements_Ratkiller_01.png"));
		this.Add (Achievement.SPIDERKILLER, new AchievementData (1659222, Achievement.SPIDERKILLER, 0, 20, "19_Achievements_Spiderkiller_01.png"));
		this.Add (Achievement.FOOD, new AchievementData (1659232, Achievement.FOOD, 0, 20, "20_Achievements_Rats_Delight_01.png"));
		this.Add (Achievement.DELIGHT, new AchievementData (1659242, Achievement.DELIGHT, 0, 20, "21_Achievements_Spiders_Delight_01.png"));
		this.Add (Achievement.PEFORATED, new AchievementData (1659262, Achievement.PEFORATED, 0, 100, "22_Achievements_PeforatedButt_01.png"));
		this.Add (Achievement.POISON, new AchievementData (1659272, Achievement.POISON, 0, 100, "23_Achievements_PoisonJunkie_01.png"));
		this.Add (Achievement.ELECTRICITY, new AchievementData (1659282, Achievement.ELECTRICITY, 0, 100, "24_Achievements_ElectricJunkie_01.png"));
		this.Add (Achievement.DOWNWARDS, new AchievementData (1659292, Achievement.DOWNWARDS, 0, 100, "25_Achievements_Longest_Fall_01.png"));
		this.Add (Achievement.CROSSER, new AchievementData (1659302, Achievement.CROSSER, 0, 30, "26_Achievements_PortalGuy_01.png"));
		// ENEMY_1, ENEMY_2 and ENEMY_3 are separate keys whose file names differ only in the
		// numeric prefix.
		this.Add (Achievement.ENEMY_1, new AchievementData (1659322, Achievement.ENEMY_1, 0, 1, "27_Achievements_Know_Your_Enemy_01.png"));
		this.Add (Achievement.MUNCHIES, new AchievementData (1659342, Achievement.MUNCHIES, 0, 80, "29_Achievements_Munchie_Man_01.png"));
		this.Add (Achievement.STORMY, new AchievementData (1659352, Achievement.STORMY, 0, 30, "30_Achievements_StormyTimes_01.png"));
		this.Add (Achievement.ENEMY_2, new AchievementData (1659372, Achievement.ENEMY_2, 0, 1, "31_Achievements_Know_Your_Enemy_01.png"));
		this.Add (Achievement.ENEMY_3, new AchievementData (1659392, Achievement.ENEMY_3, 0, 1, "32_Achievements_Know_Your_Enemy_01.png"));
		// CRUSH is the last entry, so the table ends with 32 Add calls in total.
		this.Add (Achievement.CRUSH, new AchievementData (1659402, Achievement.CRUSH, 0, 100, "33_Achievements_Woodelouse_Crusher_01.png"));
	}
}
