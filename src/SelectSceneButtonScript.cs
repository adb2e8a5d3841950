using UnityEngine;
using System;

/// <summary>
/// Loads a scene when both press and release hit this button's collider. Season and level selection
/// buttons also show lock, shop and fly-count state.
/// </summary>
internal class SelectSceneButtonScript : MonoBehaviour {
	
	public string toScene;
	public enum ButtonType {
		Normal,
		Back,
		LevelSelection,
		SeasonSelection,
		LevelReset,
		BackToLevelSelection,
		Replay,
		Next,
		ShopMenu,
		ShopBack
	};
	public ButtonType buttonType = ButtonType.Normal;
	public enum MusicType {
		DontCare,
		Main,
		Menu,
		Stop
	};
	public MusicType musicType = MusicType.DontCare;
	public Camera viewCamera;
	
	public bool isSquareButton;
	
	public AudioSource lockedSound;
	
	public bool showLoadingScreen = true;
	
	private const string BUTTON_ON = "UI_Menu_Button_Default_ON_01";
	private const string BUTTON_OFF = "UI_Menu_Button_Default_OFF_01";
	
	private const string BACK_BUTTON_ON = "UI_Menu_Button_Back_ON_01";
	private const string BACK_BUTTON_OFF = "UI_Menu_Button_Back_OFF_01";
	
	private const string BACK_SQUARE_ON = "Button_Square_ON_01";
	private const string BACK_SQUARE_OFF = "Button_Square_OFF_01";
	
	public Vector3 scaleDownButton = new Vector3(.9f, .9f, 1f);
	
	private Vector3 savedScaleButton;
	
	private bool wasDown;
	
	private tk2dSprite sprite;
	
	/// <summary>
	/// -1 means no number was parsed. It is still passed on as the loading screen's season index.
	/// </summary>
	private int season = -1;
	private int level = -1;
	
	private bool isClosed;
	
	private AudioSource clickSound;
	
	private AudioThemeScript audioThemeScript;
	private PlayerPrefsScript playerPrefsScript;
	private LoadingScreenScript loadingScreenScript;
	private LoadingBarScript loadingBarScript;
	private FlurryUpdater flurryUpdater;

	// Use this for initialization
	void Start () 
	{
		// for click sound
		clickSound = GetComponent<AudioSource>();
		
		sprite = GetComponent<tk2dSprite>();
		
		savedScaleButton = transform.localScale;
		
		GameObject playerPrefsObject = GameObject.FindGameObjectWithTag("PlayerPrefs");
		if (playerPrefsObject != null)
		{
			playerPrefsScript = playerPrefsObject.GetComponent<PlayerPrefsScript>();
		}
		
		GameObject loadingScreenObject = GameObject.FindGameObjectWithTag("LoadingScreen");
		if (loadingScreenObject != null)
		{
			loadingScreenScript = loadingScreenObject.GetComponent<LoadingScreenScript>();
		}
		
		GameObject loadingBarObject = GameObject.FindGameObjectWithTag("LoadingBar");
		if (loadingBarObject != null)
		{
			loadingBarScript = loadingBarObject.GetComponent<LoadingBarScript>();
		}
		
		// find audio theme
		GameObject audioThemeObject = GameObject.FindGameObjectWithTag("AudioTheme");
		if (audioThemeObject != null)
		{
			audioThemeScript = audioThemeObject.GetComponent<AudioThemeScript>();
		}
		
		// find Flurry Updater
		GameObject flurryManager = GameObject.FindGameObjectWithTag("FlurryManager");
		if (flurryManager != null)
		{
			FlurryBehavior flurryBehavior = flurryManager.GetComponent<FlurryBehavior>();
			if (flurryBehavior != null)
			{
				flurryUpdater = flurryBehavior.updater;
			}
		}
		
		switch (buttonType)
		{
			case ButtonType.SeasonSelection:
				// set the season number from the game object name
				season = Int32.Parse(name.Substring(name.IndexOf('_') + 1, 1)) - 1;
			
				// check if season is locked by shop
				if (playerPrefsScript != null && playerPrefsScript.IsSeasonLockedByShop(season))
				{
					// A shop lock takes precedence: the button leads to the shop instead of being
					// closed.
					toScene = "ShopMenu";
					
					SetSpriteVisible("Shop", true);
				}
				// if season is open which means flys have been collected and next season can be unlocked
				else if(season > 0 && playerPrefsScript != null && !playerPrefsScript.IsSeasonOpen(season))
				{
					// this level is closed (go on putting flys in my mouth)
					isClosed = true;
				
					// display lock
					SetSpriteVisible("Lock", true);
					// display fly coin
					SetSpriteVisible("FlyCoin", true);
					// set needed flys
					SetTextMesh("FlyCountText", playerPrefsScript.GetFlysForSeasonUnlock(season).ToString("###0"));
				}
				break;
			case ButtonType.LevelSelection:
				// set the season number from the parent game object name
				season = Int32.Parse(transform.parent.name.Substring(transform.parent.name.IndexOf('_') + 1, 2)) - 1;
			
				// set the level number from the game object name
				level = Int32.Parse(name.Substring(name.IndexOf('_') + 1, 2)) - 1;
			
				// send this level is open (go on putting flys in my mouth)
				if (playerPrefsScript != null && playerPrefsScript.IsLevelOpen(season, level))
				{
					// A toScene set in the Inspector wins over the level order.
					if (string.IsNullOrEmpty(toScene))
					{
						toScene = playerPrefsScript.GetNextLevel(season, level);
					}

					// display collected flys
					SetFlies();
				}
				else
				{
					// this level is closed (go on putting flys in my mouth)
					isClosed = true;
				
					// display lock
					SetSpriteVisible("Lock", true);
				}
				break;
			default:
				break;
		}
	}
	
	private void SetTextMesh(string textMeshName, string text)
	{
		Transform textMesh = transform.Find(textMeshName);
		
		if (textMesh != null)
		{
			tk2dTextMesh textMeshText = textMesh.GetComponent<tk2dTextMesh>();
			textMeshText.text = text;
			textMeshText.Commit();
			textMesh.GetComponent<MeshRenderer>().enabled = true;
		}
	}
  
	private void SetSpriteVisible(string spriteName, bool isEnabled)
	{
		Transform sprite = transform.Find(spriteName);
	
		if (sprite != null)
		{
			sprite.GetComponent<MeshRenderer>().enabled = isEnabled;
		}
	}
  
	private void SetFlies()
	{
		// Flies show only for counts 1 to 3; any other count leaves them hidden.
		int noOfFlies = playerPrefsScript.GetCaughtNumberOfFliesInLevel(season, level);
	
		switch (noOfFlies)
		{
			case 1:
				SetSpriteVisible("Fly1", true);
				break;
			case 2:
				SetSpriteVisible("Fly1", true);
				SetSpriteVisible("Fly2", true);
				break;
			case 3:
				SetSpriteVisible("Fly1", true);
				SetSpriteVisible("Fly2", true);
				SetSpriteVisible("Fly3", true);
				break;
			default:
				// noop
				break;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// We can only work with this button type
		if (buttonType != ButtonType.SeasonSelection && buttonType != ButtonType.LevelSelection && isClosed)
		{
			return;
		}
		
		// Platform switch
		if(Application.platform == RuntimePlatform.Android 
			|| Application.platform == RuntimePlatform.IPhonePlayer 
			) // touch support
		{
			// All touches share one wasDown flag, so a press by one finger and a release by
			// another, both on the button, still load the scene.
			for(int i = 0; i < Input.touchCount; i++)				// check every touch event
			{
				Touch touch = Input.GetTouch(i);
				switch (touch.phase) 
				{
					// save the "down" state
					case TouchPhase.Began:
					{
						SafeHitInfo(touch.position);
						break;
					}
					// if "down" and "up" => load scene
					case TouchPhase.Ended:
					{
						LoadScene(touch.position);
						break;
					}
					// A cancelled touch restores the idle look and clears the pressed state
					// without loading.
					case TouchPhase.Canceled:
					{
						ResetButton();
						break;
					}
				}
			}
		}
		else // for debugging only
		{
			if(Input.GetMouseButtonDown(0))
			{
				SafeHitInfo(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				LoadScene(Input.mousePosition);
			}
		}
	}
	
	private void LoadScene(Vector3 position)
	{
		// The press must have landed on this button first; a release that started elsewhere is
		// ignored.
		if (wasDown)
		{
			Ray ray = GetViewCamera().ScreenPointToRay(position);
			RaycastHit hit;
			
			if (collider.Raycast(ray, out hit, 1e8f))
			{
				// if closed -> no load
				if (isClosed)
				{
					// play locked sound
					if (lockedSound != null)
					{
						lockedSound.Play();
					}
					
					// reset button (no load scene here, so we have to call it manually)
					ResetButton();
					return;
				}
				
				// sound
				if (clickSound != null)
				{
					if (!clickSound.isPlaying)
					{
						clickSound.Play();
					}
				}
				
				// select level
				HandleButtonType();
				
				// play audio
				HandleAudioType();
				
				// set time scale back
				Time.timeScale = 1f;
			}
			else
			{
				// reset button
				ResetButton();
			}
		}
	}
	
	private void HandleButtonType()
	{
		switch (buttonType)
		{
			case ButtonType.LevelSelection:
				LoadScene(toScene, season, true);
				break;
			case ButtonType.Replay:
				// get name
				string replayLevel = null;
				if (playerPrefsScript != null)
				{
					replayLevel = playerPrefsScript.GetActiveLevelData().Name;
				}
				else
				{
					replayLevel = Application.loadedLevelName;
				}
				// get season
				season = Int32.Parse(replayLevel.Substring(replayLevel.IndexOf('_') + 1, 1)) - 1;
				// load
				LoadScene(replayLevel, season, true);
				break;
			case ButtonType.Next:
				if (playerPrefsScript != null)
				{
					PlayerPrefsScript.ActiveLevelData activeLevelData = playerPrefsScript.GetActiveLevelData();
					if (activeLevelData != null)
					{
						// if we have an alternative exit (the witness), we do not use the level order
						if (!string.IsNullOrEmpty(activeLevelData.AlternativeLevelExit))
						{
							LoadScene(activeLevelData.AlternativeLevelExit, playerPrefsScript.GetSeason(activeLevelData.Name), true);
							return;
						}
						
						// set variable for loading screen
						string nextLevel = playerPrefsScript.GetNextLevel(activeLevelData.Name, out showLoadingScreen);
						
						LoadScene(nextLevel, playerPrefsScript.GetSeason(activeLevelData.Name), true);
					}
				}
				break;
			case ButtonType.BackToLevelSelection:
				// get name "Season_1_Level_15"
				string seasonName = Application.loadedLevelName;
				if (playerPrefsScript != null)
				{
					PlayerPrefsScript.ActiveLevelData activeLevelData = playerPrefsScript.GetActiveLevelData();
					if (activeLevelData != null)
					{
						seasonName = activeLevelData.Name;
						
						// reset active level data
						playerPrefsScript.SetActiveLevelData(null);
					}
				}
				// get season "1" in "Season_1"
				string seasonNumber = seasonName.Substring(seasonName.IndexOf('_') + 1, 1);
				
				// Season_<number>_Level_Selection
				LoadScene("Season_" + seasonNumber + "_Level_Selection", Int32.Parse(seasonNumber) - 1, false);
				break;
			case ButtonType.LevelReset:
				if (flurryUpdater != null)
				{
					flurryUpdater.LogLevelEvent(FlurryEvent.LEVEL_RESET, Application.loadedLevelName);
				}
				// Reloads the current scene directly, with no loading bar, loading screen or enter
				// event.
				Application.LoadLevel(Application.loadedLevel);
				break;
			case ButtonType.ShopMenu:
				if (flurryUpdater != null)
				{
					flurryUpdater.LogShopEvent(FlurryEvent.ENTER_SHOP);
				}
				// Shop has no loding screen
				LoadScene(toScene, season, false);
				break;
			case ButtonType.ShopBack:
				if (flurryUpdater != null)
				{
					flurryUpdater.LogShopEvent(FlurryEvent.LEAVE_SHOP);
				}
				// Shop has no loding screen
				LoadScene(toScene, season, false);
				break;
			default:
				// Back to Start_Screen, Main_Menu, Level and Season selection
				LoadScene(toScene, season, false);
				break;
		}
	}
	
	private void HandleAudioType()
	{
		if (audioThemeScript != null)
		{
			switch (musicType)
			{
				case MusicType.Main:
					audioThemeScript.PlayMainTheme();
					break;
				case MusicType.Menu:
					audioThemeScript.PlayMenuTheme(false);
					break;
				case MusicType.Stop:
					audioThemeScript.MenuThemeFadeOut();
					break;
			}
		}
	}

	void ResetButton()
	{
		// Restores the scale captured in Start rather than 1, so buttons authored at other scales
		// keep it.
		transform.localScale = savedScaleButton;
		
		// Selection and shop-menu buttons have no on/off sprite; for them only the scale is reset.
		switch (buttonType)
		{
			case ButtonType.Normal:
			case ButtonType.LevelReset:
			case ButtonType.BackToLevelSelection:
			case ButtonType.Replay:
			case ButtonType.Next:
				if (!isSquareButton)
				{
					sprite.spriteId = sprite.GetSpriteIdByName(BUTTON_OFF);
				}
				else
				{
					sprite.spriteId = sprite.GetSpriteIdByName(BACK_SQUARE_OFF);
				}
				break;
			case ButtonType.Back:
			case ButtonType.ShopBack:
				sprite.spriteId = sprite.GetSpriteIdByName(BACK_BUTTON_OFF);
				break;
		}
		
		wasDown = false;
	}
	
	void SafeHitInfo(Vector3 position)
	{
		Ray ray = GetViewCamera().ScreenPointToRay(position);
		RaycastHit hit;
			
		if (collider.Raycast(ray, out hit, 1e8f))
		{
			switch (buttonType)
			{
				case ButtonType.Normal:
				case ButtonType.LevelReset:
				case ButtonType.BackToLevelSelection:
				case ButtonType.Replay:
				case ButtonType.Next:
					transform.localScale = scaleDownButton;
					if (!isSquareButton)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(BUTTON_ON);
					}
					else
					{
						sprite.spriteId = sprite.GetSpriteIdByName(BACK_SQUARE_ON);
					}
					break;
				case ButtonType.Back:
				case ButtonType.ShopBack:
					transform.localScale = scaleDownButton;
					sprite.spriteId = sprite.GetSpriteIdByName(BACK_BUTTON_ON);
					break;
				case ButtonType.SeasonSelection:
				case ButtonType.ShopMenu:
					transform.localScale = scaleDownButton;
					break;
				case ButtonType.LevelSelection:
					transform.localScale = scaleDownButton;
					break;
			}
			
			// sign this button as down
			wasDown = true;
		}
	}
	
	private Camera GetViewCamera()
	{
		if (viewCamera == null)
		{
			return Camera.main;
		}
		return viewCamera;
	}
	
	private void LoadScene(string levelName, int seasonIndex, bool levelEnterEvent)
	{
		if (levelEnterEvent && flurryUpdater != null)
		{
			flurryUpdater.LogLevelEvent(FlurryEvent.LEVEL_ENTER, levelName);
		}
		
		// loading bar
		if (loadingBarScript != null)
		{
			// When a loading bar exists, only the bar is shown, whatever showLoadingScreen says.
			loadingBarScript.Show(Camera.main.transform.position);
		}
		// loading screen
		else if (showLoadingScreen && loadingScreenScript != null)
		{
			loadingScreenScript.SetSeasonIllu(seasonIndex);
			loadingScreenScript.Show(GetViewCamera().transform.position);
		}
	
		Application.LoadLevel(levelName);
	}
}
