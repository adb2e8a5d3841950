/*
 * Drives a pressable tk2d sprite button that opens the Game Center menu scene, the leaderboard or
 * the achievements. Start removes the button on platforms it does not belong to and looks up the
 * shared achievement system through a tagged object. A press that lands on this collider
 * (SafeHitInfo) shrinks the button, swaps in the ON sprite and sets wasDown. A release
 * (LoadGameCenter) acts only after such a press and only if it also lands on the collider.
 * ResetButton always restores the button afterwards. A menu-type button is greyed out and ignores
 * input while Game Center is unavailable.
 */
using UnityEngine;

class GameCenterButtonScript : MonoBehaviour
{
	public enum DeviceType
	{
		Default,
		IPhone,
		Android
	}
	
	public enum GameCenterType
	{
		GameCenterMenu,
		Leaderboard,
		Achievement
	}

	public enum ButtonType
	{
		Default,
		Gamecenter,
		Custom,
		Square
	}
			
	public GameCenterType gameCenterType;
	
	public Camera viewCamera;
	
	public ButtonType buttonType;
	
	public DeviceType deviceType;
	
	/// <summary>
	/// SafeHitInfo sets this and ResetButton clears it, so a release without a matching press on
	/// the button does nothing.
	/// </summary>
	private bool wasDown = false;
	
	private tk2dSprite sprite;
	
	private AudioSource clickSound;
	
	private AchievementSystem achievementSystem;
	
	/// <summary>
	/// Records which sprite is shown so sprites are swapped only when availability changes, not on
	/// every frame.
	/// </summary>
	private bool isGrey = false;
	
	const string GAME_CENTER_MENU = "GameCenterMenu";
	
	const string BUTTON_ON = "UI_Menu_Button_GC_ON_01";
	
	const string BUTTON_OFF = "UI_Menu_Button_GC_OFF_01";

	const string BUTTON_GREY = "UI_Menu_Button_GC_GREY_01";
	
	const string NORMAL_BUTTON_ON = "UI_Menu_Button_Default_ON_01";
	
	const string NORMAL_BUTTON_OFF = "UI_Menu_Button_Default_OFF_01";
	
	const string BUTTON_SQUARE_OFF = "Button_Square_OFF_01";
	
	const string BUTTON_SQUARE_ON = "Button_Square_ON_01";
	
	const string BUTTON_SQUARE_GREY = "Button_Square_OFF_Grey_01";
	
	void Start ()
	{
		switch(deviceType)
		{
		case DeviceType.IPhone:
			// IPhone buttons survive only on the iPhone player and the Windows editor, Android
			// buttons only on Android, and Default buttons everywhere. Destroy takes effect after
			// the frame, so the rest of Start still runs.
			if((Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.WindowsEditor))
			{
				Destroy(gameObject);
			}
			break;
		case DeviceType.Android:
			if(Application.platform != RuntimePlatform.Android)
			{
				Destroy(gameObject);
			}
			break;
		}

		this.clickSound = GetComponent<AudioSource> ();
		
		this.sprite = GetComponent<tk2dSprite>();
		
		// When no object carries the tag, achievementSystem stays null, and every later use checks
		// for that.
		GameObject go = GameObject.FindGameObjectWithTag("GameCenterManager");

		if(go != null)
		{
			this.achievementSystem = go.GetComponent<AchievementBehavior>().achievementSystem;
		}
	}

	void Update () 
	{
		if (this.gameCenterType == GameCenterType.GameCenterMenu)
		{
			// Only the menu type greys out; leaderboard and achievement buttons stay pressable and
			// simply skip the calls when the system is null.
			if(achievementSystem == null ||
				!this.achievementSystem.IsRemoteCenterAvailable())
			{
				if(! this.isGrey)
				{
					// Default and Custom buttons keep their sprite when unavailable, but the
					// return below still blocks their input.
					switch(this.buttonType)
					{
					case ButtonType.Gamecenter:
						this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_GREY);
						break;
					case ButtonType.Square:
						this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_SQUARE_GREY);
						break;
					}

					this.isGrey = true;
				}
				
				// An unavailable menu button skips all touch and mouse handling for this frame.
				return;
			}
		}
		
		// When availability returns, the OFF sprite replaces the grey one once.
		if (this.isGrey)
		{
			switch(this.buttonType)
			{
			case ButtonType.Gamecenter:
				this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_OFF);
				break;
			case ButtonType.Square:
				this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_SQUARE_OFF);
				break;
			}
			
			this.isGrey = false;
		}
		
		// Devices handle every touch, and Moved or Stationary phases change nothing. Other
		// platforms use the left mouse button; a press and a release in the same frame are handled
		// in that order.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				UnityEngine.Touch touch = Input.GetTouch (i);
				switch(touch.phase)
				{
					case TouchPhase.Began:
						SafeHitInfo(touch.position);
						break;
					case TouchPhase.Ended:
						LoadGameCenter(touch.position);
						break;
					case TouchPhase.Canceled:
						ResetButton();
						break;
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				SafeHitInfo(Input.mousePosition);
			}
			if (Input.GetMouseButtonUp(0))
			{
				LoadGameCenter(Input.mousePosition);
			}
		}
	}
	
	void LoadGameCenter(UnityEngine.Vector3 position)
	{
		if(wasDown)
		{
			UnityEngine.Ray ray = GetViewCamera ().ScreenPointToRay (position);
			UnityEngine.RaycastHit hit;
		
			// The release has to land on the button again. If it does not, the button is only
			// reset.
			if (collider.Raycast(ray, out hit, 100000000.0f))
			{
				if(clickSound != null)
				{
					if(! clickSound.isPlaying)
					{
						clickSound.Play ();
					}
				}
			   
			   // An unauthenticated player gets the authentication prompt instead of the requested
			   // screen, and the button resets without acting.
			   if(achievementSystem != null && 
					!achievementSystem.IsAuthentificated())
			   {
			   		achievementSystem.ForceAuthenticate();
					ResetButton();
					return;
			   }

				switch(gameCenterType)
				{
				case GameCenterType.GameCenterMenu:
					LoadScene(GAME_CENTER_MENU);
					break;
				case GameCenterType.Leaderboard:
					if(achievementSystem != null)
					{
						achievementSystem.ShowLeaderboard();
					}
					break;
				case GameCenterType.Achievement:
					if(achievementSystem != null)
					{
						// Pending achievement progress is pushed before the list is shown.
						achievementSystem.UpdateAchievementsToGameCenterWithoutWaiting();
						achievementSystem.ShowAchievements();
					}
					break;
				}
			}
			
			// The reset runs after every release that follows a press, whether or not it hit.
			ResetButton();
		}
	}
	
	void ResetButton()
	{
		switch (this.buttonType)
		{
		case ButtonType.Default:
			this.transform.localScale = new UnityEngine.Vector3 (1,1,1);
			this.sprite.spriteId = this.sprite.GetSpriteIdByName(NORMAL_BUTTON_OFF);
			break;
		case ButtonType.Gamecenter:
			this.transform.localScale = new UnityEngine.Vector3 (1,1,1);
			this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_OFF);
			break;
		case ButtonType.Square:
			this.transform.localScale = new UnityEngine.Vector3 (1,1,1);
			this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_SQUARE_OFF);
			break;
		}

		this.wasDown = false;
	}
	
	void SafeHitInfo(UnityEngine.Vector3 position)
	{		
		UnityEngine.Ray ray = GetViewCamera().ScreenPointToRay(position);
		UnityEngine.RaycastHit hit;
	
		if (collider.Raycast(ray, out hit, 100000000.0f))
		{
			switch (this.buttonType)
			{
			case ButtonType.Default:
				this.transform.localScale = new UnityEngine.Vector3 (0.9f,0.9f,1);
				this.sprite.spriteId = this.sprite.GetSpriteIdByName(NORMAL_BUTTON_ON);
				break;
			case ButtonType.Gamecenter:
				this.transform.localScale = new UnityEngine.Vector3 (0.9f,0.9f,1);
				this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_ON);
				break;
			case ButtonType.Square:
				this.transform.localScale = new UnityEngine.Vector3 (0.9f,0.9f,1);
				this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_SQUARE_ON);
				break;
			}

			this.wasDown = true;
		}
	}
	
	/// <summary>
	/// Falls back to Camera.main when no camera is assigned in the Inspector.
	/// </summary>
	UnityEngine.Camera GetViewCamera ()
	{
		if (this.viewCamera == null)
		{
			return Camera.main;
		}

		return this.viewCamera;
	}
	
	/// <summary>
	/// Moves the loading bar, if one exists, to the camera's position before loading the scene by
	/// name.
	/// </summary>
	void LoadScene(string levelName)
	{
		GameObject go = GameObject.FindGameObjectWithTag("LoadingBar");
		
		if(go != null)
		{
			go.GetComponent<LoadingBarScript>().Show(this.GetViewCamera().transform.position);
		}

		Application.LoadLevel( levelName );
	}
}
