/*
 * Moves a 2D camera through intro, tutorial, drag and follow phases, all held in the single
 * cameraState field. Start finds the player, the GUI camera and the level attributes, then picks
 * Initial or Locked. Each Update runs one of three things, in priority order: the intro waypoint
 * walk, the tutorial check, or touch and mouse drag handling. LateUpdate switches to AutoMove when
 * the followed body moves fast and lerps toward an offset target. Target positions are clamped by
 * CheckCameraPosition, and public setters let other code force a position or state.
 */
using UnityEngine;

[System.Obsolete("Use New Version CameraMoveScript")]
public class CameraMoveScriptOld : MonoBehaviour {

	/// <summary>
	/// Speed threshold in world units per second; a followed rigidbody moving faster than this
	/// forces AutoMove in LateUpdate.
	/// </summary>
	private const float PLAYER_FALLING_DIFF = 1.0f;

	/// <summary>
	/// ActivateCamera yields Activated, and the first DragCamera call turns it into Dragged; input
	/// code treats both as an active drag.
	/// </summary>
	public enum CameraState {
		Initial, // inital move from start to player position
		Locked, // camera does not follow
		AutoMove, // camera follows on player move
		Activated, // camera follows dragging of camera
		Dragged,
		Tutorial,
	}
    
    /// <summary>
    /// Rect takes x, y, width and height, so the default gives xMin -1, xMax 0, yMin -1 and yMax 1.
    /// </summary>
    public Rect cameraMoveAreaBounds = new Rect(-1.0f, -1.0f, 1.0f, 2.0f);
    private Color cameraMoveAreaDisplayColor = new Color(1.0f, 0.0f, 0.0f, 0.5f);

    public Transform objectToFollow;
	public float cameraSpeed = 5.0f;
    public float cameraMoveSpeed = 20.0f;

	public float yModifierForCamPosition = 0.45f;
	public float xModifierForCamPosition = 0.9f;
	public float yModifierForParachuteCamPosition = -0.45f;
	/// <summary>
	/// In LateUpdate each world unit of x and y distance adds this much to the lerp rate; for
	/// example, cameraSpeed 5, dx 0.5, dy 0.2 and multiplier 10 give 5 + 5 + 2 = 12.
	/// </summary>
	public float speedUpMultiplyer = 10.0f; // moving horizontal = more speed
	/// <summary>
	/// Raises only the lower y bound in CheckCameraPosition.
	/// </summary>
	public float iPadMoveBoundsY = 0.0f;

	public bool smoothOutCamera = false;
	public float smoothOutMult = 3f;
	/// <summary>
	/// After a drag release, the camera lerps toward an overshoot point for smoothOutFrames frames,
	/// with the x overshoot scaled by smoothOutMult.
	/// </summary>
	public int smoothOutFrames = 45;

	
	// init start
	public Vector2[] initialStartMovePath;
	public float initialStartMoveSpeed;
	private Color initialStartPathColor = new Color(0.5f, 0.0f, 0.5f, 1.0f);
	/// <summary>
	/// Index into initialStartMovePath; -1 marks the intro as finished or cancelled, which also
	/// stops CancelInitialMoveCamera from snapping again.
	/// </summary>
	private int currentWayPoint = 0;

	// tutorial move
	public Transform tutorial;
	public CameraTutorialScript cameraTutorial;


	private CameraState cameraState = CameraState.Locked;
	/// <summary>
	/// Extra offset added to the follow target when the player is not parachuting.
	/// </summary>
	private Vector3 addToTargetPosition = Vector3.zero;

	private PlayerControlScript playerControlScript;
	/// <summary>
	/// -1 means no finger owns a drag.
	/// </summary>
	private int touchFingerId = -1; // only used for iOS
	/// <summary>
	/// 0 means no earlier click, so the first click can never count as a double click.
	/// </summary>
	private float lastTimeMouseClick = 0.0f; // only used for desktop

	/// <summary>
	/// World point under the pointer when a drag was activated; DragCamera and ReleaseCamera
	/// measure the drag from it.
	/// </summary>
	private Vector3 startDragPosition;
	
	private LevelAttributes levelAttributes;
	private GuiCameraScript guiCamera;

	private Vector3 smoothOutDirection = Vector3.zero;
	private int currentSmoothOutFrames = 0;

	/// <summary>
	/// Switches to AutoMove, so LateUpdate resumes following from the forced position.
	/// </summary>
	public void SetCameraPosition(Vector3 newPosition) {
		SetCameraPosition(newPosition, CameraState.AutoMove);
	}

	public void SetCameraPosition(Vector3 newPosition, CameraState newCameraState) {
		// force camera position
		Vector3 newTransformPosition = CheckCameraPosition(newPosition);
		transform.position = newTransformPosition;
		cameraState = newCameraState;
	}

	public void SetAddToTarget(Vector2 addToTarget) {
		// z is 0 so adding the offset leaves the target depth unchanged.
		addToTargetPosition = new Vector3(addToTarget.x, addToTarget.y, 0);
	}

	void Start () {
		// Falls back to an object named Body, and accepts it only if it carries the Player tag.
		if (objectToFollow == null) {
			GameObject player = GameObject.Find("Body");
			if (player != null) {
				if (player.tag == "Player") {
					objectToFollow = player.transform;
				}
			}
		}
		// Only Player-tagged targets get a PlayerControlScript; other targets are followed with no
		// look or parachute offsets.
		if (objectToFollow != null && objectToFollow.tag == "Player") {
			playerControlScript = objectToFollow.GetComponent<PlayerControlScript>();
		}

		GameObject guiCameraObject = GameObject.FindGameObjectWithTag("GuiCamera");
		if (guiCameraObject != null) {
			guiCamera = guiCameraObject.GetComponent<GuiCameraScript>();
		}
		
		GameObject levelAttributesObject = GameObject.FindGameObjectWithTag("LevelAttributes");
		if (levelAttributesObject != null) {
			levelAttributes = levelAttributesObject.GetComponent<LevelAttributes>();
			// Without an intro, CancelInitialMoveCamera(false) snaps to the path end, shows the
			// jump buttons at once and finishes the tutorial immediately. Without a
			// LevelAttributes object the state stays Locked.
			if (levelAttributes.ShowIntro()) {
				cameraState = CameraState.Initial;
			} else {
				CancelInitialMoveCamera(false);
				cameraState = CameraState.Locked;
			}
		}
	}


	void Update () {
		// InitialMoveCamera both moves the camera and reports whether the intro is still running,
		// so it runs first; when the intro ends, the state is already Tutorial or Locked before
		// any input handling.
		if (InitialMoveCamera()) {
			InitialMoveControl();
		} else if (cameraState == CameraState.Tutorial && tutorial != null) {
			TutorialControl();
		} else {
			CameraControl();
		}

		// smooth out camera when realeased
		if (smoothOutCamera) {
			// Runs after the control step each frame, closing the gap to smoothOutDirection by a
			// fraction of Time.deltaTime * cameraSpeed per frame.
			if (currentSmoothOutFrames > 0) {
				transform.position = Vector3.Lerp(transform.position, smoothOutDirection, Time.deltaTime * cameraSpeed);      
				currentSmoothOutFrames--;
			}
		}
	}

	void OnDrawGizmos() {
        Gizmos.color = cameraMoveAreaDisplayColor;
        Vector3 leftTop = new Vector3(cameraMoveAreaBounds.xMin, cameraMoveAreaBounds.yMax, 0);
        Vector3 leftBottom = new Vector3(cameraMoveAreaBounds.xMin, cameraMoveAreaBounds.yMin, 0);
        Vector3 rightTop = new Vector3(cameraMoveAreaBounds.xMax, cameraMoveAreaBounds.yMax, 0);
        Vector3 rightBottom = new Vector3(cameraMoveAreaBounds.xMax, cameraMoveAreaBounds.yMin, 0);
        Gizmos.DrawLine(leftTop, leftBottom);
        Gizmos.DrawLine(leftBottom, rightBottom);
        Gizmos.DrawLine(rightBottom, rightTop);
        Gizmos.DrawLine(rightTop, leftTop);

		if (initialStartMovePath != null && initialStartMovePath.Length > 0 && initialStartMoveSpeed > 0.0f) {
			Gizmos.color = initialStartPathColor;
			// The path preview starts at the camera's current position, as the runtime walk does.
			Vector2 lastPoint = transform.position;
			foreach (Vector2 point in initialStartMovePath) {
				Gizmos.DrawLine(lastPoint, point);
				lastPoint = point;
			}
		}
    }

	// is called when intro is on
	// control the end and skip of a intro by key or mouse
	private void InitialMoveControl() {
		// Input is ignored until loading finishes, so a click during loading does not skip the
		// intro.
		if (!levelAttributes.LoadingLevelfinished()) {
			return;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				TouchPhase phase = touch.phase;
				
				switch (phase) {
				// On iOS the intro is skipped when a touch ends; elsewhere it is skipped on a
				// mouse press.
				case TouchPhase.Ended:
					CancelInitialMoveCamera(true);
					break;
				}
			}
		} else {
			if (Input.GetMouseButtonDown(0)) {
				CancelInitialMoveCamera(true);
			}
		}
	}
	
	private bool InitialMoveCamera() {
		if (cameraState == CameraState.Initial) {
			// With an empty path or zero speed the intro is skipped: the jump buttons start in
			// slow mode and the tutorial begins, so the state leaves Initial.
			if (currentWayPoint >= 0 && initialStartMoveSpeed > 0.0f && initialStartMovePath != null && initialStartMovePath.Length > 0) {
				Vector2 wayPoint = initialStartMovePath[currentWayPoint];
				Vector3 goToPoint = new Vector3(wayPoint.x, wayPoint.y, transform.position.z);
				goToPoint = CheckCameraPosition(goToPoint);
				Vector3 direction = goToPoint - transform.position;
				direction.Normalize();
				// The step is the smaller of speed * deltaTime and the remaining distance, so it
				// never overshoots; with speed 2 and deltaTime 0.02 the step is 0.04, but at 0.03
				// away the camera moves just 0.03.
				transform.Translate(direction * Mathf.Min(Time.deltaTime * initialStartMoveSpeed, Vector3.Distance(transform.position, goToPoint)));
				// can be a bit off? so just switch to next point
				if (Vector3.Distance(transform.position, goToPoint) < 0.03f) {
					transform.position = goToPoint;
					currentWayPoint++;
					// Past the last waypoint, the index becomes -1 and the tutorial starts;
					// returning false lets the rest of this frame's Update treat the intro as
					// over.
					if (currentWayPoint >= initialStartMovePath.Length) {
						currentWayPoint = -1;
						InitJumpButtons(false);
						StartTutorial();
						return false;
					}
				}
				return true;
			} else {
				InitJumpButtons(false);
				StartTutorial();
			}
		}
		return false;
	}

	private void CancelInitialMoveCamera(bool startTutorial) {
		InitJumpButtons(true);
		// Snaps to the clamped last waypoint only while the intro is still in progress.
		if (initialStartMovePath != null && initialStartMovePath.Length > 0 && initialStartMoveSpeed > 0.0f && currentWayPoint >= 0) {
			currentWayPoint = -1;
			Vector2 wayPoint = initialStartMovePath[initialStartMovePath.Length - 1];
			Vector3 goToPoint = new Vector3(wayPoint.x, wayPoint.y, transform.position.z);
			goToPoint = CheckCameraPosition(goToPoint);
			transform.position = goToPoint;
		}
		// A user skip starts the tutorial; the call from Start passes false, which finishes and
		// destroys the tutorial instead.
		if (startTutorial) {
			StartTutorial();
		} else {
			FinishTutorial();
		}
	}

	private void StartTutorial() {
		if (tutorial != null) {
			tutorial.GetComponentInChildren<TutorialBaseScript>().StartTutorial();
			cameraState = CameraState.Tutorial;
		} else {
			cameraState = CameraState.Locked;
		}
	}

	private void InitJumpButtons(bool fast) {
		if (guiCamera != null) {
			guiCamera.InitJumpButtons(fast);
		}
	}

	// is called when tutorial is on
	// control the end of a tutorial by key or mouse
	private void TutorialControl() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				TouchPhase phase = touch.phase;
				
				switch (phase) {
					// The tutorial ends on a touch that begins, while the intro skip waits for a
					// touch to end.
					case TouchPhase.Began:
						FinishTutorial();
						break;
				}
			}
		} else {
			if (Input.GetMouseButtonDown(0)) {
				FinishTutorial();
			}
		}
	}
	
	private void FinishTutorial() {
		if (playerControlScript != null) {
			// Re-enables the player's MeshRenderer, which the code expects on the player object.
			playerControlScript.transform.GetComponent<MeshRenderer>().enabled = true;
		}
		if (tutorial != null) {
			tutorial.GetComponentInChildren<TutorialBaseScript>().StopTutorial();
			// Clearing the reference keeps Update from taking the Tutorial branch again.
			Destroy(tutorial.gameObject);
			tutorial = null;
		}
		cameraState = CameraState.Locked;
	}

	// is called when camera is not intro or tutorial
	// control the currentCameraState and the tutorial view actions 
	private void CameraControl() {
		// A touch on the player takes priority and locks the camera, so dragging the player does
		// not move the view.
		if (playerControlScript != null && playerControlScript.IsTouchOnPlayer()) {
			cameraState = CameraState.Locked;
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Only single touches are handled, and any single touch cancels the release smoothing.
			if (Input.touchCount == 1) {
				currentSmoothOutFrames = 0;
				Touch touch = Input.GetTouch(0);
				// A double tap is checked before the touch phase and may return the camera to
				// following.
				if (touch.tapCount >= 2) {
					ResetCamera(touch.position);
					return;
				}
				TouchPhase phase = touch.phase;

				switch (phase) {
					case TouchPhase.Began:
						// A drag can only start from AutoMove or Locked, so another Began during a
						// drag does not reset startDragPosition.
						if (cameraState == CameraState.AutoMove || cameraState == CameraState.Locked) {
							touchFingerId = touch.fingerId;
							ActivateCamera(touch.position);
						}
						break;
					case TouchPhase.Moved:
						// Only the finger that began the drag moves the camera.
						if (touch.fingerId == touchFingerId && (cameraState == CameraState.Activated || cameraState == CameraState.Dragged)) {
							DragCamera(touch.position);
						}
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						touchFingerId = -1;
						ReleaseCamera(touch.position);
						break;
				}
			}
		} else {
			if (Input.GetMouseButtonDown(0)) {
				if (cameraState == CameraState.AutoMove || cameraState == CameraState.Locked) {
					// Two presses within 0.4 s count as a double click, for example presses at
					// 10.0 s and 10.3 s; the time is recorded only when the press was accepted.
					if (lastTimeMouseClick > 0.0f && Time.time - lastTimeMouseClick < 0.4f) {
						ResetCamera(Input.mousePosition);
					} else {
						ActivateCamera(Input.mousePosition);
					}
                    lastTimeMouseClick = Time.time;
                }
            }
            // While dragging on desktop this runs every frame, even when the mouse is still, so
            // the camera keeps easing toward the drag target.
            if (cameraState == CameraState.Activated || cameraState == CameraState.Dragged) {
                DragCamera(Input.mousePosition);
            }
            if (Input.GetMouseButtonUp(0)) {
                ReleaseCamera(Input.mousePosition);
            }
        }
    }
    
    private void ActivateCamera(Vector3 position) {
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;
        bool hitSomething = Physics.Raycast(ray, out hit);
        // The hit object decides whether the drag may start; startDragPosition is set only when
        // the result is Activated.
        cameraState = this.GetCameraState(hit, hitSomething);
        if (cameraState == CameraState.Activated) {
            startDragPosition = Camera.main.ScreenToWorldPoint(position);
        }
    }

	private void ResetCamera(Vector3 position) {
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		bool hitSomething = Physics.Raycast(ray, out hit);
		CameraState touchedCameraState = GetCameraState(hit, hitSomething);
		// A double tap on a draggable area resumes following; a Center camera tutorial receives
		// its event once and its reference is then dropped.
		if (touchedCameraState == CameraState.Activated) {

			cameraState = CameraState.AutoMove;
			if (cameraTutorial != null && cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Center) {
				cameraTutorial.CameraEvent();
				cameraTutorial = null;
			}
		}
	}

	private CameraState GetCameraState(RaycastHit hit, bool hitSomething) {
		// While parachuting, every press yields AutoMove whatever was hit.
		if (playerControlScript != null && playerControlScript.IsParachuting()) {
			return CameraState.AutoMove;
		}
		// Touching the moving platform the player stands on locks the camera.
		if (hitSomething && hit.transform.tag == "MovingPlatform" && playerControlScript != null && playerControlScript.IsOnMovingPlatform(hit.transform)) {
			return CameraState.Locked;
		}
		// Empty space, untagged objects and the listed tags allow a drag; any other tag locks the
		// camera.
		if (!hitSomething || hit.transform.gameObject.tag == "Untagged" || hit.transform.tag == "Floor" || hit.transform.tag == "Trap" || hit.transform.tag == "Platform") {
			return CameraState.Activated;
		}
		// can only touch can-touch-objects
		return CameraState.Locked;
	}

    private void DragCamera(Vector3 position) {
        Vector3 dragPosition = Camera.main.ScreenToWorldPoint(position);
        // The camera moves opposite to the pointer's offset from the drag start; with a start x of
        // 2, the pointer at 2.5 and the camera at 0, the target x is -0.5.
        Vector3 newPosition = new Vector3(transform.position.x - (dragPosition.x - startDragPosition.x), transform.position.y - (dragPosition.y - startDragPosition.y), transform.position.z);
        newPosition = CheckCameraPosition(newPosition);
        // Covers a fraction of Time.deltaTime * cameraMoveSpeed of the gap each frame; for example
        // 20 * 0.02 = 0.4 of the remaining distance.
        transform.position = Vector3.Lerp(transform.position, newPosition, Time.deltaTime * cameraMoveSpeed);
        cameraState = CameraState.Dragged;
        // The Move tutorial event fires once, while the camera is still more than 0.01 from its
        // drag target.
        if (cameraTutorial != null && cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Move && Vector3.Distance(transform.position, newPosition) > 0.01f) {
            cameraTutorial.CameraEvent();
            cameraTutorial = null;
        }
	}

    private void ReleaseCamera(Vector3 position) {
		// Only a release that ends a drag smooths out, as only a drag set startDragPosition.
		if (cameraState == CameraState.Activated || cameraState == CameraState.Dragged) {
			cameraState = CameraState.Locked;
			if (smoothOutCamera) {
				Vector3 dragPosition = Camera.main.ScreenToWorldPoint(position);
				// Only the x offset is scaled; for example, a drag of 0.2 in x with smoothOutMult
				// 3 overshoots by 0.6.
				Vector3 newPosition = new Vector3(transform.position.x - (dragPosition.x - startDragPosition.x) * smoothOutMult, transform.position.y - (dragPosition.y - startDragPosition.y), transform.position.z);
				smoothOutDirection = CheckCameraPosition(newPosition);
				currentSmoothOutFrames = smoothOutFrames;
			}
		}
    }


    public CameraState GetCameraState() {
		return cameraState;
	}

	public void SetCameraState(CameraState newCameraState) {
		cameraState = newCameraState;
	}

	void LateUpdate () {
		if (objectToFollow != null) {
			// Fast movement of the followed body overrides every state except Initial, unless the
			// player is on a moving platform.
			if (cameraState != CameraState.Initial && objectToFollow.rigidbody != null) {
				if (objectToFollow.rigidbody.velocity.magnitude > PLAYER_FALLING_DIFF) {
					if (playerControlScript == null || !playerControlScript.IsOnMovingPlatform()) {
						cameraState = CameraState.AutoMove;
					}
				}
			}

			if (cameraState == CameraState.AutoMove) {
				Vector3 targetPosition = GetTargetPosition();
				float cameraSpeedModifier = this.cameraSpeed;
				if (playerControlScript != null && playerControlScript.IsReleased() && !playerControlScript.IsParachuting()) {
					// A released, non-parachuting player makes the lerp rate grow with the
					// distance to the target.
					cameraSpeedModifier += Mathf.Abs(targetPosition.x - transform.position.x) * speedUpMultiplyer;
					cameraSpeedModifier += Mathf.Abs(targetPosition.y - transform.position.y) * speedUpMultiplyer;
				}
				// Skips the lerp once the camera is within 0.01 of the target.
				if (Vector3.Distance(transform.position, targetPosition) > 0.01f) {
					transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * cameraSpeedModifier);
				}
			}
		}
	}

	private Vector3 GetTargetPosition() {
		Vector3 targetPosition = objectToFollow.position;
		if (playerControlScript != null) {
			if (playerControlScript.IsParachuting()) {
				// Parachuting applies only a vertical offset and ignores both look direction and
				// addToTargetPosition.
				targetPosition = new Vector3(targetPosition.x, targetPosition.y + yModifierForParachuteCamPosition, transform.position.z);
			} else {
				int lookDir = playerControlScript.GetPlayerLookDirection();
				// Look direction -1 shifts the target right and 1 shifts it left, both raised by
				// yModifierForCamPosition; 0 only raises it, and any other value keeps the
				// player's x and y.
				switch (lookDir) {
					case 0:
						targetPosition = new Vector3(targetPosition.x, targetPosition.y + yModifierForCamPosition, transform.position.z);
						break;
					case -1:
						targetPosition = new Vector3(targetPosition.x + xModifierForCamPosition, targetPosition.y + yModifierForCamPosition , transform.position.z);
						break;
					case 1:
						targetPosition = new Vector3(targetPosition.x - xModifierForCamPosition, targetPosition.y + yModifierForCamPosition , transform.position.z);
						break;
				}
				if (addToTargetPosition != Vector3.zero) {
					targetPosition += addToTargetPosition;
				}
			}
		}
		targetPosition = CheckCameraPosition(targetPosition);
		return targetPosition;
	}

	/// <summary>
	/// Clamps x and y to the bounds; for example, with the default rect, iPadMoveBoundsY 0.2 and y
	/// -1.5, the result is y -0.8. z is always the camera's current z.
	/// </summary>
	private Vector3 CheckCameraPosition(Vector3 position) {
        float newY = position.y;
        if (newY > cameraMoveAreaBounds.yMax) {
            newY = cameraMoveAreaBounds.yMax;
        } else if (newY < cameraMoveAreaBounds.yMin + iPadMoveBoundsY) {
            newY = cameraMoveAreaBounds.yMin + iPadMoveBoundsY;
        }
        
        float newX = position.x;
        if (newX > cameraMoveAreaBounds.xMax) {
            newX = cameraMoveAreaBounds.xMax;
        } else if (newX < cameraMoveAreaBounds.xMin) {
            newX = cameraMoveAreaBounds.xMin;
        }
        
        return new Vector3(newX, newY, transform.position.z);
	}

	private Vector3 CheckCameraPositionNew(Vector3 position) {
        float newY = position.y;
		float newX = position.x;
		float offsetOut = 1.5f;
		float sizeRatio = (float)Screen.width / (float)Screen.height;
		Rect setBounds = new Rect(cameraMoveAreaBounds);
		setBounds.xMax -= (sizeRatio - offsetOut);
		setBounds.xMin += (sizeRatio - offsetOut);
		newY = Mathf.Max(Mathf.Min(newY, setBounds.yMax), setBounds.yMin);
		newX = Mathf.Max(Mathf.Min(newX, setBounds.xMax), setBounds.xMin);
        return new Vector3(newX, newY, transform.position.z);
	}
}
