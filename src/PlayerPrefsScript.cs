/*
 * Keeps game progress and options in PlayerPrefs and answers questions about them. One instance
 * survives scene loads; on its first Awake it reads each season's level records and the options,
 * and finds the shop, achievement and analytics helpers by tag. Each season is stored under
 * "SEASON" plus its zero-based index as semicolon-separated "name,open,finished,flies,score"
 * records, and options as a five-field comma list. Unlock checks combine stored flags, caught-fly
 * thresholds and shop purchases, GetNextLevel picks the scene to load after a level, and
 * SaveActiveLevelData records a win, opens the next level and reports achievements.
 */
using UnityEngine;

public class PlayerPrefsScript : MonoBehaviour
{
	public enum ReturnCode
	{
		Error,
		Normal,
		Improved,
		FirstTime
	}

	public enum WinAnimation
	{
		Normal,
		Shrink
	}

	public class SeasonData
	{
		public int Season { get; set; }
		public LevelData[] LevelData { get; set; }
		public SeasonData()
		{

		}
	}

	public class ActiveLevelData
	{
		public string Name { get; set; }
		public int Flys { get; set; }
		public float EndTime { get; set; }
		public int StartJumps { get; set; }
		public int EndJumps { get; set; }
		public string AlternativeLevelExit { get; set; }
		public WinAnimation WinAnimation { get; set; }
		public ActiveLevelData()
		{

		}

	}

	public class LevelData
	{
		public string Name { get; set; }
		public bool Open { get; set; }
		public bool Finished { get; set; }
		public int Flys { get; set; }
		public int Score { get; set; }

		public LevelData()
		{

		}
	}

	public class OptionData
	{
		public bool Music { get; set; }
		public bool Sound { get; set; }
		public bool Touch { get; set; }
		public bool UnimitedJumps { get; set; }
		public int Language { get; set; }

		public OptionData()
		{

		}
	}

	public enum SaveSeasonMode
	{
		Normal,
		Unlock,
		Reset
	}
	
	public bool season4_shoponly = true;
	
	/// <summary>
	/// Matches the four season_N_levels arrays, which GetSeasonSize and GetSeasonLevelList map to
	/// indices 0 to 3.
	/// </summary>
	private const int SEASONS_COUNT = 4;

	public string[] season_1_levels;
	public string[] season_2_levels;
	public string[] season_3_levels;
	public string[] season_4_levels;

	/// <summary>
	/// Indexed by zero-based season: the number of caught flies that opens that season and its
	/// first level; a season past the array's end has no threshold.
	/// </summary>
	public int[] fly_count_season_unlock;

	private SeasonData[] currentSeasonDataList;
	private OptionData currentOptionData;

	/// <summary>
	/// Static, so it outlives the instance and marks that a copy is already alive.
	/// </summary>
	private static bool loaded = false;
	
	private ActiveLevelData activeLevelData;
	private ShopSystem shopSystem;
	private AchievementSystem achievementSystem;
	private FlurryUpdater flurryUpdater;

	private int outOfJumpsCounter = 0;
	private int enemyDeathCounter = 0;
	
	void Awake()
	{
		// Only the first instance survives scene loads; later copies destroy themselves, dropping
		// their tag at once so that lookups by tag do not find them before the frame's end.
		if(loaded)
		{
			gameObject.tag = "Untagged";
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			loaded = true;
		
			if(currentOptionData == null)
			{
				LoadOptionData();
			}
			
			if(currentSeasonDataList == null)
			{
				LoadAllSeasonData();
			}

			// These helpers are looked up only once, on the first Awake; if a tagged object is
			// absent then, its field stays null and the features that use it are skipped.
			GameObject shopSystemObject = GameObject.FindGameObjectWithTag("StoreKitManager");
			if(shopSystemObject != null)
			{
				shopSystem = shopSystemObject.GetComponent<ShopSystemBehavior>().shopSystem;
			}

			GameObject achievementObject = GameObject.FindGameObjectWithTag("GameCenterManager");
			if(achievementObject != null)
			{
				achievementSystem = achievementObject.GetComponent<AchievementBehavior>().achievementSystem;
			}

			GameObject flurryObject = GameObject.FindGameObjectWithTag("FlurryManager");
			if(flurryObject != null)
			{
				FlurryBehavior behavior = flurryObject.GetComponent<FlurryBehavior>();
				if(behavior != null)
				{
					flurryUpdater = behavior.updater;
				}
			}
		}
	}

	public int GetCaughtNumberOfFliesInLevel(int season, int levelIndex)
	{
		return currentSeasonDataList[season].LevelData[levelIndex].Flys;
	}

	public int GetTotalNumberOfFliesInSeason(int season)
	{
		// Counts three flies per configured level, so 12 levels give 36.
		return GetSeasonSize(season) * 3;
	}

	public int GetCaughtNumberOfFliesInSeason(int season)
	{
		int allFlies = 0;
		foreach(LevelData leveldata in currentSeasonDataList[season].LevelData)
		{
			allFlies += leveldata.Flys;
		}

		return allFlies;
	}

	public bool FinishedSeason(int season)
	{
		foreach(LevelData leveldata in currentSeasonDataList[season].LevelData)
		{
			if(leveldata.Finished == false)
			{
				return false;
			}
		}
		return true;
	}

	public int GetTotalNumberOfFlies()
	{
		int allFlies = 0;

		allFlies += season_1_levels.Length * 3;
		allFlies += season_2_levels.Length * 3;
		allFlies += season_3_levels.Length * 3;
		allFlies += season_4_levels.Length * 3;

		return allFlies;
	}

	public int GetCaughtNumberOfFlies()
	{
		int allFlies = 0;

		foreach(SeasonData seasondata in currentSeasonDataList)
		{
			foreach(LevelData leveldata in seasondata.LevelData)
			{
				allFlies += leveldata.Flys;
			}
		}

		return allFlies;
	}

	public long GetScore()
	{
		long allScore = 0;
		
		foreach(SeasonData seasondata in currentSeasonDataList)
		{
			foreach(LevelData leveldata in seasondata.LevelData)
			{
				allScore += leveldata.Score;
			}
		}
		
		return allScore;
	}

	/// <summary>
	/// Checks run in order: season 0 is always open, a shop lock beats everything else, then the
	/// unlock purchase, then the fly threshold (with a threshold of 20, season 1 opens once 20
	/// flies are caught across all seasons), then the previous season's last level being finished.
	/// </summary>
	public bool IsSeasonOpen(int season)
	{
		if(season <= 0)
		{
			return true;
		}
		if (IsSeasonLockedByShop(season))
		{
			return false;
		}
		if(shopSystem != null && shopSystem.HasPurchasedProduct(ProductIdentifiers.LEVELUNLOCKER))
		{
			return true;
		}
		if(season < fly_count_season_unlock.Length && fly_count_season_unlock[season]<=GetCaughtNumberOfFlies())
		{
			return true;
		}
		// Falls back to whether the previous season's last level is finished.
		if(season < currentSeasonDataList.Length)
		{
			LevelData[] levelList = currentSeasonDataList[season-1].LevelData;
			return levelList[levelList.Length-1].Finished;
		}
		// Seasons at or past the loaded count are never open.
		return false;
	}

	public int GetFlysForSeasonUnlock(int season)
	{
		if(season < fly_count_season_unlock.Length)
		{
			return fly_count_season_unlock[season];
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Does not consult the shop lock; IsSeasonOpen handles that for the whole season.
	/// </summary>
	public bool IsLevelOpen(int season, int levelIndex)
	{
		return currentSeasonDataList[season].LevelData[levelIndex].Open
			|| IsLevelOpenByFlyCount(season, levelIndex)
			|| (shopSystem != null && shopSystem.HasPurchasedProduct(ProductIdentifiers.LEVELUNLOCKER));
	}
	
	private bool IsLevelOpenByFlyCount(int season, int levelIndex)
	{
		// Only the first level of a season opens by flies, and only when the season has a
		// threshold.
		if(levelIndex == 0 && season < fly_count_season_unlock.Length && fly_count_season_unlock[season]<=GetCaughtNumberOfFlies())
		{
			return true;
		}
		return false;
	}

	public bool IsSeasonLockedByShop(int season)
	{
		// The fourth season (index 3) needs the SEASON4 purchase when season4_shoponly is set;
		// without a shop system it stays locked.
		if (season4_shoponly && season == 3)
		{
			if (shopSystem == null || !shopSystem.HasPurchasedProduct(ProductIdentifiers.SEASON4))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the entry at levelIndex itself from the season's configured list, not the one after
	/// it.
	/// </summary>
	public string GetNextLevel(int season, int levelIndex)
	{
		string[] levellist = GetSeasonLevelList(season);

		return levellist[levelIndex];
	}

	public int GetSeason(string levelName)
	{
		// Reads the single digit after the first underscore, so "Season_2_Level_5" gives season
		// index 1; only seasons 1 to 9 parse.
		return (int.Parse(levelName.Substring(levelName.IndexOf('_')+1,1)) - 1);
	}

	public int GetLevel(string levelName)
	{
		// Reads the one-based level number after the last underscore, so "Season_1_Level_2" gives 1.
		return (int.Parse(levelName.Substring(levelName.LastIndexOf('_')+1)) - 1);
	}

	public string GetNextLevel(string levelName, out bool showLoadingScreen)
	{
		// True by default; it only turns false when the level is the last of its season.
		showLoadingScreen = true;

		int season = GetSeason(levelName);
		string[] levellist = GetSeasonLevelList(season);
		
		if(levellist!=null)
		{
			int levelIndex = 0;
			// If the name is not found, levelIndex ends equal to the list length, neither branch
			// below matches, and the method returns "MainMenu".
			for(levelIndex=0;levelIndex<levellist.Length;levelIndex++)
			{
				if(levellist[levelIndex]==levelName)
				{
					break;
				}
			}

			if((levelIndex+1) < levellist.Length)
			{
				return levellist[levelIndex+1];
			}
			else if(levelIndex == levellist.Length-1)
			{
				showLoadingScreen = false;

				// last level
				if (IsSeasonLockedByShop(season + 1))
				{
					// no access to the next season, go to shop
					return "ShopMenu";
				}

				levellist = GetSeasonLevelList(season+1);
				if(levellist!=null)
				{
					// next season exists, show its story
					return "Season_"+(season+2)+"_Story";
				}
				else
				{
					// play main theme, because we do not know what theme should we use for finish screen
					GameObject themeHandler = GameObject.FindGameObjectWithTag("AudioTheme");
					if(themeHandler != null)
					{
						AudioThemeScript script = themeHandler.GetComponent<AudioThemeScript>();
						script.PlayMainTheme();
					}
					
					return "Finish_Screen";
				}
			}
		}

		// Also reached when the season digit maps to no configured list.
		return "MainMenu";
	}

	public void ResetOutOfJumpsCounter()
	{
		outOfJumpsCounter = 0;
	}

	public void IncrementOutOfJumpsCounter()
	{
		outOfJumpsCounter++;
	}

	public int GetOutOfJumpsCounter()
	{
		return outOfJumpsCounter;
	}
	
	public void ResetEnemyDeathCounter()
	{
		enemyDeathCounter = 0;
	}
	
	public void IncrementEnemyDeathCounter()
	{
		enemyDeathCounter++;
	}
	
	public int GetEnemyDeathsCounter()
	{
		return enemyDeathCounter;
	}

	public void SetActiveLevelData(ActiveLevelData newLevelData)
	{
		activeLevelData = newLevelData;
	}

	public ActiveLevelData GetActiveLevelData()
	{
		return activeLevelData;
	}
	
	/// <summary>
	/// Keeps the best flies and score per level and returns FirstTime on a first finish (even if
	/// values also rose), Improved when only values rose, and Normal otherwise or when the level
	/// name is unknown. Analytics logging reads activeLevelData, so SetActiveLevelData must have
	/// been called when that helper exists.
	/// </summary>
	public ReturnCode SaveActiveLevelData(string levelName, int flys, int score)
	{
		ReturnCode return_code = ReturnCode.Normal;

		int season = int.Parse(levelName.Substring(levelName.IndexOf('_')+1,1)) - 1;
		LevelData leveldata = GetLevelData(season, levelName);
		if(leveldata != null)
		{
			if(leveldata.Flys < flys)
			{
				leveldata.Flys = flys;
				return_code = ReturnCode.Improved;
			}

			if(leveldata.Score < score)
			{
				leveldata.Score = score;
				return_code = ReturnCode.Improved;
			}

			if(leveldata.Finished == false)
			{
				leveldata.Finished = true;
				// The level after the last one of a season is the first level of the next season,
				// which is why the next season is saved below as well.
				LevelData nextleveldata = GetNextLevelData(season, leveldata);
				if(nextleveldata != null)
				{
					nextleveldata.Open = true;
				}
				if(achievementSystem != null)
				{
					achievementSystem.AddAchievementProgressElement(Achievement.EXIT);
				}
				return_code = ReturnCode.FirstTime;
			}
		}

		// PlayerPrefs is written only when something changed.
		if(return_code == ReturnCode.FirstTime || return_code == ReturnCode.Improved)
		{
			// level completed: save, with the next season whose first level may have opened
			SaveSeasonData(season);
			if(season + 1 < currentSeasonDataList.Length)
			{
				SaveSeasonData(season + 1);
			}
			CheckGameCenter(season);
		}

		if(flurryUpdater != null)
		{
			flurryUpdater.LogLevelSuccessEvent(activeLevelData.Name, flys, score);
		}

		return return_code;
	}

	/// <summary>
	/// Like SaveActiveLevelData, this reads activeLevelData's name, so the active level must be set
	/// when the analytics helper exists.
	/// </summary>
	public void LostCurrentLevel()
	{
		if(flurryUpdater != null)
		{
			flurryUpdater.LogLevelEvent(FlurryEvent.LEVEL_LOST, activeLevelData.Name);
		}
	}

	private void CheckGameCenter(int season)
	{
		if (achievementSystem != null)
		{
			// Sends the total score summed over all levels, not just this season's.
			achievementSystem.ReportScore(GetScore());

			if(FinishedSeason(season))
			{
				switch(season)
				{
				case 0:
					achievementSystem.AddAchievementProgressElement(Achievement.TOURIST);
					break;
				case 1:
					achievementSystem.AddAchievementProgressElement(Achievement.TRAVELLER);
					break;
				case 2:
					achievementSystem.AddAchievementProgressElement(Achievement.VOYAGER);
					break;
				case 3:
					achievementSystem.AddAchievementProgressElement(Achievement.GLOBETROTTER);
					break;
				}
			}
			// Equal only when every level of the season holds three caught flies, matching the
			// three-per-level total.
			if (GetTotalNumberOfFliesInSeason(season) == GetCaughtNumberOfFliesInSeason(season))
			{
				switch(season)
				{
				case 0:
					achievementSystem.AddAchievementProgressElement(Achievement.TRAINEE);
					break;
				case 1:
					achievementSystem.AddAchievementProgressElement(Achievement.GIFTED);
					break;
				case 2:
					achievementSystem.AddAchievementProgressElement(Achievement.EXERCISED);
					break;
				case 3:
					achievementSystem.AddAchievementProgressElement(Achievement.PERFECT);
					break;
				}
			}
			achievementSystem.UpdateAchievementsToGameCenterWithoutWaiting();
		}
	}

	/// <summary>
	/// Writes one season in the same record format LoadAllSeasonData reads, for example
	/// "Season_1_Level_1,1,1,3,1200;Season_1_Level_2,1,0,0,0".
	/// </summary>
	private void SaveSeasonData(int season)
	{
		string result = "";
		foreach(LevelData leveldata in currentSeasonDataList[season].LevelData)
		{
			if(result!="")
			{
				result += ";";
			}
			result += leveldata.Name+","+(leveldata.Open?"1":"0")+","+(leveldata.Finished?"1":"0")+","+leveldata.Flys.ToString()+","+leveldata.Score.ToString();
		}

		PlayerPrefs.SetString("SEASON"+currentSeasonDataList[season].Season, result);
	}

	private void LoadAllSeasonData()
	{
		currentSeasonDataList = new SeasonData[SEASONS_COUNT];
		for(int i=0;i<SEASONS_COUNT;i++)
		{
			// The configured level list decides how many records are kept, whatever count is
			// stored.
			int size = GetSeasonSize(i);

			currentSeasonDataList[i] = new SeasonData();
			currentSeasonDataList[i].Season = i;
			currentSeasonDataList[i].LevelData = new LevelData[size];

			int levelIndex = 0;

			// Stored levels beyond the current list (removed in an update) are dropped; fewer levels
			// are padded below.
			string[] season_list = PlayerPrefs.GetString("SEASON"+i, GetDefaultSeasonData(i, size)).Split(';');
			foreach(string level_element in season_list)
			{
				if(levelIndex == size)
				{
					break;
				}

				string[] level_data = level_element.Split(',');
				LevelData leveldata = new LevelData();
							
				leveldata.Name = level_data[0];
				// Only "1" reads as true; any other text gives false.
				leveldata.Open = level_data[1].Equals("1");
				leveldata.Finished = level_data[2].Equals("1");
				leveldata.Flys = int.Parse(level_data[3]);
				leveldata.Score = int.Parse(level_data[4]);

				currentSeasonDataList[i].LevelData[levelIndex] = leveldata;
				
				levelIndex++;
			}

			// if level count has changed fill the structure with default data
			if(levelIndex < size)
			{
				// Padded levels get their names from the configured list and start closed, even
				// when the stored level before them is finished.
				string[] levellist = GetSeasonLevelList(i);

				for(int level=levelIndex;level<size;level++)
				{
					LevelData leveldata = new LevelData();
					leveldata.Name = levellist[level];
					leveldata.Open = false;
					leveldata.Finished = false;
					leveldata.Flys = 0;
					leveldata.Score = 0;

					currentSeasonDataList[i].LevelData[level] = leveldata;
				}
			}		
		}
	}

	/// <summary>
	/// Normal writes records as they are; Unlock marks every level open in memory and on disk;
	/// Reset clears all flags and values, leaving only the first level of season 0 open.
	/// </summary>
	public void SaveAllSeasonData(SaveSeasonMode saveMode)
	{
		foreach(SeasonData seasondata in currentSeasonDataList)
		{
			bool first_level = true;

			string result = "";
			foreach(LevelData leveldata in seasondata.LevelData)
			{
				if(!first_level)
				{
					result += ";";
				}
				switch(saveMode)
				{
				case SaveSeasonMode.Normal:
					result += leveldata.Name+","+(leveldata.Open?"1":"0")+","+(leveldata.Finished?"1":"0")+","+leveldata.Flys.ToString()+","+leveldata.Score.ToString();
					break;
				case SaveSeasonMode.Unlock:
					leveldata.Open = true;
					result += leveldata.Name+",1,"+(leveldata.Finished?"1":"0")+","+leveldata.Flys.ToString()+","+leveldata.Score.ToString();
					break;
				case SaveSeasonMode.Reset:
					// first_level is true only for the season's first record, so this opens just
					// that one level of season 0.
					if(seasondata.Season == 0 && first_level != false)
					{
						leveldata.Open = true;
						result +=leveldata.Name+",1,0,0,0";
					}
					else
					{
						leveldata.Open = false;
						result +=leveldata.Name+",0,0,0,0";
					}
					leveldata.Finished = false;
					leveldata.Score = 0;
					leveldata.Flys = 0;
					break;
				}
				first_level = false;
			}

			PlayerPrefs.SetString("SEASON"+seasondata.Season, result);
		}
	}

	/// <summary>
	/// Builds what a never-saved season looks like: for season 0 with levels A and B it gives
	/// "A,1,0,0,0;B,0,0,0,0"; other seasons start with every level closed, and without a level list
	/// the titles are index numbers.
	/// </summary>
	private string GetDefaultSeasonData(int season, int size)
	{
		string[] seasonlist = GetSeasonLevelList(season);
		string result = "";

		for(int i=0;i<size;i++)
		{
			string title = i.ToString();

			if(seasonlist != null)
			{
				title = seasonlist[i];
			}

			if(i==0)
			{
				if(season == 0)
				{
					result += title+",1,0,0,0";
				}
				else
				{
					result += title+",0,0,0,0";
				}
			}
			else
			{
				result += ";"+title+",0,0,0,0";
			}
		}
		
		return result;
	}

	/// <summary>
	/// Matches the stored names and returns null when none matches, which makes SaveActiveLevelData
	/// change nothing.
	/// </summary>
	private LevelData GetLevelData(int season, string levelName)
	{
		foreach(LevelData leveldata in currentSeasonDataList[season].LevelData)
		{
			if(leveldata.Name == levelName)
			{
				return leveldata;
			}
		}

		return null;
	}

	/// <summary>
	/// Finds leveldata by reference and returns the record after it, or the next season's first
	/// record when it is a season's last; returns null when it is not found or is the last level of
	/// the last season.
	/// </summary>
	private LevelData GetNextLevelData(int season, LevelData leveldata)
	{
		bool nextLevel = false;
		
		foreach(LevelData nextleveldata in currentSeasonDataList[season].LevelData)
		{
			if(nextLevel)
			{
				return nextleveldata;
			}
			if(nextleveldata == leveldata)
			{
				nextLevel = true;
			}
		}

		if(nextLevel && (season+1) < currentSeasonDataList.Length)
		{
			return currentSeasonDataList[season+1].LevelData[0];
		}

		return null;
	}

	private int GetSeasonSize(int season)
	{
		switch(season)
		{
		case 0:
			return season_1_levels.Length;
		case 1:
			return season_2_levels.Length;
		case 2:
			return season_3_levels.Length;
		case 3:
			return season_4_levels.Length;
		}

		return 0;
	}

	private string[] GetSeasonLevelList(int season)
	{
		switch(season)
		{
		case 0:
			return season_1_levels;
		case 1:
			return season_2_levels;
		case 2:
			return season_3_levels;
		case 3:
			return season_4_levels;
		}
		
		return null;
	}

	private void LoadOptionData()
	{
		// Without saved options, music, sound, touch and unlimited jumps all start on and the
		// language is the system language's enum number.
		string[] data = PlayerPrefs.GetString("OPTIONS", "1,1,1,1,"+((int)Application.systemLanguage)).Split(',');

		OptionData option_data_temp = new OptionData();

		option_data_temp.Music = data[0].Equals("1");
		option_data_temp.Sound = data[1].Equals("1");
		option_data_temp.Touch = data[2].Equals("1");
		option_data_temp.UnimitedJumps = data[3].Equals("1");
		// Stays 1 when the saved string has a field count other than five.
		option_data_temp.Language = 1;

		if(data.Length == 5)
		{
			option_data_temp.Language = int.Parse(data[4]);
		}

		currentOptionData = option_data_temp;
	}

	/// <summary>
	/// Returns the stored instance itself, so a caller can change its fields and persist them with
	/// SaveOptionData.
	/// </summary>
	public OptionData GetOptionData()
	{
		return currentOptionData;
	}

	public void SaveOptionData()
	{
		// Writes the same five fields in the same order LoadOptionData reads them.
		PlayerPrefs.SetString("OPTIONS", (currentOptionData.Music?"1":"0")+","+(currentOptionData.Sound?"1":"0")+","+(currentOptionData.Touch?"1":"0")+","+(currentOptionData.UnimitedJumps?"1":"0")+","+currentOptionData.Language);
	}
}
