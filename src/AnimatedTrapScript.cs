/*
 * A one-shot trap: the first collider to enter the trigger, of any kind, plays the animation and
 * sound and may kill the player, and every later entry is ignored.
 */
using UnityEngine;

public class AnimatedTrapScript : MonoBehaviour {
	public string animationName;
	public bool canKillStretchingPlayer = false;
	public DeathTypes deathType = DeathTypes.Hole;
	
	private bool trapActivated = false;
	private AudioSource trapSound;
	
	void Start() {
		trapSound = GetComponent<AudioSource>();
	}
	
	void OnTriggerEnter(Collider other) {
		if(!trapActivated) {
			tk2dAnimatedSprite sprite = GetComponent<tk2dAnimatedSprite>();
			if(sprite != null) {
				if(animationName != null) {
					sprite.Play(animationName);
				}
			}
			
			if(other.gameObject.tag == "Player") {
				// A trigger collider on the player is spared unless canKillStretchingPlayer is
				// set.
				if(canKillStretchingPlayer || !other.collider.isTrigger)
				other.GetComponent<PlayerControlScript>().Death(deathType);
			}
			
			if(trapSound != null) {
				trapSound.Play();
			}
			
			trapActivated = true;
		}
	}
}
