using UnityEngine;

public class MovingPlatformScript : MonoBehaviour {

	public bool upDownMovement = false;
	public tk2dAnimatedSprite button;
	public Transform smallWheel;
	public Transform bigWheel;
	
	public float maxRight = 1f;
	public float maxLeft = -1f;
	public float wheelRotationSpeedMultiplier = 2.0f;
	public float controlColliderRadius = 0.2f;
	
	private CameraMoveScript cameraMoveScript;
	private PlayerControlScript playerControlScript;
	
	private GameObject controller;
	
	private enum PlatformState { Idle, Activated, Dragged };
	private PlatformState platformState = PlatformState.Idle;
	
	private readonly Color moveRangeColor = new Color(1f, 0f, 1f, 1f);
	
	private TouchFx touchFx = null;
	private GlowEffect glow = null;
	
	private const int AUDIO_STOP_FRAMES = 15;
	private AudioSource movingPlatformAudio;
	private int audioStopFrameCounter = 0;
	private bool audioIsPlaying = false;
	private float savedVolume = 0;
	
	/// <summary>
	/// Draws the movement track in the editor. maxLeft and maxRight are world coordinates on y when
	/// upDownMovement is set, otherwise on x.
	/// </summary>
	public void OnDrawGizmos() {
		Gizmos.color = moveRangeColor;
		if(upDownMovement){
			Gizmos.DrawLine(new Vector3(transform.position.x, maxLeft, transform.position.z), new Vector3(transform.position.x, maxRight, transform.position.z));
		} else {
			Gizmos.DrawLine(new Vector3(maxLeft, transform.position.y, transform.position.z), new Vector3(maxRight, transform.position.y, transform.position.z));
		}
	}
	
	// Use this for initialization
	void Start () {
		
		// Find Camera
		GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
		if(camera != null){
			cameraMoveScript = camera.GetComponent<CameraMoveScript>();
		}
		
		// Find Player
		GameObject player = GameObject.Find("Body");
		if(player != null && player.tag == "Player"){
			playerControlScript = player.GetComponent<PlayerControlScript>();
		}
		
		// Find TouchFX
		GameObject effectGO = GameObject.FindGameObjectWithTag("TouchFx");
		if(effectGO != null){
			touchFx = effectGO.GetComponentInChildren<TouchFx>();
			glow = GetComponentInChildren<GlowEffect>();
		}
		
		movingPlatformAudio = GetComponent<AudioSource>();
		if(movingPlatformAudio != null){
			savedVolume = movingPlatformAudio.volume;
		}
		
		// Make control collider
		controller = new GameObject("MovingPlatformController");
		controller.gameObject.tag = "Controller";
		controller.transform.parent = transform;
		controller.transform.position = new Vector3(0, 0, -2);
		SphereCollider colliderComponent = controller.AddComponent("SphereCollider") as SphereCollider;
		if(colliderComponent != null){
			colliderComponent.isTrigger = true;
		    colliderComponent.radius = controlColliderRadius;
	        colliderComponent.center = controller.transform.InverseTransformPoint(transform.position + controller.transform.position);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// While the player is being touched and stands on this platform, input is left to the
		// player script, so the platform neither moves nor fades its audio this frame.
		if (playerControlScript != null && playerControlScript.IsTouchOnPlayer() && playerControlScript.IsOnMovingPlatform(transform)) {
			return;
		}
		
		// Fade-out: a positive counter lowers the volume by savedVolume / 15 each frame, so it
		// reaches about zero after AUDIO_STOP_FRAMES frames and is then paused. A value of -1
		// means the sound is playing with no fade.
		if(audioStopFrameCounter > 0) {
			movingPlatformAudio.volume -= savedVolume / AUDIO_STOP_FRAMES;
			audioStopFrameCounter--;
			if(audioStopFrameCounter == 0) {
				movingPlatformAudio.Pause();
				audioIsPlaying = false;
			}
		}
		
		// If device is mobile platform
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if (Input.touchCount > 0) {
				// Get the best touch with the distance between platform and touch position 
				Touch touch = GetBestTouch();
				
				// for touch begin execute one time only
				switch (touch.phase) {
				
				case TouchPhase.Began:
					// check if platform is idle
					if (platformState == PlatformState.Idle) {
						// activate platform
						ActivatePlatform(touch.position);
					}
					break;
				
				case TouchPhase.Moved: 
					// check if platform is already activated or dragged
					if (platformState == PlatformState.Activated || platformState == PlatformState.Dragged) {
						// drag platform
						DragPlatform(touch.position);
					}
					break;
					
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					// check if platform is activated or dragged
					if (platformState != PlatformState.Idle) {
						// release platform
						ReleasePlatform();
					}
					break;
				}
			}	
		}
		else {
			// Mouse path: activation needs a press on the controller, dragging follows the cursor
			// every frame while held, and release returns to Idle.
			if (Input.GetMouseButtonDown(0) && platformState == PlatformState.Idle) {
				ActivatePlatform(Input.mousePosition);
			}
			
			if (platformState == PlatformState.Activated || platformState == PlatformState.Dragged) {
				DragPlatform(Input.mousePosition);
			}
			
			if (Input.GetMouseButtonUp(0) && platformState != PlatformState.Idle) {
				ReleasePlatform();
			}		
		}
	}
	
	/// <summary>
	/// With several touches, the one whose world point is closest to the platform drives it. Ties
	/// keep the earlier touch.
	/// </summary>
	Touch GetBestTouch() {
		// get the first touch
		Touch bestTouch = Input.GetTouch(0);
		// if is more than one touch, then get the best touch
		if(Input.touchCount > 1) {
			// get touch position
			Vector3 touchPos = Camera.main.ScreenToWorldPoint(bestTouch.position);
			// calculate distance between platform and touch position
			float distance = Vector3.Distance(transform.position, touchPos);	
			for(int i = 1; i < Input.touchCount; i++) {
				// get another touch
				Touch tempTouch = Input.GetTouch(i);
				// get touch position
				touchPos = Camera.main.ScreenToWorldPoint(tempTouch.position);
				// calculate distance between platform and touch position
				float tempDist = Vector3.Distance(transform.position, touchPos);
				// check if the distance is smaller than the current smallest distance, then change the best touch
				if(tempDist < distance) {
					bestTouch = tempTouch;
					distance = tempDist;
				}
			}
		}
		return bestTouch;
	}
	
	void ActivatePlatform(Vector3 position) {
		// check if game is running
		if (Time.timeScale > 0.1f) {
			RaycastHit hit;
			// get ray from touch/ mouse position
			Ray ray = Camera.main.ScreenPointToRay(position);
			
			// check if raycasthit object is the controller
			if (Physics.Raycast(ray, out hit)) {
				// Only a hit on this platform's own control collider activates it, so other
				// platforms sharing the scene ignore the press.
				if(hit.collider.gameObject == controller){
					
						// change button sprite
						if(button != null){
							button.Play("ButtonOn");
						}
						
						// configure touchFX
						if(touchFx != null && touchFx.UseTouchFx()){
							touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
							touchFx.SetActivated(true);
							
							// disable blinking button
							if(glow != null){
								glow.GetComponent<MeshRenderer>().enabled = false;
							}
						}
						
						// change platform state
						platformState = PlatformState.Activated;
				}
			}
		}
	}
	
	void DragPlatform(Vector3 position) {
		// check if player is not moved by camera
		if (cameraMoveScript == null || cameraMoveScript.GetCameraState() != CameraMoveScript.CameraState.AutoMove) {
			
			// change platform state
			platformState = PlatformState.Dragged;
			
			// check if is moved vertical or horizontal
			if (upDownMovement) {
				DragPlatformUpDown(position);
			}
			else {
				DragPlatformLeftRight(position);
			}				
			
			// control touchFX
			if(touchFx != null && touchFx.UseTouchFx()){
				touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
			}
		}
	}
	
	void DragPlatformUpDown(Vector3 position) {
		// change touch position to world point
		Vector3 touchPos = Camera.main.ScreenToWorldPoint(position);
		// The touch coordinate clamped to [maxLeft, maxRight]. It is used below to decide whether
		// the platform actually moves.
		float clampedTarget = touchPos.y;
		if(touchPos.y > maxRight){
			rigidbody.MovePosition(new Vector3(transform.position.x, maxRight, transform.position.z));
			clampedTarget = maxRight;
		}
		else if(touchPos.y < maxLeft){
			rigidbody.MovePosition(new Vector3(transform.position.x, maxLeft, transform.position.z));
			clampedTarget = maxLeft;
		}
		else{
			// Wheels turn in opposite directions by a fixed step per frame, whatever the drag
			// distance.
			if(transform.position.y > touchPos.y){
				// rotate wheel
				bigWheel.Rotate(Vector3.back * wheelRotationSpeedMultiplier);
				smallWheel.Rotate(Vector3.forward * wheelRotationSpeedMultiplier);
			}
			else if(transform.position.y < touchPos.y){
				// rotate wheel
				bigWheel.Rotate(Vector3.forward * wheelRotationSpeedMultiplier);
				smallWheel.Rotate(Vector3.back * wheelRotationSpeedMultiplier);
			}
			// make platform bounce, follow touch position
			rigidbody.MovePosition(new Vector3(transform.position.x, touchPos.y, transform.position.z));
		}
		
		if(movingPlatformAudio != null){
			// A move of more than 0.005 units restarts full-volume sound and cancels any fade. The
			// counter >= 0 test means this only happens when the sound is idle or fading, not when
			// it is already playing.
			if(Mathf.Abs(clampedTarget - transform.position.y) > 0.005f && audioStopFrameCounter >= 0){
				audioStopFrameCounter = -1;
				movingPlatformAudio.volume = savedVolume;
				if(audioIsPlaying == false) {
					movingPlatformAudio.Play();
					audioIsPlaying = true;
				}
			}
			else if(Mathf.Abs(clampedTarget - transform.position.y) <= 0.005f && audioStopFrameCounter < 0) {
				audioStopFrameCounter = AUDIO_STOP_FRAMES;
			}
		}

	}
	
	void DragPlatformLeftRight(Vector3 position) {
		// change touch position to world point
		Vector3 touchPos = Camera.main.ScreenToWorldPoint(position);
		// check if touch is still in set boundary
		float clampedTarget = touchPos.x;
		// Touches outside the track pin the platform to the nearest end, for example maxRight = 1
		// and touch x = 3 places it at x = 1.
		if(touchPos.x > maxRight){
			rigidbody.MovePosition(new Vector3(maxRight, transform.position.y, transform.position.z));
			clampedTarget = maxRight;
		}
		else if(touchPos.x < maxLeft){
			rigidbody.MovePosition(new Vector3(maxLeft, transform.position.y, transform.position.z));
			clampedTarget = maxLeft;
		}
		else{
			if(transform.position.x > touchPos.x){
				// rotate wheel
				bigWheel.Rotate(Vector3.back * wheelRotationSpeedMultiplier);
				smallWheel.Rotate(Vector3.forward * wheelRotationSpeedMultiplier);
			}
			else if(transform.position.x < touchPos.x){
				// rotate wheel
				bigWheel.Rotate(Vector3.forward * wheelRotationSpeedMultiplier);
				smallWheel.Rotate(Vector3.back * wheelRotationSpeedMultiplier);
			}
			// make platform bounce, follow touch position
			rigidbody.MovePosition(new Vector3(touchPos.x, transform.position.y, transform.position.z));
		}
		
		if(movingPlatformAudio != null){
			// Same audio rule as the vertical case, measured on x.
			if(Mathf.Abs(clampedTarget - transform.position.x) > 0.005f && audioStopFrameCounter >= 0){
				audioStopFrameCounter = -1;
				movingPlatformAudio.volume = savedVolume;
				if(audioIsPlaying == false) {
					movingPlatformAudio.Play();
					audioIsPlaying = true;
				}
			}
			else if(Mathf.Abs(clampedTarget - transform.position.x) <= 0.005f && audioStopFrameCounter < 0) {
				audioStopFrameCounter = AUDIO_STOP_FRAMES;
			}
		}
	}
	
	void ReleasePlatform() {
		
		// change button sprite
		if(button != null){
			button.Play("ButtonOff");
		}
		
		// configure touchFX
		if(touchFx != null && touchFx.UseTouchFx()){
			touchFx.SetActivated(false);
			
			// enable blinking button
			if(glow != null){
				glow.GetComponent<MeshRenderer>().enabled = true;
			}
		}
		
		if(movingPlatformAudio != null) {
			// Start the fade only if the sound is playing. An idle or already fading sound is left
			// alone.
			if(audioStopFrameCounter < 0) {
				audioStopFrameCounter = AUDIO_STOP_FRAMES;
			}
		}
		
		platformState = PlatformState.Idle;
	}
	
	void OnCollisionExit(Collision collision) {
		if(collision.rigidbody != null){
			// stop/pull down to collider if platform exists collider (movement is dragged or activated)
			if(platformState == PlatformState.Activated || platformState == PlatformState.Dragged){
				// A body leaving the moving platform gets a small downward push. The player is
				// pushed only while idle, so an active jump is not disturbed.
				if(collision.gameObject.tag != "Player" || (playerControlScript != null && playerControlScript.IsIdle())){
					collision.rigidbody.AddForce(Vector3.down * 0.1f);
				}
			}		
		}
	}
	
	void OnCollisionStay(Collision collision) {
		if(upDownMovement){
			if(collision.rigidbody != null){
				// stop/pull down to collider if platform exists collider (movement is dragged or activated)
				if(platformState == PlatformState.Activated || platformState == PlatformState.Dragged){
					// On a vertical track, touching bodies are held still while the platform is
					// grabbed, so they ride with it instead of bouncing off.
					collision.rigidbody.velocity = Vector3.zero;
				}
			}
		}
	}
	
}
