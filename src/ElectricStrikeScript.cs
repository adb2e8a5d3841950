/*
 * Shows a lethal strike between two flash emitters. Each unpaused frame it checks whether both
 * flashes are on and lined up on the chosen axis; if so, it centres itself between them, plays the
 * _On clip and unmutes its audio. When the pair stops matching, it plays _Off and mutes once. The
 * isOn flag it keeps is what the trigger callbacks read before they kill the player.
 */
using UnityEngine;

public class ElectricStrikeScript : MonoBehaviour {
	public string electricStrikeAnimationName = "MovingTeslaCoilStrike";
	public bool canKillStretchingPlayer = false;
	
	public DeathTypes deathType = DeathTypes.Electric;
	
	public float maxDiffOnXAxis = 0.2f;
	public bool useXAxis = true;
	
	public Transform electricFlashUp;
	public Transform electricFlashDown;
		
	private tk2dAnimatedSprite sprite;
	private ElectricFlashScript electricFlashScriptUp;
	private ElectricFlashScript electricFlashScriptDown;
	
	private AudioSource electricStrikeAudio;
	
	private bool isOn = false;

	void Start() {
		sprite = GetComponent<tk2dAnimatedSprite>();
		electricStrikeAudio = GetComponent<AudioSource>();
		electricFlashScriptUp = electricFlashUp.GetComponent<ElectricFlashScript>();
		electricFlashScriptDown = electricFlashDown.GetComponent<ElectricFlashScript>();
	}
	
	void Update() {
        // While time is stopped, only the audio is muted, and isOn and the animation stay as they
        // are until play resumes.
        if (Time.timeScale <= 0f)
        {
			if(electricStrikeAudio != null && !electricStrikeAudio.mute) {
				electricStrikeAudio.mute = true;
			}
            return;
        }
		
		if(useXAxis) { // vertical
			CheckXAxis();
		} else { // horizontal
			CheckYAxis();
		}
	}
	
	private void CheckXAxis() {
		
		if(Mathf.Abs(electricFlashUp.position.x - electricFlashDown.position.x) < maxDiffOnXAxis 
			&& electricFlashScriptUp.IsElectricFlashOn() && electricFlashScriptDown.IsElectricFlashOn()) {
			// The midpoint is down - (down - up) / 2, so a down x of 3 and an up x of 1 give an x
			// of 2.
			transform.position = new Vector3(electricFlashDown.position.x 
				- (electricFlashDown.position.x - electricFlashUp.position.x) / 2, transform.position.y, transform.position.z);
				
			// _On starts only when no clip is playing, so a running clip is not restarted every
			// frame.
			if(!sprite.isPlaying()) {
				sprite.Play(electricStrikeAnimationName + "_On");
			}
			if(electricStrikeAudio != null) {
				if(electricStrikeAudio.mute) {
					electricStrikeAudio.mute = false;
				}
			}	
			isOn = true;
		} else {
			// Only the change from on to off plays _Off, so it is not replayed every frame.
			if(isOn) {
				if(electricStrikeAudio != null) {
					if(!electricStrikeAudio.mute) {
						electricStrikeAudio.mute = true;
					}
				}
				sprite.Play(electricStrikeAnimationName + "_Off");
				isOn = false;
			}
		}
	}
	
	private void CheckYAxis() {
		
		// maxDiffOnXAxis is used as the tolerance on the y axis too.
		if(Mathf.Abs(electricFlashUp.position.y - electricFlashDown.position.y) < maxDiffOnXAxis 
			&& electricFlashScriptUp.IsElectricFlashOn() && electricFlashScriptDown.IsElectricFlashOn()) {
			transform.position = new Vector3(transform.position.x, electricFlashDown.position.y 
				- (electricFlashDown.position.y - electricFlashUp.position.y) / 2, transform.position.z);
					
			if(!sprite.isPlaying()) {
				sprite.Play(electricStrikeAnimationName + "_On");
			}
			if(electricStrikeAudio != null) {
				if(electricStrikeAudio.mute) {
					electricStrikeAudio.mute = false;
				}
			}	
			isOn = true;
		}
		else {
			if(isOn) {
				sprite.Play(electricStrikeAnimationName + "_Off");
				if(electricStrikeAudio != null) {
					if(!electricStrikeAudio.mute) {
						electricStrikeAudio.mute = true;
					}
				}
				isOn = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(isOn && other.gameObject.tag == "Player") {
			if(canKillStretchingPlayer || !other.collider.isTrigger)
			other.GetComponent<PlayerControlScript>().Death(deathType);
		}
	}
	
	/// <summary>
	/// Stay also kills, so a player already inside when the strike turns on is still caught.
	/// </summary>
	void OnTriggerStay(Collider other) {
		if(isOn && other.gameObject.tag == "Player") {
			if(canKillStretchingPlayer || !other.collider.isTrigger)
			other.GetComponent<PlayerControlScript>().Death(deathType);
		}
	}
}
