/*
 * When the player enters or stays in this trigger, Exit stores any alternative exit level and
 * possibly a shrink win animation in the active level data, then tells the player to exit. Exit
 * runs again on every frame the player stays inside. Update keeps easing the player toward the
 * trigger's position.
 */
using UnityEngine;

public class ExitTriggerScript : MonoBehaviour {
		
	public string toLevel = "";
	
	private const string JUMP_SCHOOL_SPRITE = "Common_Training_Jumpbook_01";
	private Transform player = null;
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			player = other.transform;
			Exit();				
		}		
	}
	
	void OnTriggerStay(Collider other){
		if(other.gameObject.tag == "Player"){
			player = other.transform;
			Exit();
		}		
	}
	
	void Update(){
		if(player != null){
			// Each frame the player moves a deltaTime*10 fraction of the remaining distance, so it
			// slows as it nears the centre.
			player.transform.position = Vector3.Lerp (player.transform.position, transform.position, Time.deltaTime * 10f);
		}
	}
	
	private void Exit (){
		if(!string.IsNullOrEmpty(toLevel)){
			GameObject playerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
			if(playerPrefs != null){
				PlayerPrefsScript prefs = playerPrefs.GetComponent<PlayerPrefsScript>();
				prefs.GetActiveLevelData().AlternativeLevelExit = toLevel;
				
				tk2dSprite sprite = GetComponent<tk2dSprite>();				
				
				// The shrink win animation is chosen only when this exit's sprite is the jump-book
				// sprite.
				if(sprite != null && sprite.spriteId == sprite.GetSpriteIdByName(JUMP_SCHOOL_SPRITE)){
					prefs.GetActiveLevelData().WinAnimation = PlayerPrefsScript.WinAnimation.Shrink;
				}
			}
		}
		player.GetComponent<PlayerControlScript>().Exit(toLevel);
	}
}
