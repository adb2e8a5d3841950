/*
 * Drives the in-game GUI camera. It tracks the current jump button, passes its jump type to the
 * player's control script and shows an out-of-jumps message when no button is left. It also
 * animates caught flies into a row of icons and, when an achievement completes, shows a trophy and
 * posts it socially. Awake looks up the scene objects by tag or child name. ResetGui must run
 * before play to find the player body, clear the flies and messages and take the first jump
 * button. CheckAllJumpButtons then swaps spent buttons for new ones, and ReleaseJump and
 * PlayerLanded are forwarded to the current button.
 */
using UnityEngine;

public class GuiCameraScript : MonoBehaviour {
	
	/// <summary>
	/// A caught fly takes 24 frames to shrink and to rise in local space from y 0.8 to 0.9.
	/// </summary>
	private const int SCALE_FLY_IN_FRAMES_DOWN = 24;
	private const float START_POSITION_Y = 0.8f;
	private const float FINAL_POSITION_Y = 0.9f;
	
	private const float MAX_SCALE_DOWN = 1.0f;

	private int flyCount = 0;
	
	public MeshRenderer[] flys;
	
	public AchievementTrophyScript achievementTrophyScript;
	
	/// <summary>
	/// A value of -1 or 0 means no fly animation is running. A positive value counts the frames
	/// left.
	/// </summary>
	private int scaleFrames = -1;
	private Transform scaleFly;

	/// <summary>
	/// This flag is shared by all instances, so only the first GUI camera is marked to survive
	/// scene loads. Later ones still run the rest of Awake.
	/// </summary>
	private static bool loaded = false;

	//GO Jump buttons arrangement
	private JumpButtonArrangeScript jumpButtonArrange;

	//GO Achievement system
	private AchievementSystem achievementSystem;

	//GO PauseScreen
	private Transform pauseScreen;
	private readonly Vector3 pauseScreenPosition = new Vector3(-20.0f, 0.0f, -15.0f);

	//GO OutOfJumpsMessage
	private Transform outOfJumpsMessage;

	//GO OutOfJumpsBg
	private Transform outOfJumpsBg;

	//GameObject touchFx
	private TouchFx touchFx;
	private TouchFx playerTouchFx;

	//PlayerControlScript
	private PlayerControlScript playerControlScript;

	//GO currentJumpButton
	private JumpButtonScript currentJumpButton;

	//GO SocialSystem
	private SocialSystem socialSystem;

	public enum JumpType {
		Normal,
		Power,
		Dwarf,
		Parachute,
		Auto,
		BULL
	};

	/// <summary>
	/// Any lookup here can leave its field null, so the methods below test a field before they use
	/// it.
	/// </summary>
	void Awake(){
		if(!loaded){
			DontDestroyOnLoad(this.gameObject);
			loaded = true;
		}

		jumpButtonArrange = GetComponent<JumpButtonArrangeScript>();

		outOfJumpsMessage = transform.FindChild("OutOfJumpsMessage");

		outOfJumpsBg = transform.FindChild("OutOfJumpsBG");
		GameObject go = GameObject.FindGameObjectWithTag("PauseScreen");
		if(go != null){
			pauseScreen = go.transform;
		}
		
		GameObject gameCenterManager = GameObject.FindGameObjectWithTag("GameCenterManager");
		if(gameCenterManager != null){
			achievementSystem = gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
			if(achievementSystem != null){
				achievementSystem.SetOnAchievementCompletedAction(OnAchievementCompleted);
			}
		}

		GameObject 	facebookManager = GameObject.FindGameObjectWithTag("FacebookManager");
		if(facebookManager != null){
			socialSystem = facebookManager.GetComponent<SocialBehavior>().socialSystem;
		}

		GameObject go2 = GameObject.FindGameObjectWithTag("TouchFx");
		if(go2 != null){
			touchFx = go2.GetComponentInChildren<TouchFx>();
		}

		go2 = GameObject.FindGameObjectWithTag("PlayerTouchFx");
		if(go2 != null){
			playerTouchFx = go2.GetComponentInChildren<TouchFx>();
		}
	}
	
	public void InitJumpButtons(bool fast){
		if(jumpButtonArrange != null){
			jumpButtonArrange.InitJumpButtons(fast);
		}
	}
	
	public void ResetGui(bool isEnabled){
		// The player is found by the object name Body and is accepted only if it is tagged Player.
		// Otherwise playerControlScript is null and no jump state is forwarded.
		GameObject body = GameObject.Find("Body");
		if(body != null && body.tag == "Player"){
			playerControlScript = body.GetComponent<PlayerControlScript>();
		}
		else{
			playerControlScript = null;
		}

		GetComponent<Camera>().enabled = isEnabled;
		ResetFlys();
		if(outOfJumpsMessage != null){
			outOfJumpsMessage.GetComponent<MeshRenderer>().enabled = false;
		}
		if(outOfJumpsBg != null){
			outOfJumpsBg.GetComponent<MeshRenderer>().enabled = false;
		}
		if(achievementSystem != null){
			if(isEnabled){
				// The achievement callback is set only while the GUI is enabled, so a disabled GUI
				// shows no trophy and makes no post.
				achievementSystem.SetOnAchievementCompletedAction(OnAchievementCompleted);
			}
			else{
				achievementSystem.SetOnAchievementCompletedAction(null);
			}
		}
		if(achievementTrophyScript != null){
			achievementTrophyScript.Reset();
		}
		if(pauseScreen != null){
			// If the pause screen was shown (right of x = -15) while time is nearly stopped, time
			// scale is restored to 1. Then the screen is parked at pauseScreenPosition.
			if(pauseScreen.localPosition.x > -15.0f && Time.timeScale < 0.1f){
				Time.timeScale = 1.0f;
			}
			pauseScreen.position = pauseScreenPosition;
		}
		if(jumpButtonArrange != null){
			// The buttons are reset and arranged before the first one is taken from the
			// arrangement.
			jumpButtonArrange.ResetButtons();
			jumpButtonArrange.ArrangeButtons();
			InitialSetCurrentjumpButton();
		}
		if(touchFx != null){
			touchFx.SetActivated(false);
		}
		if(playerTouchFx != null){
			playerTouchFx.SetActivated(false);
		}
	}
	
	private void InitialSetCurrentjumpButton(){
		currentJumpButton = jumpButtonArrange.GetNextButton();
		if(currentJumpButton != null){
			currentJumpButton.Activate();
			if(playerControlScript != null){
				// This call passes true as the second argument. CheckAllJumpButtons and
				// SetCurrentJumpButton pass false.
				playerControlScript.SetJumpState(GetCurrentJumpState(), true);
			}
		}
	}

	private void Update(){
		if(scaleFly != null && scaleFrames > 0){
			// 1 / 24 ≈ 0.042 scale lost per frame, from the hidden scale 2 down to 1.
			float scaleChange = MAX_SCALE_DOWN / SCALE_FLY_IN_FRAMES_DOWN;
			scaleFly.localScale = new Vector3(scaleFly.localScale.x - scaleChange, scaleFly.localScale.y - scaleChange, scaleFly.localScale.z);
			
			// (0.9 - 0.8) / 24 ≈ 0.0042 per frame, so the fly rises 0.1 over the whole animation.
			float toMove = (FINAL_POSITION_Y - START_POSITION_Y) / SCALE_FLY_IN_FRAMES_DOWN;
			scaleFly.localPosition = new Vector3(scaleFly.localPosition.x, scaleFly.localPosition.y + toMove, scaleFly.localPosition.z);
			scaleFrames--;
			if(scaleFrames == 0){
				// Snaps to the exact end values, so the repeated float steps leave no drift.
				scaleFly.localPosition = new Vector3(scaleFly.localPosition.x, FINAL_POSITION_Y, scaleFly.localPosition.z);
				scaleFly.localScale = new Vector3(1.0f, 1.0f, scaleFly.localScale.z);
				scaleFrames = -1;
				scaleFly = null;
			}
		}
	}
	
	/// <summary>
	/// Reveals the next fly icon in array order and starts its animation. Once every icon is shown,
	/// further catches do nothing. A fly that is still animating is first snapped to its end state,
	/// so it is not left half-scaled.
	/// </summary>
	public void CatchFly(){
		if(flys != null && flyCount < flys.Length){
			if(scaleFly != null && scaleFrames > 0){
				scaleFly.localPosition = new Vector3(scaleFly.localPosition.x, FINAL_POSITION_Y, scaleFly.localPosition.z);
				scaleFly.localScale = new Vector3(1.0f, 1.0f, scaleFly.localScale.z);
			}
			flys[flyCount].enabled = true;
			scaleFly = flys[flyCount].transform;
			flyCount ++;
			scaleFrames = SCALE_FLY_IN_FRAMES_DOWN;
		}
	}
	
	/// <summary>
	/// Hides every icon and puts it back at scale 2 and y 0.8, the start state that Update animates
	/// from. Setting scaleFrames to 0 stops a running animation; scaleFly keeps its old reference,
	/// but Update skips it.
	/// </summary>
	private void ResetFlys(){
		scaleFrames = 0;
		flyCount = 0;
		if(flys != null){
			foreach(MeshRenderer fly in flys){
				fly.enabled = false;
				Transform fT = fly.transform;
				fT.localScale = new Vector3(2.0f, 2.0f, 1.0f);
				fT.localPosition = new Vector3(fT.localPosition.x, START_POSITION_Y, fT.localPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Returns false only when there is no current button and no next one can be taken; in that
	/// case it first shows the out-of-jumps message and background. Otherwise it returns true.
	/// </summary>
	public bool CheckAllJumpButtons(){
		CheckCurrentJumpButton();
		
		if(currentJumpButton == null){
			if(jumpButtonArrange != null){
				currentJumpButton = jumpButtonArrange.GetNextButton();
			}
			if(currentJumpButton != null){
				currentJumpButton.Activate();
				if(playerControlScript != null){
					playerControlScript.SetJumpState(GetCurrentJumpState(), false);
				}
			}
			else{
				if(outOfJumpsMessage != null){
					outOfJumpsMessage.GetComponent<MeshRenderer>().enabled = true;
				}
				if(outOfJumpsBg != null){
					outOfJumpsBg.GetComponent<MeshRenderer>().enabled = true;
				}
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A button is removed once its remaining jumps are exactly 0 and it is not already removed.
	/// Clearing currentJumpButton lets CheckAllJumpButtons fetch the next button.
	/// </summary>
	public void CheckCurrentJumpButton(){
		if(currentJumpButton != null && currentJumpButton.GetRemainingNumberOfJumps() == 0 
				&& !currentJumpButton.IsRemoved()){
			currentJumpButton.RemoveButton();
			currentJumpButton = null;
		}
	}

	public void ReleaseJump(){
		if(currentJumpButton != null){
			currentJumpButton.PlayerJump();
		}
	}

	public void PlayerLanded(){
		if(currentJumpButton != null && !currentJumpButton.IsRemoved()){
			currentJumpButton.PlayerLanded();
		}
	}

	/// <summary>
	/// The old button is deactivated but not removed. newJumpButton may be null, and then the jump
	/// state falls back to Normal.
	/// </summary>
	public void SetCurrentJumpButton(JumpButtonScript newJumpButton){
		if(currentJumpButton != null){
			currentJumpButton.Deactivate();
		}
		currentJumpButton = newJumpButton;
		
		if(playerControlScript != null){
			playerControlScript.SetJumpState(GetCurrentJumpState(), false);
		}
	}

	/// <summary>
	/// Auto and BULL have no case here. Like a null button, they map to Normal.
	/// </summary>
	private PlayerControlScript.JumpState GetCurrentJumpState(){
		if(currentJumpButton != null){
			switch(currentJumpButton.GetJumpType()){
			case JumpType.Normal:
				return PlayerControlScript.JumpState.Normal;
			case JumpType.Dwarf:
				return PlayerControlScript.JumpState.DwarfReady;
			case JumpType.Parachute:
				return PlayerControlScript.JumpState.ParachuteReady;
			case JumpType.Power:
				return PlayerControlScript.JumpState.Power;
			}
		}
		
		return PlayerControlScript.JumpState.Normal;
	}

	/// <summary>
	/// The Game Center update runs only when a trophy script is set. The social post does not
	/// depend on it.
	/// </summary>
	public void OnAchievementCompleted(string achievement){
		if(achievementTrophyScript != null){
			achievementTrophyScript.ShowAchievementTrophy();
			if(achievementSystem != null){
				achievementSystem.UpdateAchievementsToGameCenterWithoutWaiting();
			}
		}
		if(socialSystem != null){
			socialSystem.PostAchievement(achievement);
		}
	}
}
