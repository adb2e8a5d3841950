/*
 * Runs the end-of-level score tally. Start reads the active level data and works out the fly, jump
 * and time bonuses, then saves the final score at once. It also chooses the first stage that has
 * something to show. After that, Update drives a state machine through Flys, Jumps, Time and
 * Finished. Each stage raises the displayed score and, when it is done, changes the heading text
 * and sounds. A tap or click skips straight to the final score. Start also registers for completed
 * achievements, which show a trophy and are posted through the social system.
 */
using UnityEngine;

public class LevelSuccessScript : MonoBehaviour {
	
	public enum ShowScoreState{
		Start,
		Flys,
		Jumps,
		Time,
		Finished
	}
		
	private const int CAUGHT_FLY_BONUS = 1000;
	private const int JUMP_BONUS = 100;
	private const int TIME_FLY_BONUS = 20;
	private const int CAUGHT_FLY_TIME_BONUS = 3;
	/// <summary>
	/// Over these 15 frames each fly shrinks by 0.1 per frame, and the previous glow fades by 1/15
	/// of alpha per frame, which is one full alpha in total.
	/// </summary>
	private const int SCALE_FLY_IN_FRAMES_DOWN = 15;
	private const float MAX_SCALE_FLY_DOWN = 1.5f; 
	
	//dictionary helper content
	string flyBonusText = "SUCCESS_FLY_BONUS";
	/// <summary>
	/// These hold dictionary keys until Start swaps them for localized text. If no PlayerPrefs
	/// object is found, they keep the key strings.
	/// </summary>
	string timeBonusText = "SUCCESS_TIME_BONUS";
	string jumpBonusText = "SUCCESS_JUMP_BONUS";
	string finalScoreText = "SUCCESS_FINAL_SCORE";
	string scoreText0000 = "SUCCESS_SCORE_0000";
	string scoreText1000 = "SUCCESS_SCORE_1000";
	string scoreText2000 = "SUCCESS_SCORE_2000";
	string scoreText3000 = "SUCCESS_SCORE_3000";
	string scoreText4000 = "SUCCESS_SCORE_4000";
	string scoreText5000 = "SUCCESS_SCORE_5000";
	
	/// <summary>
	/// Counts the frames left in the current fly shrink or final glow fade. currentFly is the index
	/// of the fly being shown, and it equals the array length once all flies are done.
	/// </summary>
	private int scaleFlysDownFrames = 0;	
	private int currentFly = 0;
	
	private Transform[] scaleDownFlys = null;
	
	private tk2dTextMesh resultText = null;
	private tk2dTextMesh scoreText = null;
	private tk2dTextMesh scoreDisplay = null;

    private AchievementTrophyScript achievementTrophyScript = null;
	
	/// <summary>
	/// Counts the points of the current jump or time bonus already added. It is reset to 0 when a
	/// stage ends.
	/// </summary>
	private int currentBonusCounter = 0;
	private int jumpBonus = 0;
	private int timeBonus = 0;
	private int finalScore = 0;
	/// <summary>
	/// currentScore is the animated score shown on screen, while finalScore is the total that is
	/// saved.
	/// </summary>
	private int currentScore = 0;

    private SocialSystem socialSystem = null;
	
	private ShowScoreState showScoreState = ShowScoreState.Start;
	
	private AudioSource scoreSound = null;
	private AudioSource scoreChangeSound = null;
			
	// Use this for initialization
	void Start () {
		showScoreState = ShowScoreState.Start;
		// Requires scene objects with these exact names. Find returns null for a missing one, and
		// the GetComponent call on it then throws.
		resultText = GameObject.Find ("Result_Text").GetComponent<tk2dTextMesh>();
		scoreText = GameObject.Find ("Score_Text").GetComponent<tk2dTextMesh>();		
		scoreDisplay = GameObject.Find ("Score_Display").GetComponent<tk2dTextMesh>();	

        achievementTrophyScript = GameObject.Find ("UI_Trophy_Splash").GetComponent<AchievementTrophyScript>();

		scoreSound = scoreDisplay.GetComponent<AudioSource>();
        scoreChangeSound = scoreText.GetComponent<AudioSource>();

        GameObject gameCenterManager = GameObject.FindGameObjectWithTag ("GameCenterManager");
        if (gameCenterManager != null) {
            AchievementSystem achievementSystem = gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
            if (achievementSystem != null) {
                // Completed achievements now call OnAchievementCompleted on this object.
                achievementSystem.SetOnAchievementCompletedAction (new AchievementSystem.OnAchievementCompleted(OnAchievementCompleted));
            }
        }

        GameObject facebookManager = GameObject.FindGameObjectWithTag ("FacebookManager");
        if (facebookManager != null) {
            socialSystem = facebookManager.GetComponent<SocialBehavior>().socialSystem;
        }

		GameObject playerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
				
		if(playerPrefs != null){
			LanguageDictionaryScript lngDict = playerPrefs.GetComponent<LanguageDictionaryScript>();
			
			flyBonusText = lngDict.GetValueForKey(flyBonusText);
			timeBonusText = lngDict.GetValueForKey(timeBonusText);
			jumpBonusText = lngDict.GetValueForKey(jumpBonusText);
			finalScoreText = lngDict.GetValueForKey(finalScoreText);
			scoreText0000 = lngDict.GetValueForKey(scoreText0000);
			scoreText1000 = lngDict.GetValueForKey(scoreText1000);
			scoreText2000 = lngDict.GetValueForKey(scoreText2000);
			scoreText3000 = lngDict.GetValueForKey(scoreText3000);
			scoreText4000 = lngDict.GetValueForKey(scoreText4000);
			scoreText5000 = lngDict.GetValueForKey(scoreText5000);
			
			resultText.text = scoreText0000;	
			resultText.Commit();	
				
			PlayerPrefsScript playerPrefsScript = playerPrefs.GetComponent<PlayerPrefsScript>();
			PlayerPrefsScript.ActiveLevelData activeLevelData = playerPrefsScript.GetActiveLevelData();
			
			//reset the level stats
			playerPrefsScript.ResetOutOfJumpsCounter();
			playerPrefsScript.ResetEnemyDeathCounter();
			
			int countFlys = activeLevelData.Flys;
			
			// Entries are filled only for the first three flies, from objects named Fly_1 to
			// Fly_3.
			scaleDownFlys = new Transform[countFlys];
			
			if(countFlys > 0){
				showScoreState = ShowScoreState.Flys;
				scoreText.text = flyBonusText;
				scoreText.Commit();
				
				// The first fly shows its caught sprite, and the shrink countdown starts.
				scaleDownFlys[0] = GameObject.Find("Fly_1").transform;
				
				//set caught fly renderer active in the glow fly
				scaleDownFlys[0].FindChild("Caught_Fly").GetComponent<MeshRenderer>().enabled = true;
				scaleFlysDownFrames = SCALE_FLY_IN_FRAMES_DOWN;
			}
			
			if(countFlys > 1){
				scaleDownFlys[1] = GameObject.Find("Fly_2").transform;
			}
			
			if(countFlys > 2){
				scaleDownFlys[2] = GameObject.Find("Fly_3").transform;
			}
			
			// For example, 2 flies give 2000.
			finalScore = activeLevelData.Flys * CAUGHT_FLY_BONUS;
								
			// The first state with a bonus above 0 becomes the starting state, so each later
			// check only adds to the score.
			// Unused jumps times 100, e.g. 10 start jumps and 4 left give 600.
			jumpBonus = (activeLevelData.StartJumps - activeLevelData.EndJumps) * JUMP_BONUS;
			if(jumpBonus > 0){
				if(showScoreState == ShowScoreState.Start){
					showScoreState = ShowScoreState.Jumps;
					scoreText.text = jumpBonusText;
					scoreText.Commit();
					HandleScoreSound();
				}
				finalScore += jumpBonus;
			}
			// The cast truncates only the first factor. For example, with 2 flies and EndTime 40,
			// the bonus is (60 - 40) * 3 * 3 = 180. An EndTime at or above (Flys + 1) * 20 gives
			// no time bonus.
			timeBonus = (int)(((activeLevelData.Flys + 1) * TIME_FLY_BONUS) - activeLevelData.EndTime) * (activeLevelData.Flys + 1) * CAUGHT_FLY_TIME_BONUS;			
			if(timeBonus > 0){
				if(showScoreState == ShowScoreState.Start){
					showScoreState = ShowScoreState.Time;
					scoreText.text = timeBonusText;
					scoreText.Commit();
					HandleScoreSound();
				}
				finalScore += timeBonus;
			}
			
			// With no flies and no bonus, the tally opens directly on Finished.
			if(showScoreState == ShowScoreState.Start){
				showScoreState = ShowScoreState.Finished;
				scoreText.text = finalScoreText;
				scoreText.Commit();
			}	
				
			// The save happens before any animation, so skipping the tally cannot change what is
			// stored.
			PlayerPrefsScript.ReturnCode returnCode = playerPrefsScript.SaveActiveLevelData(activeLevelData.Name, countFlys, finalScore);
			if(returnCode == PlayerPrefsScript.ReturnCode.Improved){
				GameObject currentScoreImprovedAnimation = GameObject.Find ("ImprovedAnimation");
				if (currentScoreImprovedAnimation != null) {
					currentScoreImprovedAnimation.GetComponent<ImprovedAnimationScript>().SetActive();
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {		
		// The skip check runs before the state step, so a tap moves to Finished in the same frame.
		StopScoreAnimationControl();
		
		switch(showScoreState){
		case ShowScoreState.Flys:
			ScaleDownFlys();
			break;
		case ShowScoreState.Jumps:
			ShowJumpBonus();
			break;
		case ShowScoreState.Time:
			ShowTimeBonus ();
			break;
		}
		
		// Runs in every state, so the last fly's glow keeps fading after the state has moved on.
		ScaleDownLastFly();
		SetResultText();	
	}
	
	/// <summary>
	/// Each frame shrinks the current fly's caught sprite and fades the previous fly's glow. After
	/// 15 frames the sprite snaps back to scale 1 and its sound plays. The first fly is pushed left
	/// and the others right. The glow moves to this fly, 1000 points are added, and the next fly or
	/// stage begins.
	/// </summary>
	private void ScaleDownFlys(){
		if(scaleFlysDownFrames > 0 && scaleDownFlys != null && currentFly < scaleDownFlys.Length){
			Transform caughtFlyTransform = scaleDownFlys[currentFly].FindChild("Caught_Fly");
			caughtFlyTransform.localScale = new Vector3(caughtFlyTransform.localScale.x - 0.1f, caughtFlyTransform.localScale.y - 0.1f,
			                                            caughtFlyTransform.localScale.z);	
			
			if(currentFly > 0){
				tk2dSprite glowFlySprite = scaleDownFlys[(currentFly - 1)].FindChild("Glow_Fly").GetComponent<tk2dSprite>();
				glowFlySprite.color = new Color(glowFlySprite.color.r, glowFlySprite.color.g, glowFlySprite.color.b, glowFlySprite.color.a - 0.06666667f);
			}
			
			scaleFlysDownFrames--;
			if(scaleFlysDownFrames == 0){
				caughtFlyTransform.localScale = new Vector3(1f, 1f, caughtFlyTransform.localScale.z);
				
				AudioSource flyFoundSound = scaleDownFlys[currentFly].GetComponent<AudioSource>();
				if(flyFoundSound != null && !flyFoundSound.isPlaying){
					flyFoundSound.Play();
				}
				
				if(scaleDownFlys[currentFly].rigidbody != null){
					if(currentFly == 0){					
						scaleDownFlys[currentFly].rigidbody.AddForce(Vector3.left * 100f);
					} else {
						scaleDownFlys[currentFly].rigidbody.AddForce(Vector3.right * 100f);
					}
				}	
				
				if(currentFly > 0){
					scaleDownFlys[(currentFly - 1)].FindChild("Glow_Fly").GetComponent<MeshRenderer>().enabled = false;
				}				
				scaleDownFlys[currentFly].FindChild("Glow_Fly").GetComponent<MeshRenderer>().enabled = true;				
				
				currentScore += CAUGHT_FLY_BONUS;
				scoreDisplay.text = currentScore.ToString ("###0");
				scoreDisplay.Commit();
						
				currentFly++;
				
				// After the last fly, the counter is reset to 15 so that ScaleDownLastFly can fade
				// the last glow. The next stage is the first one with a positive bonus.
				if(currentFly == scaleDownFlys.Length){
					if(jumpBonus > 0){
						showScoreState = ShowScoreState.Jumps;
						scoreText.text = jumpBonusText;
						scoreText.Commit();
						HandleScoreSound();
					} else if(timeBonus > 0){
						showScoreState = ShowScoreState.Time;
						scoreText.text = timeBonusText;
						scoreText.Commit ();
						HandleScoreSound();
					} else {
						showScoreState = ShowScoreState.Finished;
						scoreText.text = finalScoreText;
						scoreText.Commit ();
						HandleScoreSound();
					}
					scaleFlysDownFrames = SCALE_FLY_IN_FRAMES_DOWN;
				} else {
					scaleDownFlys[currentFly].FindChild("Caught_Fly").GetComponent<MeshRenderer>().enabled = true;
					scaleFlysDownFrames = SCALE_FLY_IN_FRAMES_DOWN;
				}
			}
		}		
	}
	
	/// <summary>
	/// Adds up to 5 points per frame, so a 600 jump bonus takes 120 frames. The loop stops early on
	/// the frame the bonus is used up.
	/// </summary>
	private void ShowJumpBonus(){
		for(int i = 0; i < 5 && currentBonusCounter < jumpBonus; i++){
			currentBonusCounter++;
			currentScore++;
			if(currentBonusCounter >= jumpBonus){
				if(timeBonus > 0){
					showScoreState = ShowScoreState.Time;
					scoreText.text = timeBonusText;
					scoreText.Commit();
					HandleScoreSound();
				} else{ 
					showScoreState = ShowScoreState.Finished;
					scoreText.text = finalScoreText;
					scoreText.Commit();
					HandleScoreSound();
				}	
				currentBonusCounter = 0;
				break;
			}
		}
		scoreDisplay.text = currentScore.ToString ("###0");
		scoreDisplay.Commit();
	}
	
	private void ShowTimeBonus(){
		// Adds CAUGHT_FLY_BONUS / JUMP_BONUS, which is 10 points per frame. A 180 time bonus
		// therefore takes 18 frames.
		for(int i = 0; i < CAUGHT_FLY_BONUS / JUMP_BONUS && currentBonusCounter < timeBonus; i++){
			currentBonusCounter++;
			currentScore++;
			if(currentBonusCounter >= timeBonus){																
				showScoreState = ShowScoreState.Finished;
				scoreText.text = finalScoreText;
				scoreText.Commit();	
				currentBonusCounter = 0;
				HandleScoreSound();
				break;
			}
		}
		
		scoreDisplay.text = currentScore.ToString ("###0");
		scoreDisplay.Commit();
	}
	
	private void ScaleDownLastFly(){
		// currentFly reaches the array length only after every fly has been shown. With zero flies
		// the counter stays 0, so index -1 is never read.
		if(scaleFlysDownFrames > 0 && scaleDownFlys != null && currentFly == scaleDownFlys.Length){
			tk2dSprite glowFlySprite = scaleDownFlys[(currentFly - 1)].FindChild("Glow_Fly").GetComponent<tk2dSprite>();
			glowFlySprite.color = new Color(glowFlySprite.color.r, glowFlySprite.color.g, glowFlySprite.color.b, glowFlySprite.color.a - 0.06666667f);
			scaleFlysDownFrames--;
			if(scaleFlysDownFrames == 0){
				scaleDownFlys[(currentFly - 1)].FindChild("Glow_Fly").GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Changes the text only when the displayed score equals an exact multiple of 1000, up to 5000.
	/// The fly stage adds 1000 and the bonus stages add 1, so each multiple is hit exactly on the
	/// way up.
	/// </summary>
	private void SetResultText(){
		switch(currentScore)
		{
		case 1000:
			resultText.text = scoreText1000;
			resultText.Commit();		
			break;
		case 2000:
			resultText.text = scoreText2000;
			resultText.Commit();		
			break;
		case 3000:
			resultText.text = scoreText3000;
			resultText.Commit();		
			break;
		case 4000:
			resultText.text = scoreText4000;
			resultText.Commit();		
			break;
		case 5000:
			resultText.text = scoreText5000;
			resultText.Commit();		
			break;
		}
	}
	
	private void StopScoreAnimationControl(){
		// On mobile, any touch that is stationary or ended skips the tally, again on every frame
		// the touch is held. On other platforms it happens when the left mouse button is released.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			int tcs = Input.touchCount;
			for(int i = 0; i < tcs; i++){
				Touch touch = Input.GetTouch(i);
				if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Ended){
					ShowFinalScore();
				}
			}
		} else {
			if(Input.GetMouseButtonUp(0)){
				ShowFinalScore();
			}
		}	
	}
	
	/// <summary>
	/// Forces Finished and cancels any fade. Every caught fly is shown at scale 1 with its glow
	/// hidden, and then the final score is written to the display.
	/// </summary>
	private void ShowFinalScore(){
		showScoreState = ShowScoreState.Finished;
		
		scaleFlysDownFrames = 0;
		
		if(scaleDownFlys != null  && scaleDownFlys.Length > 0){			
			foreach(Transform scaleDownFly in scaleDownFlys){
				scaleDownFly.FindChild("Glow_Fly").GetComponent<MeshRenderer>().enabled = false;
				Transform caughtFlyTransform = scaleDownFly.FindChild("Caught_Fly");
				caughtFlyTransform.localScale = new Vector3(1f,1f,caughtFlyTransform.localScale.z);
				
				caughtFlyTransform.GetComponent<MeshRenderer>().enabled = true;
			}			
			// For example, 3 flies give 3000.
			currentScore = scaleDownFlys.Length * CAUGHT_FLY_BONUS;
		}
		
		scoreText.text = finalScoreText;
		scoreText.Commit();
		
		// Runs on the score of all caught flies, before currentScore is set to the final value, so
		// the result text rates the flies as the full count would.
		SetResultText();
		
		currentScore = finalScore;		
		scoreDisplay.text = currentScore.ToString ("###0");
		scoreDisplay.Commit();

		HandleScoreSound(false);
	}

	private void HandleScoreSound(){
		HandleScoreSound(true);
	}

	private void HandleScoreSound(bool changedText){		
		// The change sound plays only if it is not already playing. Each play raises its pitch by
		// 0.2, and nothing here lowers it again.
		if(changedText && scoreChangeSound != null && !scoreChangeSound.isPlaying){
			scoreChangeSound.Play();
			scoreChangeSound.pitch += 0.2f;
		}
		
		// The counting sound starts for the Jumps and Time stages and stops at Finished.
		switch(showScoreState){
		case ShowScoreState.Jumps:
		case ShowScoreState.Time:
			if(scoreSound != null){
				scoreSound.Play();
			}
			break;
		case ShowScoreState.Finished:
			if(scoreSound != null){
				scoreSound.Stop ();
			}
			break;
		}
	}

    /// <summary>
    /// Called through the callback registered in Start. The trophy and the social post each run
    /// only if their object was found.
    /// </summary>
    public void OnAchievementCompleted(string achievement){
        
        if (achievementTrophyScript != null) {
            achievementTrophyScript.ShowAchievementTrophy();
        }

        if (socialSystem != null) {
            socialSystem.PostAchievement(achievement);
        }
    }
}
