/*
 * Drives one settings-menu button whose behaviour is chosen by buttonType. The types cover toggles
 * for music, sound, touch effects and unlimited jumps, a language cycler, a dialog with show and
 * cancel buttons, and save-data reset and unlock actions. Start reads stored options through
 * PlayerPrefsScript and shows offSprite when an option is off. A press over the collider shows the
 * ON sprite and sets wasDown. A release over it lets SetSetting apply the action, save option data
 * and update the linked audio, touch or language components, after which ResetButton restores the
 * idle look. While the dialog is shown, a static flag shared by every instance blocks all buttons
 * except Reset and DialogCancel.
 */
using UnityEngine;

public class SettingsButtonScript : MonoBehaviour
{
	/// <summary>
	/// The inspector value picks which branch this instance runs in Start and SetSetting.
	/// </summary>
	public enum ButtonType { Music, Sound, Reset, Unlock, Dialog, DialogCancel, Touch, Language, UnlimitedJumps };
	/// <summary>
	/// Order matters: SetSetting cycles by adding 1, and the value past Spanish falls through to
	/// English.
	/// </summary>
	public enum SelectableLanguages {English, German, French, Italian, Spanish};
	public ButtonType buttonType;
	public Transform offSprite;
	/// <summary>
	/// The dialog is shown by moving it to x 0 and hidden by moving it to x -10, keeping its z.
	/// </summary>
	public Transform dialog;
	public AudioListenerScript audioListenerScript;

	private const string BUTTON_ON = "UI_Menu_Button_Default_ON_01";
	private const string BUTTON_OFF = "UI_Menu_Button_Default_OFF_01";
	private const string GERMAN_ICON = "UI_Menu_GER_Icon_01";
	private const string ENGLISH_ICON = "UI_Menu_ENG_Icon_01";
	private const string FRENSH_ICON = "UI_Menu_FRZ_Icon_01";
	private const string SPANISH_ICON = "UI_Menu_SPA_Icon_01";
	private const string ITALIAN_ICON = "UI_Menu_ITA_Icon_01";
	private AudioThemeScript audioThemeScript;
	private LanguageDictionaryScript langDictScript;
	private TouchFx playerTouchFx;
	private TouchFx generalTouchFx;
	private PlayerPrefsScript playerPrefsScript;
	private AudioSource clickSound;
	/// <summary>
	/// Static, so it is shared by every button instance; each Start clears it, so it is false after
	/// a scene loads.
	/// </summary>
	private static bool dialogIsShowing;
	private SelectableLanguages currentLanguage;
	private bool wasDown = false;
	private tk2dSprite sprite;

	// Use this for initialization
	void Start ()
	{
		dialogIsShowing = false;
		sprite = GetComponent<tk2dSprite>();
		clickSound = GetComponent<AudioSource>();
		GameObject gameObj = GameObject.FindGameObjectWithTag("PlayerPrefs");	
		if(gameObj != null)
		{
			playerPrefsScript = gameObj.GetComponent<PlayerPrefsScript>();
			// Type-specific setup, including finding the language dictionary and audio or touch
			// helpers, runs only when offSprite is assigned.
			if(offSprite != null)
			{
				bool isCurrentValueOn = false;
				switch(buttonType)
				{
				case ButtonType.Music:
					isCurrentValueOn = playerPrefsScript.GetOptionData().Music;
					GameObject obj = GameObject.FindGameObjectWithTag("AudioTheme");
					if(obj != null)
					{
                        audioThemeScript = obj.GetComponent<AudioThemeScript>();
					}
					break;
				case ButtonType.Sound:
					isCurrentValueOn = playerPrefsScript.GetOptionData().Sound;
					break;
				case ButtonType.Touch:
					isCurrentValueOn = playerPrefsScript.GetOptionData().Touch;
					GameObject touchObj = GameObject.FindGameObjectWithTag("PlayerTouchFx");
					if(touchObj != null)
					{
						playerTouchFx = touchObj.GetComponent<TouchFx>();
					}
					touchObj = GameObject.FindGameObjectWithTag("TouchFx");
					if(touchObj != null)
					{
						generalTouchFx = touchObj.GetComponent<TouchFx>();
					}
					break;
				case ButtonType.Language:
					langDictScript = gameObj.GetComponent<LanguageDictionaryScript>();
					SetLanguage();
					break;
				case ButtonType.UnlimitedJumps:
					GameObject storekitObj = GameObject.FindGameObjectWithTag("StoreKitManager");
					if(storekitObj != null)
					{
						ShopSystem shopSystem = storekitObj.GetComponent<ShopSystemBehavior>().shopSystem;
						if(shopSystem == null ||
						   shopSystem.HasPurchasedProduct(ProductIdentifiers.UNLIMITEDJUMPS) == false)
						{
							Destroy(this.gameObject);
						}
						else
						{
							isCurrentValueOn = playerPrefsScript.GetOptionData().UnimitedJumps;
						}
					}
					break;
				}
				// offSprite is visible when the option is off; for types with no stored flag it
				// stays visible.
				offSprite.GetComponent<MeshRenderer>().enabled = !isCurrentValueOn;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the dialog is up, only the Reset and DialogCancel buttons take input.
		if(dialogIsShowing == true &&
		   buttonType != ButtonType.DialogCancel &&
		   buttonType != ButtonType.Reset)
		   return;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.Android)
		{				
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				switch(touch.phase)
				{
				case TouchPhase.Began:
					// A press only arms the button if its collider is under the finger.
					SafeHitInfo(touch.position);
					break;
				case TouchPhase.Ended: 
					// The release applies the setting first; ResetButton then clears wasDown and
					// restores the off look whether or not the release hit.
					SetSetting(touch.position);
					ResetButton();
					break;
				case TouchPhase.Canceled:
					ResetButton();
					break;
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
				SafeHitInfo(Input.mousePosition);
			if(Input.GetMouseButtonUp(0))
			{
				SetSetting(Input.mousePosition);
				ResetButton();
			}
		}	
	}

	private void SetSetting(Vector3 position)
	{
		// Acts only on a release that follows a press on this button, and only if option storage
		// was found in Start.
		if(wasDown &&
		   playerPrefsScript != null)
		{	
			Ray ray = Camera.main.ScreenPointToRay(position);
			RaycastHit hit;
			if(collider.Raycast(ray, out hit, 100000000.0f))
			{
				// The click is not restarted while it is still playing, so rapid taps do not cut
				// it off.
				if(clickSound != null && 
				   clickSound.isPlaying == false)
				   clickSound.Play();
				bool currentValue;
				switch(buttonType)
				{
				case ButtonType.Music:
					// Each toggle stores the negated value and sets offSprite visibility to the
					// old value; for example, turning Music off (old value true) shows offSprite
					// and stops the themes.
					currentValue = playerPrefsScript.GetOptionData().Music;
					playerPrefsScript.GetOptionData().Music = !currentValue;
					offSprite.GetComponent<MeshRenderer>().enabled = currentValue;
					playerPrefsScript.SaveOptionData();
					if(audioThemeScript != null)
					{
						if(currentValue == true)
						{
							audioThemeScript.StopThemes();
						}
						else
						{
							audioThemeScript.PlayMainTheme();
						}
					}
					break;
				case ButtonType.Sound:
					currentValue = playerPrefsScript.GetOptionData().Sound;
					playerPrefsScript.GetOptionData().Sound = !currentValue;
					offSprite.GetComponent<MeshRenderer>().enabled = currentValue;
					playerPrefsScript.SaveOptionData();
					if(audioListenerScript != null)
					{
						if(currentValue == true)
						{
							audioListenerScript.Mute();
						}
						else
						{
							audioListenerScript.UnMute();
						}
					}
					break;
				case ButtonType.Touch:
					currentValue = playerPrefsScript.GetOptionData().Touch;
					playerPrefsScript.GetOptionData().Touch = !currentValue;
					offSprite.GetComponent<MeshRenderer>().enabled = currentValue;
					playerPrefsScript.SaveOptionData();
					if(generalTouchFx != null)
					{
						generalTouchFx.Reset();
					}
					if(playerTouchFx != null)
					{
						playerTouchFx.Reset();
					}
					break;
				case ButtonType.UnlimitedJumps:
					currentValue = playerPrefsScript.GetOptionData().UnimitedJumps;
					playerPrefsScript.GetOptionData().UnimitedJumps = !currentValue;
					offSprite.GetComponent<MeshRenderer>().enabled = currentValue;
					playerPrefsScript.SaveOptionData();
					break;
				case ButtonType.Language:
					// Cycles through SelectableLanguages; from Spanish (4) the value becomes 5,
					// GetLanguage maps that to English, and SetLanguage reads English back, so the
					// cycle wraps.
					currentLanguage = currentLanguage + 1;
					playerPrefsScript.GetOptionData().Language = GetLanguage();
					playerPrefsScript.SaveOptionData();
					SetLanguage();
					// On-screen texts are only refreshed when the dictionary was found in Start.
					if(langDictScript != null)
					{
						langDictScript.Reset();
						ResetLanguageInGlobalComponents();
					}
					break;
				case ButtonType.Reset:
					// Reset also closes the dialog; without a dialog reference the shared flag
					// keeps its current value.
					playerPrefsScript.SaveAllSeasonData(PlayerPrefsScript.SaveSeasonMode.Reset);
					if(dialog != null)
					{
						dialog.position = new Vector3(-10.0f, 0.0f, dialog.position.z);
						dialogIsShowing = false;
					}
					break;
				case ButtonType.Unlock:
					playerPrefsScript.SaveAllSeasonData(PlayerPrefsScript.SaveSeasonMode.Unlock);
					break;               
				case ButtonType.Dialog:
					if(dialog != null)
					{
						dialog.position = new Vector3(0.0f, 0.0f, dialog.position.z);
						dialogIsShowing = true;
					}
					break;
				case ButtonType.DialogCancel:
					if(dialog != null)
					{
						dialog.position = new Vector3(-10.0f, 0.0f, dialog.position.z);
						dialogIsShowing = false;
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Restores the idle look unconditionally, even for a button that was never pressed.
	/// </summary>
	private void ResetButton()
	{
		sprite.spriteId = sprite.GetSpriteIdByName(BUTTON_OFF);
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		wasDown = false;
	}
		
	private void SafeHitInfo(Vector3 position)
	{
		//--- Will be checked first to see if the finger or mouse is over this UI element.
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		// The ray is tested only against this button's own collider, so overlapping objects do not
		// block it.
		if(collider.Raycast(ray, out hit, 100000000.0f))
		{
			transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
			sprite.spriteId = sprite.GetSpriteIdByName(BUTTON_ON);
			wasDown = true;
		}
	}

	/// <summary>
	/// Maps the stored SystemLanguage number to the enum and a flag icon, looking up icon ids
	/// through this button's sprite collection and applying them to offSprite. Unknown values
	/// become English without changing the icon.
	/// </summary>
	private void SetLanguage()
	{
		int currentLang = playerPrefsScript.GetOptionData().Language;
		switch(currentLang)
		{
		case (int)SystemLanguage.English:
			currentLanguage = SelectableLanguages.English;
			offSprite.GetComponent<tk2dSprite>().spriteId = sprite.GetSpriteIdByName(ENGLISH_ICON);
			break;
		case (int)SystemLanguage.German:
			currentLanguage = SelectableLanguages.German;
			offSprite.GetComponent<tk2dSprite>().spriteId = sprite.GetSpriteIdByName(GERMAN_ICON);
			break;
		case (int)SystemLanguage.French:
			currentLanguage = SelectableLanguages.French;
			offSprite.GetComponent<tk2dSprite>().spriteId = sprite.GetSpriteIdByName(FRENSH_ICON);
			break;
		case (int)SystemLanguage.Italian:
			currentLanguage = SelectableLanguages.Italian;
			offSprite.GetComponent<tk2dSprite>().spriteId = sprite.GetSpriteIdByName(ITALIAN_ICON);
			break;
		case (int)SystemLanguage.Spanish:
			currentLanguage = SelectableLanguages.Spanish;
			offSprite.GetComponent<tk2dSprite>().spriteId = sprite.GetSpriteIdByName(SPANISH_ICON);
			break;
		default:
			currentLanguage = SelectableLanguages.English;
			break;
		}
	}

	/// <summary>
	/// Calls Init on LanguageTextScript components under the GUI camera, loading screen, loading
	/// bar and the ResetLayer object. Each root is optional, and GetComponentsInChildren without
	/// arguments skips inactive children.
	/// </summary>
	private void ResetLanguageInGlobalComponents()
	{
		//--- GUI items.
		GameObject guiObj = GameObject.FindGameObjectWithTag("GuiCamera");
		if(guiObj != null)
		{
			LanguageTextScript[] textScripts  = guiObj.GetComponentsInChildren<LanguageTextScript>();
			if(textScripts != null &&
			   textScripts.Length > 0)
			{
				foreach(LanguageTextScript currentScript in textScripts)
				{
					currentScript.Init();
				}
			}	
		}

		//--- Level intro stuff.
		GameObject levelObj = GameObject.FindGameObjectWithTag("LoadingScreen");
		if(levelObj != null)
		{
			LanguageTextScript[] textScripts  = levelObj.GetComponentsInChildren<LanguageTextScript>();
			if(textScripts != null &&
			   textScripts.Length > 0)
			{
				foreach(LanguageTextScript currentScript in textScripts)
				{
					currentScript.Init();
				}
			}	
		}	
		levelObj = GameObject.FindGameObjectWithTag("LoadingBar");
		if(levelObj != null)
		{
			LanguageTextScript[] textScripts  = levelObj.GetComponentsInChildren<LanguageTextScript>();
			if(textScripts != null &&
			   textScripts.Length > 0)
			{
				foreach(LanguageTextScript currentScript in textScripts)
				{
					currentScript.Init();
				}
			}	
		}	
		//--- Player has been reset dialog.
		levelObj = GameObject.Find("ResetLayer");
		if(levelObj != null)
		{
			LanguageTextScript[] textScripts  = levelObj.GetComponentsInChildren<LanguageTextScript>();
			if(textScripts != null &&
			   textScripts.Length > 0)
			{
				foreach(LanguageTextScript currentScript in textScripts)
				{
					currentScript.Init();
				}
			}	
		}	
	}

	/// <summary>
	/// Reverses SetLanguage's mapping; any value outside the enum, such as 5 after cycling past
	/// Spanish, returns English.
	/// </summary>
	private int GetLanguage()
	{
		switch(currentLanguage)
		{
		case SelectableLanguages.German:
			return (int)SystemLanguage.German;
		case SelectableLanguages.English:
			return (int)SystemLanguage.English; 
		case SelectableLanguages.Italian:
			return (int)SystemLanguage.Italian; 
		case SelectableLanguages.French:
			return (int)SystemLanguage.French; 
		case SelectableLanguages.Spanish:
			return (int)SystemLanguage.Spanish; 
		default:
			return (int)SystemLanguage.English;
		}
	}
}
