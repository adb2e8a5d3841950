/*
 * Drives a hand enemy through a cycle of phases each frame. While idle it follows the player's x.
 * When the idle timer runs out it drops under physics. After any tagged collision it rises back to
 * its start height and then idles for a random time. Collisions kill the player or certain
 * enemies. Touching the Electric_Flash trap starts a death phase: four flash sprites light in turn
 * while the hand floats upward, and then it is destroyed. All movement pauses while the camera is
 * scrolling.
 */
using UnityEngine;

public class EvilHandScript : MonoBehaviour {
	/// <summary>
	/// The random wait before the next drop is chosen between these two values, in seconds, through
	/// Random.Range.
	/// </summary>
	public float idleSecondsMin = 2.0f;
	public float idleSecondsMax = 4.0f;
	public float moveSpeedUp = 2.0f;
	/// <summary>
	/// The death phase lasts this many Update calls before the object is destroyed.
	/// </summary>
	public int deathFrames = 120;
	
	public tk2dAnimatedSprite electricFlash1;
	public tk2dAnimatedSprite electricFlash2;
	public tk2dAnimatedSprite electricFlash3;
	public tk2dAnimatedSprite electricFlash4;
	
	private Vector3 savedStartPosition;
	private float currentIdleTimer;
	private PlayerControlScript playerControlScript;
	private CameraMoveScript cameraMoveScript;
	
	private enum MovePhase {
		Idle = 0,
		Down = 1,
		Up = 2,
		Death = 3
	}
	
	private MovePhase currentMovePhase;
	private int currentDeathFrames = 0;
	/// <summary>
	/// Index, from 0 to 3, of the flash sprite that is currently lit during the death phase.
	/// </summary>
	private int britzelPhase = 0;
	
	// Use this for initialization
	void Start () {
		// A timer of 0 ends the first idle as soon as Time.time is above 0.
		currentIdleTimer = 0.0f;
		currentMovePhase = MovePhase.Idle;
		savedStartPosition = transform.position;
		
		var cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
		if (cameraObject != null) {
			cameraMoveScript = cameraObject.GetComponent<CameraMoveScript>();
		}
		
		var playerObject = GameObject.Find("Body");
		if (playerObject != null && playerObject.tag == "Player") {
			playerControlScript = playerObject.GetComponent<PlayerControlScript>();
		}
	}
	
	void Update() {
		if (cameraMoveScript != null && cameraMoveScript.GetCameraState() == CameraMoveScript.CameraState.Scrolling) {
			return;
		}

		switch (currentMovePhase) {
			case MovePhase.Idle:
				if (currentIdleTimer < Time.time) {
					currentMovePhase = MovePhase.Down;
				} else {
					// Depends on the player object that Start finds by the name Body and the tag
					// Player.
					GetComponent<Rigidbody>().MovePosition(new Vector3(playerControlScript.transform.position.x, transform.position.y, transform.position.z));	
				}
				break;
			case MovePhase.Down:
				if (!playerControlScript.IsReleased()) {
					GetComponent<Rigidbody>().MovePosition(new Vector3(playerControlScript.transform.position.x, transform.position.y, transform.position.z));
					// Turning off kinematic lets gravity pull the hand down while it keeps
					// following the player's x. When IsReleased returns true, it only follows x
					// and kinematic is left unchanged.
					GetComponent<Rigidbody>().isKinematic = false;
				} else {
					GetComponent<Rigidbody>().MovePosition(new Vector3(playerControlScript.transform.position.x, transform.position.y, transform.position.z));
				}
				break;
			case MovePhase.Up:
				// Rises moveSpeedUp units per frame. Once it is above the start height, it is
				// snapped back to that height and a new idle deadline is set; with the defaults
				// this is Time.time plus 2 to 4 seconds.
				GetComponent<Rigidbody>().MovePosition(transform.position + (Vector3.up * moveSpeedUp));
				if (transform.position.y > savedStartPosition.y) {
					transform.position = new Vector3(transform.position.x, savedStartPosition.y, transform.position.z);
					currentIdleTimer = Time.time + (Random.Range(idleSecondsMin, idleSecondsMax));
					currentMovePhase = MovePhase.Idle;
				}
				break;
			case MovePhase.Death:
				// Only every ninth frame moves the lit flash one step along, from 1 to 4 and then
				// back to 1. With the default 120, the check sees the values 120 down to 1, so the
				// flash moves at 117, 108, and so on down to 9, which is thirteen steps.
				if (currentDeathFrames % 9 == 0) {
					switch (britzelPhase) {
						case 0:
							electricFlash1.Play("ElectricFlash_On");
							electricFlash4.Play("ElectricFlash_Off");
							++britzelPhase;
							break;
						case 1:
							electricFlash1.Play("ElectricFlash_Off");
							electricFlash2.Play("ElectricFlash_On");
							++britzelPhase;
							break;
						case 2:
							electricFlash2.Play("ElectricFlash_Off");
							electricFlash3.Play("ElectricFlash_On");
							++britzelPhase;
							break;
						case 3:
							electricFlash3.Play("ElectricFlash_Off");
							electricFlash4.Play("ElectricFlash_On");
							britzelPhase = 0;
							break;
					}
				}
				// Rises at half speed while dying.
				GetComponent<Rigidbody>().MovePosition(transform.position + (Vector3.up * (moveSpeedUp / 2.0f)));
				--currentDeathFrames;
				if (currentDeathFrames == 0) {
					Destroy(gameObject);
				}
				break;
		}		
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Player") {
			playerControlScript.Death(DeathTypes.Enemy);
		} else if (collision.gameObject.tag == "Enemy" && collision.gameObject.name == "Enemy_Rat") {
			collision.transform.GetComponent<RatScript>().DeathRat();
		} else if (collision.gameObject.tag == "Enemy" && collision.gameObject.name == "Common_Asselhoff") {
			collision.transform.GetComponent<AsselHoffScript>().AutoSplatAssel();
		} else if (collision.gameObject.tag == "Trap" && collision.gameObject.name == "Electric_Flash") {
			// Returns early so the trap hit does not reach the rise below, which would replace the
			// Death phase.
			DeathToTheHand();
			return;
		}

		// Any tagged object makes the hand stop falling and go up, including the player and the
		// enemies handled above. Untagged objects are ignored.
		if (collision.gameObject.tag != "Untagged") {
			GetComponent<Rigidbody>().isKinematic = true;
			currentMovePhase = MovePhase.Up;
		}
	}
	
	/// <summary>
	/// Turns off the collider so no more hits are handled, and makes the body kinematic so that
	/// only MovePosition moves it. Update then runs the death sequence.
	/// </summary>
	public void DeathToTheHand() {
		britzelPhase = 0;
		GetComponent<Collider>().enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		currentDeathFrames = deathFrames;
		currentMovePhase = MovePhase.Death;
	}
}
