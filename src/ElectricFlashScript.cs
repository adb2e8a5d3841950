/*
 * Switches an electric hazard on and off frame by frame. Each switch changes the sprite animation
 * and stops, pauses or restarts its sound. While it is on, it kills a player or the evil hand that
 * touches it. Update first handles a game pause by pausing the audio. It then counts down an
 * optional starting off delay, and only after that runs one of three modes: always off, always on,
 * or alternating on frameCounter. The trigger and collision handlers only read the isOn flag that
 * Update sets.
 */
using UnityEngine;

public class ElectricFlashScript : MonoBehaviour {	
	public string electricFlashAnimationName = "ElectricSocketFlash";	
	public DeathTypes deathType = DeathTypes.Electric;
	public bool canKillStretchingPlayer = false;
	
	public int intervalFramesOn = 0;
	public int intervalFramesOff = 0;
	
	public int initialOffFrames = 0;
	
	private tk2dAnimatedSprite sprite = null;	
	private AudioSource electricFlashAudio = null;
	/// <summary>
	/// Starts true, so the first off branch that runs will call Stop or Pause on the audio.
	/// </summary>
	private bool electricFlashAudioPlaying = true;
	
	private bool isOn = false;
	
	private int frameCounter = 0;
	private int initialOffFrameCounter = 0;
	
	private bool paused = false;
	
	// Use this for initialization
	void Start () {
		electricFlashAudio = GetComponent<AudioSource>();
		sprite = GetComponent<tk2dAnimatedSprite>();
		
		// While initialOffFrameCounter is above zero, Update returns before any mode logic, so
		// isOn stays false for that many frames.
		if(initialOffFrames > 0){
			sprite.Play(electricFlashAnimationName + "_Off");
			initialOffFrameCounter = initialOffFrames;
		}
	}
	
	public bool IsElectricFlashOn(){
		return isOn;
	}
	
	// Update is called once per frame
	void Update () {	
		// paused is set only when audio was playing at the moment of pausing. Resuming therefore
		// restarts only audio that this pause interrupted.
		if(Time.timeScale <= 0){
			if(electricFlashAudio != null && electricFlashAudioPlaying){
				electricFlashAudio.Pause();
				electricFlashAudioPlaying = false;
				paused = true;
			}
			return;	
		} else if(paused && Time.timeScale > 0){
			if(electricFlashAudio != null && !electricFlashAudioPlaying){
				electricFlashAudio.Play();
				electricFlashAudioPlaying = true;
			}
			paused = false;
		}
		
		if(initialOffFrameCounter > 0){
			initialOffFrameCounter--;
			return;
		}	
		// Always-off mode. The off animation is replayed only after the current animation has
		// finished playing.
		if(intervalFramesOn == 0){
			isOn = false;
			
			if(sprite != null && !sprite.isPlaying()){
				sprite.Play(electricFlashAnimationName + "_Off");					
			}
			
			if(electricFlashAudio != null && electricFlashAudioPlaying){
				electricFlashAudio.Stop();
				electricFlashAudioPlaying = false;
			}
		} else if(intervalFramesOn == 1 && intervalFramesOff == 0){
			isOn = true;
			
			if(sprite != null && !sprite.isPlaying()){
				sprite.Play(electricFlashAnimationName + "_On");					
			}
			
			if(electricFlashAudio != null && !electricFlashAudioPlaying){				
				electricFlashAudio.Play();
				electricFlashAudioPlaying = true;
			}
		} else if(isOn){
			if(frameCounter > 0){
				frameCounter--;
			} else {
				isOn = false;
				frameCounter = intervalFramesOff;
				
				if(sprite != null){
					sprite.Play(electricFlashAnimationName + "_Off");					
				}
				
				if(electricFlashAudio != null && electricFlashAudioPlaying){
					electricFlashAudio.Pause();
					electricFlashAudioPlaying = false;
				}
			}
		} else {
			if(frameCounter > 0){
				frameCounter--;
			} else {
				isOn = true;
				frameCounter = intervalFramesOn;	
				
				if(sprite != null){
					sprite.Play(electricFlashAnimationName + "_On");
				}
				
				if(electricFlashAudio != null && !electricFlashAudioPlaying){
					electricFlashAudio.Play();
					electricFlashAudioPlaying = true;
				}
			}
		}
	}
	
	/// <summary>
	/// A player whose collider is a trigger dies only when canKillStretchingPlayer is set. The evil
	/// hand is killed only on entry, not while it stays inside.
	/// </summary>
	void OnTriggerEnter(Collider other){		
		if(isOn && other.gameObject.tag == "Player"){
			if(canKillStretchingPlayer || !other.collider.isTrigger){
				other.GetComponent<PlayerControlScript>().Death(deathType);
			}				
		} else if(isOn && other.gameObject.tag == "SpecialObject" && other.gameObject.name == "Evil_Hand"){
			other.GetComponent<EvilHandScript>().DeathToTheHand();
		}
		
	}
	
	void OnTriggerStay(Collider other){
		if(isOn && other.gameObject.tag == "Player"){
			if(canKillStretchingPlayer || !other.collider.isTrigger){
				other.GetComponent<PlayerControlScript>().Death(deathType);
			}				
		}
	}
	
	/// <summary>
	/// The collision versions apply the same rule, using the trigger flag of the player's collider
	/// from the collision.
	/// </summary>
	void OnCollisionEnter(Collision collision){
		if(isOn && collision.gameObject.tag == "Player"){
			if(canKillStretchingPlayer || !collision.collider.isTrigger){
				collision.transform.GetComponent<PlayerControlScript>().Death(deathType);	
			}			
		}
	}
	
	void OnCollisionStay(Collision collision){
		if(isOn && collision.gameObject.tag == "Player"){
			if(canKillStretchingPlayer || !collision.collider.isTrigger){
				collision.transform.GetComponent<PlayerControlScript>().Death(deathType);	
			}		
		}
	}
}
