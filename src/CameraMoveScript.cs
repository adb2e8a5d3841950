/*
 * Moves and zooms the main orthographic camera over a level whose bounds come from a
 * LevelAttributes object, widened by the fleisch margins chosen from the scene name. Each frame
 * Update picks one mode: playing the intro waypoint path, waiting for a press to end the tutorial,
 * or handling touch or mouse drag and zoom. LateUpdate then glides the camera toward the followed
 * object, or toward a portal target, while the state is AutoMove. Every move passes through
 * CheckCameraPosition, which clamps the view into the level area, so Start must first set
 * levelArea and the orthographic size. cameraState is shared by input handling, CheckAutoMove, the
 * tutorial and outside callers, and each of them overwrites it.
 */
using UnityEngine;

public class CameraMoveScript : MonoBehaviour {
	/// <summary>
	/// Only affects the AutoMove glide in LateUpdate: Slow divides cameraSpeed by slowDownDiv, and
	/// TurboReleased snaps straight onto the target.
	/// </summary>
	public enum SpeedMode {None, Slow, TurboReleased}
	/// <summary>
	/// Activated means a press landed where dragging is allowed, and Dragged that the press has
	/// moved since. Locked and AutoMove are the idle states from which a press can grab, and
	/// LateUpdate moves the camera by itself only in AutoMove.
	/// </summary>
	public enum CameraState {Initial, Locked, AutoMove, Activated, Dragged, Tutorial, Cutscene, Scrolling}
	/// <summary>
	/// Extra margins that CreateLevelRect adds around the level bounds: the x component goes past
	/// the minimum edge and the y component past the maximum edge. Start overwrites these inspector
	/// values through SetSeasonFleisch before the level rect is built.
	/// </summary>
	public Vector2 fleischOffsetMinMaxX = new Vector2(0.125f, 0.125f);
	public Vector2 fleischOffsetMinMaxY = new Vector2(0.5f, 0.125f);	
	/// <summary>
	/// Lerp rate of the AutoMove glide in LateUpdate; cameraMoveSpeed is the lerp rate for finger
	/// or mouse drags.
	/// </summary>
	public float cameraSpeed = 5;
	public float cameraMoveSpeed = 20;
	/// <summary>
	/// Offsets from the followed object to the camera target in GetTargetPosition; the parachute
	/// value replaces the y offset while the player is parachuting or ready to.
	/// </summary>
	public float yModifierForCamPosition = 0.45f;
	public float xModifierForCamPosition = 0.9f;
	public float yModifierForParachuteCamPosition = -0.45f;
	public float slowDownDiv = 3;
	public bool automaticOrthoScale = true;
    /// <summary>
    /// Speed of the followed rigidbody above which CheckAutoMove switches to AutoMove.
    /// </summary>
    public float idleVelocityForCameraAutoMove = 1;
    public Transform objectToFollow;

    /// <summary>
    /// Waypoints visited in order during the intro, which only runs while initialStartMoveSpeed is
    /// positive and the path is not empty.
    /// </summary>
    public Vector2[] initialStartMovePath = null;
    public float initialStartMoveSpeed = -1f;
    readonly Color initialStartPathColor = new Color(0.5f, 0f, 0.5f, 1.0f);
    /// <summary>
    /// Index of the waypoint being approached. -1 marks the intro as finished or cancelled, which
    /// stops InitialMoveCamera and CancelInitialMoveCamera from moving along the path again.
    /// </summary>
    int currentWayPoint = 0;

    
    /// <summary>
    /// Starts as Locked; Start switches it to Initial only when the level asks for an intro.
    /// </summary>
    CameraState cameraState = CameraState.Locked;
    /// <summary>
    /// One-shot offset from SetAddToTarget. GetTargetPosition moves it into colliderAutoCamOffset,
    /// which is kept until the camera leaves AutoMove.
    /// </summary>
    Vector3 addToTargetPosition = Vector3.zero;
	/// <summary>
	/// Finger that started a one-finger drag; moves from other fingers are ignored, and -1 means no
	/// finger.
	/// </summary>
	int touchFingerId = -1;
    Vector3 portalTargetPosition = Vector3.zero;
    Vector3 colliderAutoCamOffset = Vector3.zero;
    /// <summary>
    /// Screen centre in pixels, computed with integer division in Start; used as the pivot for
    /// zooming.
    /// </summary>
    Vector2 centerOfScreenPx = Vector2.zero;
	Vector2 startCenterPosition = Vector2.zero;

	/// <summary>
	/// startScale holds the orthographic size of the running zoom gesture, and orthoScale the
	/// unzoomed size chosen in Start.
	/// </summary>
	float startScale = 1;
	float orthoScale = 1;
    Rect levelArea = new Rect();

    public Transform tutorial = null;
    public CameraTutorialScript cameraTutorial = null;
    PlayerControlScript playerControlScript = null;

    /// <summary>
    /// Time of the last left click; MouseMoveCamera treats a new click within 0.4 s as a double
    /// click.
    /// </summary>
    float lastTimeMouseClick = 0;

    /// <summary>
    /// World point under the pointer when the current drag or zoom began; DragCamera keeps this
    /// point under the pointer.
    /// </summary>
    Vector3 startDragPosition;

    SpeedMode currentSpeedMode = SpeedMode.None;
    LevelAttributes levelAttributes = null;
    GuiCameraScript guiCamera = null;
	/// <summary>
	/// While true, GetTargetPosition returns portalTargetPosition instead of following the object.
	/// </summary>
	bool usePortalTargetPosition = false;
    /// <summary>
    /// State from the previous frame, so LateUpdate can detect leaving AutoMove.
    /// </summary>
    CameraState lastCameraState = CameraState.Locked;

    /// <summary>
    /// Draws the intro path in the editor, from the camera's current position through each
    /// waypoint, and only when the intro would actually run because the speed is positive.
    /// </summary>
    void OnDrawGizmos()
    {
        if (initialStartMovePath != null && initialStartMovePath.Length > 0 && initialStartMoveSpeed > 0)
        {
            Gizmos.color = initialStartPathColor;
            Vector2 currentPoint = transform.position;
            foreach (Vector2 point in initialStartMovePath)
            {
                Gizmos.DrawLine(currentPoint, point);
                currentPoint = point;
            }
        }
    }

    /// <summary>
    /// Jumps straight to the clamped position, then switches to AutoMove so LateUpdate glides on
    /// toward the followed object from there.
    /// </summary>
    public void SetCameraPosition(Vector3 newPosition)
    {
        Vector3 checkedCameraPosition = CheckCameraPosition(newPosition);
        transform.position = checkedCameraPosition;
        cameraState = CameraState.AutoMove;
    }

    /// <summary>
    /// Does not move the camera. It stores a clamped target that GetTargetPosition returns while
    /// the flag is set, and LateUpdate glides there and sets Locked once within 0.01 units. Any
    /// frame where CheckAutoMove returns true clears the flag first.
    /// </summary>
    public void SetPortalCameraPosition(Vector3 newPosition)
    {
        portalTargetPosition = CheckCameraPosition(newPosition);
        cameraState = CameraState.AutoMove;
        usePortalTargetPosition = true;
    }

    /// <summary>
    /// z is dropped. GetTargetPosition picks the offset up only when a PlayerControlScript was
    /// found.
    /// </summary>
    public void SetAddToTarget(Vector2 addToTarget)
	{
		addToTargetPosition = new Vector3(addToTarget.x, addToTarget.y, 0);
	}

	void Start () {
        // Falls back to a scene object named Body, but only if it carries the Player tag.
        if (objectToFollow == null)
		{
			GameObject player = GameObject.Find("Body");
			if (player != null && player.tag == "Player")
			{
                objectToFollow = player.transform;
			}
		}
		
		if(objectToFollow != null && objectToFollow.tag == "Player")
		{
            playerControlScript = objectToFollow.GetComponent<PlayerControlScript>();
		}

		GameObject cameraGUI = GameObject.FindGameObjectWithTag("GuiCamera");
		if (cameraGUI != null)
		{
			guiCamera = cameraGUI.GetComponent<GuiCameraScript>();
		}

		GameObject attributes = GameObject.FindGameObjectWithTag("LevelAttributes");
		if (attributes != null)
		{
			levelAttributes = attributes.GetComponent<LevelAttributes>();
		}

        // Clears the margins before the scene name can pick a season, so a name without an
        // underscore leaves the level rect unpadded.
        SetSeasonFleisch(-1);
        orthoScale = 1;
        centerOfScreenPx = new Vector2(Screen.width / 2, Screen.height / 2);        
		// A quarter of the screen diagonal, which GetCurrentZoom divides the pinch distance by. At
		// 1920x1080 this is about 2203/4 ≈ 551 pixels.
		maxDistance = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / 4;

		string name = Application.loadedLevelName;
		// The single character after the first underscore is parsed as the season, so it must be a
		// digit. A name ending in "_3" selects season 3, a digit outside 1 to 4 gets
		// SetSeasonFleisch's default margins, and an underscore at position 0 is ignored.
		if (name.IndexOf('_') > 0)
		{
			int level = int.Parse(name.Substring(name.IndexOf('_') + 1, 1));
			SetSeasonFleisch(level);
		}



		if(automaticOrthoScale)
		{
			// Narrow screens get a larger orthographic size: at 16:9, 1.5/1.78 ≈ 0.84 is raised to
			// 1, while at 4:3, 1.5/1.33 = 1.125.
			orthoScale = Mathf.Max(1f, 1.5f / ((float)Screen.width / (float)Screen.height));
		}
		Camera.main.orthographicSize = orthoScale;

		// Must follow SetSeasonFleisch because the margins are baked into levelArea here, and
		// maxZoom depends on the finished rect.
		CreateLevelRect(ref levelArea);
        maxZoom = GetMaxZoom(levelArea);          
		
		if(levelAttributes != null)
		{
			//initial start, slow zoom
			if (levelAttributes.ShowIntro())
            {
				cameraState = CameraState.Initial;
			}
			else
			{
				// Without an intro, the camera jumps to the last waypoint of the path.
				// FinishTutorial then removes any tutorial and shows the player mesh if a
				// PlayerControlScript was found.
				CancelInitialMoveCamera(false);
				cameraState = CameraState.Locked;
            }		
		}
    }	
	/// <summary>
	/// Exactly one input mode runs per frame. When InitialMoveCamera reaches the end of the path it
	/// returns false, so the tutorial or normal control already runs in that same frame.
	/// </summary>
	void Update () {
        if (InitialMoveCamera())
        {
            InitialMoveControl();
        }
        else if (cameraState == CameraState.Tutorial && tutorial != null)
        {
            TutorialControl();
        }
        else
        {
            CameraControl();
        }
	}

    void InitialMoveControl()
    {
        // Input cannot skip the intro until loading has finished. Start only enters Initial when
        // levelAttributes is set.
        if (!levelAttributes.LoadingLevelfinished()) return;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {            
            // On touch devices any lifted finger skips the intro; elsewhere a left-button press
            // does.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                TouchPhase phase = touch.phase;

                switch (phase)
                {
                    case TouchPhase.Ended:
                        {
                            CancelInitialMoveCamera(true);
                            break;
                        }
                }
            }
        }
        else
        {
            if(Input.GetMouseButtonDown(0))
            {
                CancelInitialMoveCamera(true);
            }            
        }
    }

	/// <summary>
	/// Returns true while the camera is still travelling the intro path, which makes Update skip
	/// all other input.
	/// </summary>
	bool InitialMoveCamera () {
        if (cameraState == CameraState.Initial)
        {
            if (currentWayPoint >= 0 && initialStartMoveSpeed > 0 && initialStartMovePath != null && initialStartMovePath.Length > 0)
            {
                if (currentWayPoint == 0)
                {
                    // While the camera heads for the first waypoint, its own position is clamped
                    // each frame, so it starts inside the level even if it was placed outside.
                    transform.position = CheckCameraPosition(transform.position);
                }
                Vector2 move = initialStartMovePath[currentWayPoint];
                Vector3 targetPosition = new Vector3(move.x, move.y, transform.position.z);
                targetPosition = CheckCameraPosition(targetPosition);
                Vector3 direction = targetPosition - transform.position;
                direction.Normalize();
                // Each step is at most speed × deltaTime and never longer than the remaining
                // distance. For example, speed 2 at 0.02 s moves 0.04 units, or only 0.025 if that
                // is all that is left.
                transform.Translate(direction * Mathf.Min(Time.deltaTime * initialStartMoveSpeed, Vector3.Distance(transform.position, targetPosition)));

                // A step never passes the waypoint, so the camera lands on it; within 0.03 units
                // it snaps onto it.
                if (Vector3.Distance(transform.position, targetPosition) < 0.03f)
                {
                    transform.position = targetPosition;
                    currentWayPoint++;
                    if (currentWayPoint >= initialStartMovePath.Length)
                    {
                        currentWayPoint = -1;
                        InitJumpButtons(false);
                        StartTutorial();
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // An Initial state with no usable path ends at once. StartTutorial changes the
                // state, so this branch does not repeat by itself.
                InitJumpButtons(false);
                StartTutorial();
            }
        }
		return false;
	}

    void CancelInitialMoveCamera(bool startTutorial)
    {
        // Passes true for the fast jump-button setup; the normal end of the path passes false.
        InitJumpButtons(true);
        // Only jumps while the path is still in progress; an already finished path (index -1)
        // leaves the camera where it is.
        if (initialStartMovePath != null && initialStartMovePath.Length > 0 && initialStartMoveSpeed > 0 && currentWayPoint >= 0)
        {
            currentWayPoint = -1;            
            Vector2 move = initialStartMovePath[initialStartMovePath.Length-1];
            Vector3 targetPosition = new Vector3(move.x, move.y, transform.position.z);
            targetPosition = CheckCameraPosition(targetPosition);
            transform.position = targetPosition;
        }
        if (startTutorial)
            StartTutorial();
        else
            FinishTutorial();
    }

    void StartTutorial()
    {
        if (tutorial != null)
        {
            // Expects the tutorial object to have a TutorialBaseScript in its hierarchy.
            tutorial.GetComponentInChildren<TutorialBaseScript>().StartTutorial();
            cameraState = CameraState.Tutorial;
        }
        else
        {
            cameraState = CameraState.Locked;
        }
    }
    void InitJumpButtons(bool fast)
    {
        if (guiCamera != null)
            guiCamera.InitJumpButtons(fast);
    }
    /// <summary>
    /// Any new touch or left click ends the tutorial. FinishTutorial sets Locked, so the check that
    /// follows always passes and the same press immediately starts a camera grab.
    /// </summary>
    void TutorialControl()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);                
                TouchPhase phase = touch.phase;

                switch (phase)
                {
                    case TouchPhase.Began:
                        {
                            FinishTutorial();
                            if (cameraState == CameraState.AutoMove || cameraState == CameraState.Locked)
                            {
                                touchFingerId = touch.fingerId;
                                ActivateCamera(touch.position);
                            }
                            break;
                        }
                }
                // A double tap during the tutorial also re-centres the camera through ResetCamera.
                if (touch.tapCount >= 2)
                {
                    ResetCamera(touch.position);
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                FinishTutorial();
                // Recorded so that the next click can count as a double click in MouseMoveCamera.
                lastTimeMouseClick = Time.time;
                if (cameraState == CameraState.AutoMove || cameraState == CameraState.Locked)
                {
                    ActivateCamera(Input.mousePosition);
                }
            }
        }
    }

    /// <summary>
    /// Makes the player mesh visible and always leaves the camera Locked. It stops and destroys the
    /// tutorial object only once, because tutorial is set to null.
    /// </summary>
    void FinishTutorial()
    {
        if(playerControlScript != null)
        {
            playerControlScript.transform.GetComponent<MeshRenderer>().enabled = true;
        }
        if (tutorial != null)
        {
            tutorial.GetComponentInChildren<TutorialBaseScript>().StopTutorial();
            Destroy(tutorial.gameObject);
            tutorial = null;
        }        
        cameraState = CameraState.Locked;
    }

    /// <summary>
    /// When CheckAutoMove takes over, player-driven motion wins over any pending portal target, and
    /// no input is read that frame.
    /// </summary>
    void CameraControl () {
        if (CheckAutoMove())
        {
            usePortalTargetPosition = false;
            return;
        }
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Two fingers zoom, one finger drags, and three or more restore the unzoomed size;
            // with no touches nothing happens.
            if (Input.touchCount == 2)
			{
                TouchZoom();
            }
            else if(Input.touchCount == 1)
			{
                TouchMoveCamera();
			}
            else if(Input.touchCount > 2)
			{
                OnTouchZoomReset();
            }
        }
        else
        {
            // On desktop both run every frame: MouseZoom uses the right button with left Control,
            // and MouseMoveCamera uses the left button.
            MouseZoom();
            MouseMoveCamera();
        }
	}

    /// <summary>
    /// Checks in priority order. A touch on the player locks the camera, and a released or
    /// parachuting player makes it follow. Otherwise a followed rigidbody faster than
    /// idleVelocityForCameraAutoMove makes it follow, unless the player stands on a platform.
    /// Returns true when one of these took control.
    /// </summary>
    bool CheckAutoMove()
    {
        if (playerControlScript != null &&
            playerControlScript.IsTouchOnPlayer())
        {
            cameraState = CameraState.Locked;
            return true;
        }
        else if (playerControlScript != null && (playerControlScript.IsReleased() || playerControlScript.IsParachuting()))
        {
            cameraState = CameraState.AutoMove;
            return true;
        }
        else if (cameraState != CameraState.Initial && objectToFollow != null && objectToFollow.rigidbody != null)
        {
            if (objectToFollow.rigidbody.velocity.magnitude > idleVelocityForCameraAutoMove)
            {
                if (playerControlScript == null || !playerControlScript.IsOnPlatform())
                {
                    cameraState = CameraState.AutoMove;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The size is restored before ReleaseCameraFromZoom clamps, so the saved position is clamped
    /// for the unzoomed view. If no zoom has started yet, startZoomCameraWorld is still the zero
    /// vector.
    /// </summary>
    void OnTouchZoomReset()
    {
        Camera.main.orthographicSize = 1 * orthoScale;
        ReleaseCameraFromZoom(startZoomCameraWorld);
    }

    /// <summary>
    /// Ignores pinches while AutoMove runs. The frame in which either finger begins starts the
    /// gesture, and lifting or cancelling either finger ends it. Every other frame updates the
    /// size.
    /// </summary>
    void TouchZoom()
    {
        Touch touch0 = Input.GetTouch(0);
        Touch touch1 = Input.GetTouch(1);

        bool resumeZoom = false;

        if (cameraState == CameraState.Dragged || cameraState == CameraState.Activated || cameraState == CameraState.Locked)
        {
            if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
            {
                resumeZoom = true;
            }
            if (touch0.phase == TouchPhase.Canceled || touch1.phase == TouchPhase.Canceled ||
                touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended)
            {
                OnTouchZoomReset();
            }
            else if (resumeZoom)
            {                
                startPosition0 = touch0.position;
                startPosition1 = touch1.position;
                startDistance = Vector2.Distance(startPosition0, startPosition1);

				startZoomCameraWorld = transform.position;

				// At the start both distances are equal, so this yields orthoScale, capped by
				// maxZoom.
				GetCurrentZoom(startPosition0, startPosition1, startDistance, maxZoom, ref startScale);
                Camera.main.orthographicSize = startScale;
                // Grabbing at the screen centre records the world point there as
                // startDragPosition, which is the point the zoom keeps centred.
                ActivateCamera(centerOfScreenPx);

                if( cameraTutorial != null)
                    if (cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Zoom) {
                        cameraTutorial.CameraEvent();
                        cameraTutorial = null;
                    }

            }
            else
            {
                startPosition0 = touch0.position;
                startPosition1 = touch1.position;

				GetCurrentZoom(startPosition0, startPosition1, startDistance, maxZoom, ref startScale);


				// startDistance stays at its value from the start of the gesture, so only the
				// change since then drives the size.
				DragCamera(GetNewCameraCenter(centerOfScreenPx, startScale), true);
            }
        }

    }

    void TouchMoveCamera()
    {
        Touch touch = Input.GetTouch(0);
		if (touch.tapCount >= 2)
		{
			ResetCamera(touch.position);
			return;
		}
        switch (touch.phase)
        {
            case TouchPhase.Began:
                {
                    if (cameraState == CameraState.AutoMove || cameraState == CameraState.Locked)
                    {
                        touchFingerId = touch.fingerId;
                        ActivateCamera(touch.position);
                    }
                    break;
                }
            case TouchPhase.Moved:
                {
                    if (touch.fingerId == touchFingerId && (cameraState == CameraState.Activated || cameraState == CameraState.Dragged))
                    {
						
                        DragCamera(touch.position);
                    }
                    break;
                }
            case TouchPhase.Canceled:
            case TouchPhase.Ended:
                {
                    touchFingerId = -1;
                    ReleaseCamera(touch.position);
                    break;
                }
        }
    }

	/// <summary>
	/// Mouse zoom steps: 0 is idle, 1 means the first point is fixed, 2 means a zoom is running.
	/// </summary>
	private int mousebegun = 0;
    private Vector2 startPosition0;
    private Vector2 startPosition1;
    private float startDistance;

    private Vector3 startZoomCameraWorld;

    /// <summary>
    /// Emulates a pinch. A Control+right click fixes the first point, and a later right click sets
    /// the second point and starts zooming. Dragging with the right button held moves the second
    /// point, and releasing it restores the unzoomed size and position. Because the checks form an
    /// else-if chain, the second click must come in a later frame than the first.
    /// </summary>
    void MouseZoom()
    {   
        if (cameraState == CameraState.Dragged || cameraState == CameraState.Activated || cameraState == CameraState.Locked)
        {
            if (mousebegun == 0 && Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.LeftControl))
            {
				mousebegun = 1;
				Debug.Log ("set fixed position");
				startPosition0 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}
			else if (mousebegun == 1 && Input.GetMouseButtonDown(1))
            {
				mousebegun = 2;
				Debug.Log ("set variable position");
				startPosition1 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				startDistance = Vector2.Distance(startPosition0, startPosition1);

				startZoomCameraWorld = transform.position;
				
				GetCurrentZoom(startPosition0, startPosition1, startDistance, maxZoom, ref startScale);
				Camera.main.orthographicSize = startScale;
				ActivateCamera(centerOfScreenPx);
				
				if( cameraTutorial != null)
					if (cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Zoom) {
						cameraTutorial.CameraEvent();
						cameraTutorial = null;
					}
			}
				  
            else if(mousebegun == 2 && Input.GetMouseButtonUp(1))
            {
				Debug.Log ("resetting");
				mousebegun = 0;
				Camera.main.orthographicSize = 1 * orthoScale;
				ReleaseCameraFromZoom(startZoomCameraWorld);
            }
			else if(mousebegun == 2 && Input.GetMouseButton(1))
			{
					startPosition1 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
					GetCurrentZoom(startPosition0, startPosition1, startDistance, maxZoom, ref startScale);
					DragCamera(GetNewCameraCenter(centerOfScreenPx, startScale), true);
			}

        }

    }

    /// <summary>
    /// GetMouseButton is also true on the press frame. So when the press activated the camera, it
    /// is dragged by zero distance in that frame and becomes Dragged at once.
    /// </summary>
    void MouseMoveCamera()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if ((cameraState == CameraState.AutoMove || cameraState == CameraState.Locked))
            {
                // lastTimeMouseClick > 0 excludes the very first click. Two presses within 0.4 s
                // re-centre the camera instead of grabbing it.
                if (lastTimeMouseClick > 0 && Time.time - lastTimeMouseClick < 0.4f)
                {
                    ResetCamera(Input.mousePosition);
                }
                else
                {
                    ActivateCamera(Input.mousePosition);
                }
                lastTimeMouseClick = Time.time;
            }
        }
        if (Input.GetMouseButton(0))
        {
            if (cameraState == CameraState.Activated || cameraState == CameraState.Dragged)
            {
                DragCamera(Input.mousePosition);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            ReleaseCamera(Input.mousePosition);
        }
    }

    /// <summary>
    /// Casts a 3D physics ray through the screen point and sets Activated or Locked from what it
    /// hits. Only Activated records the drag anchor and cancels the portal and speed modes.
    /// </summary>
    void ActivateCamera(Vector3 position)
    {
        RaycastHit hit;
        Ray raycast = Camera.main.ScreenPointToRay(position);
        bool hitSomething = Physics.Raycast(raycast, out hit);
        cameraState = GetCameraState(hit, hitSomething);
        if (cameraState == CameraState.Activated)
        {
            usePortalTargetPosition = false;
            currentSpeedMode = SpeedMode.None;
            startDragPosition = Camera.main.ScreenToWorldPoint(position);
        }
    }

    /// <summary>
    /// Uses the same hit test as ActivateCamera. When grabbing would be allowed, it switches to
    /// AutoMove so LateUpdate glides back to the followed object, and it reports the Center
    /// tutorial step once.
    /// </summary>
    void ResetCamera(Vector3 position)
    {
        RaycastHit hit;
        Ray raycast = Camera.main.ScreenPointToRay(position);
        bool hitSomething = Physics.Raycast(raycast, out hit);
        if (GetCameraState(hit, hitSomething) == CameraState.Activated)
        {
            usePortalTargetPosition = false;
            currentSpeedMode = SpeedMode.None;
            cameraState = CameraState.AutoMove;
            if (cameraTutorial != null)
            {
                if (cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Center)
                {
                    cameraTutorial.CameraEvent();
                    cameraTutorial = null;
                }
            }
        }
    }

    /// <summary>
    /// Grabbing is allowed when the ray hits nothing, or hits an object with one of the listed
    /// tags, untagged objects included. Any other tag, for example Player, yields Locked.
    /// </summary>
    CameraState GetCameraState(RaycastHit hit, bool hitSomething)
    {
        if (!hitSomething ||
            (hit.transform.gameObject.tag == "Untagged") ||
            (hit.transform.tag == "Floor") ||
            (hit.transform.tag == "Trap") ||
            (hit.transform.tag == "Fly") ||
            (hit.transform.tag == "AutoMovingPlatform") ||
            (hit.transform.tag == "Platform") ||
            (hit.transform.tag == "Exit"))
            return CameraState.Activated;
        else
            return CameraState.Locked;
    }

    void DragCamera(Vector3 position)
    {
        DragCamera(position, false);
    }

    /// <summary>
    /// Moves the camera opposite to the pointer's world offset from startDragPosition, so the
    /// grabbed point follows the pointer. Example: with the anchor at x=3, the camera at x=0 and
    /// the pointer now at world x=4, the new camera x is 0-(4-3) = -1, which puts world x=3 back
    /// under the pointer.
    /// </summary>
    void DragCamera(Vector3 position, bool zoomDrag)
    {
        Vector3 currentPosition = Camera.main.ScreenToWorldPoint(position);
        Vector3 newPosition = new Vector3(transform.position.x - (currentPosition.x - startDragPosition.x),
                                          transform.position.y - (currentPosition.y - startDragPosition.y),
                                          transform.position.z);
        newPosition = CheckCameraPosition(newPosition);

		if (zoomDrag)
		{
			transform.position = newPosition;
		}
		else
		{
			// Normal drags ease in: with cameraMoveSpeed 20 and a 0.016 s frame, about 32% of the
			// gap is covered per frame. Zoom drags set the position directly.
			transform.position = Vector3.Lerp(transform.position, newPosition, Time.deltaTime * cameraMoveSpeed);
		}

        cameraState = CameraState.Dragged;
        if (cameraTutorial != null)
        {
            // The Move tutorial step counts only if a gap above 0.01 remains after the step, and a
            // zoom drag never leaves one.
            if (cameraTutorial.camTutorialType == CameraTutorialScript.CameraTutorialType.Move
                    && Vector3.Distance(transform.position, newPosition) > 0.01f)
            {
                cameraTutorial.CameraEvent();
                cameraTutorial = null;
            }
        }
    }

    /// <summary>
    /// Only ends a grab; AutoMove and Locked are left unchanged.
    /// </summary>
    void ReleaseCamera(Vector3 position)
    {
        if (cameraState == CameraState.Activated ||
            cameraState == CameraState.Dragged)
        {
            cameraState = CameraState.Locked;
        }
    }

	/// <summary>
	/// Unlike ReleaseCamera, also always puts the camera at the clamped given position.
	/// </summary>
	void ReleaseCameraFromZoom(Vector3 position)
	{
		if (cameraState == CameraState.Activated ||
		    cameraState == CameraState.Dragged)
		{
			cameraState = CameraState.Locked;
		}
		transform.position = CheckCameraPosition(position);
	}

	/// <summary>
	/// Only pinching inward changes the size, because moving the points apart gives 0. Example:
	/// with orthoScale 1, maxDistance 551 and points going from 800 to 250 px apart, the size is
	/// 1+550/551 ≈ 2.0, then capped at maxZoom. The parameters shadow the fields of the same names.
	/// </summary>
	void GetCurrentZoom(Vector2 startPosition0, Vector2 startPosition1, float startDistance, float maxZoom, ref float currentZoom)
	{
		float distance = Vector2.Distance(startPosition0, startPosition1);
		distance = Mathf.Max(0, startDistance - distance);
		
		currentZoom = orthoScale * (1 + distance / maxDistance);
		
		currentZoom = Mathf.Min(currentZoom, maxZoom);
	}

    private float maxZoom;
    private float maxDistance;
    /// <summary>
    /// -1 clears all margins, 1 to 4 pick fixed presets, and any other value uses the same numbers
    /// as the field initialisers.
    /// </summary>
    void SetSeasonFleisch(int season)
    {
        switch(season)
        {
            case -1:
                fleischOffsetMinMaxX.x = 0;
                fleischOffsetMinMaxX.y = 0;
                fleischOffsetMinMaxY.x = 0;
                fleischOffsetMinMaxY.y = 0;
                break;
            case 1:
                fleischOffsetMinMaxX.x = 0.5f;
                fleischOffsetMinMaxX.y = 0.5f;
                fleischOffsetMinMaxY.x = 0.5f;
                fleischOffsetMinMaxY.y = 0.2f;
                break;
            case 2:
                fleischOffsetMinMaxX.x = 0.5f;
                fleischOffsetMinMaxX.y = 0.5f;
                fleischOffsetMinMaxY.x = 0.05f;
                fleischOffsetMinMaxY.y = 0.2f;
                break;
            case 3:
                fleischOffsetMinMaxX.x = 0.5f;
                fleischOffsetMinMaxX.y = 0.5f;
                fleischOffsetMinMaxY.x = 0.4f;
                fleischOffsetMinMaxY.y = 0.2f;
                break;
            case 4:
                fleischOffsetMinMaxX.x = 0.5f;
                fleischOffsetMinMaxX.y = 0.5f;
                fleischOffsetMinMaxY.x = 0.5f;
                fleischOffsetMinMaxY.y = 0.2f;
                break;
            default:
                fleischOffsetMinMaxX.x = 0.125f;
                fleischOffsetMinMaxX.y = 0.125f;
                fleischOffsetMinMaxY.x = 0.5f;
                fleischOffsetMinMaxY.y = 0.125f;
                break;
        }        
    }

    /// <summary>
    /// Each offset is the negative amount by which the view, at the current orthographic size,
    /// sticks out past one level edge, or 0 if it is inside; subtracting or adding it shifts the
    /// view back. Example: with level xMin -10 and a view 8 wide centred at -8, the view's xMin is
    /// -12, offsetMinX is -2, and x becomes -6. A view narrower than the level can cross only one
    /// edge per axis.
    /// </summary>
    Vector3 CheckCameraPosition(Vector3 position)
    {
        float yPosition = position.y;
        float xPosition = position.x;

		
        Rect myCamera = new Rect();
        CreateCameraRect(position, Camera.main.orthographicSize, ref myCamera);
        float offsetMinX = Mathf.Min(0, (myCamera.xMin - levelArea.xMin));
        float offsetMaxX = Mathf.Min(0, levelArea.xMax - myCamera.xMax);

        float offsetMinY = Mathf.Min(0, myCamera.yMin - levelArea.yMin);
        float offsetMaxY = Mathf.Min(0, levelArea.yMax - myCamera.yMax);

        xPosition = xPosition - offsetMinX + offsetMaxX;
        yPosition = yPosition - offsetMinY + offsetMaxY;


        // A view at least as wide, or as tall, as the level is centred on it instead.
        if (myCamera.width >= levelArea.width)
        {
            xPosition = levelArea.xMin + ((levelArea.xMax - levelArea.xMin) / 2);
        }

        if (myCamera.height >= levelArea.height)
        {
            yPosition = levelArea.yMin + ((levelArea.yMax - levelArea.yMin) / 2);
        }

        // z always comes from the camera itself, so callers may pass any z.
        return new Vector3(xPosition, yPosition, transform.position.z);
    }

    /// <summary>
    /// Uses the same anchor arithmetic as DragCamera but with a given size, and tests strictly
    /// inside, so touching an edge counts as outside.
    /// </summary>
    bool IsInsideLevelBoundaries(Vector3 positionPx, float currentScale)
    {
        Vector3 currentPosition = Camera.main.ScreenToWorldPoint(positionPx);
        Vector3 newPosition = new Vector3(transform.position.x - (currentPosition.x - startDragPosition.x),
                                          transform.position.y - (currentPosition.y - startDragPosition.y),
                                          transform.position.z);

        Rect myCamera = new Rect();
        CreateCameraRect(newPosition, currentScale, ref myCamera);
        bool inside = myCamera.xMin > levelArea.xMin &&
                      myCamera.xMax < levelArea.xMax &&
                      myCamera.yMin > levelArea.yMin &&
                      myCamera.yMax < levelArea.yMax;

        return inside;
    }

    /// <summary>
    /// Sets the camera size first, so every later screen-to-world conversion uses the new zoom. The
    /// orthographic camera maps the screen centre to its own x and y, so with that input the tested
    /// view is centred on startDragPosition. Returns a screen point for DragCamera; the fallback
    /// clamps the world point under positionPx and converts it back.
    /// </summary>
    Vector3 GetNewCameraCenter(Vector3 positionPx, float currentZoom)
    {	
		Camera.main.orthographicSize = currentZoom;
		if (!IsInsideLevelBoundaries(positionPx, currentZoom))       
		{
			Vector3 newCameraPosition = Camera.main.ScreenToWorldPoint(positionPx);
			newCameraPosition = CheckCameraPosition(newCameraPosition);
			return Camera.main.WorldToScreenPoint(newCameraPosition);
		}
		else
		{
			return positionPx;
		}
    }

    /// <summary>
    /// Height is twice the orthographic size and width follows the screen aspect; x and y are the
    /// lower-left corner.
    /// </summary>
    void CreateCameraRect(Vector3 cameraCenter, float currentScale, ref Rect myCamera)
    {
        float cameraRelation = (float)Screen.width / (float)Screen.height;
        myCamera.height = 2 * currentScale;
        myCamera.width = cameraRelation * myCamera.height;
        myCamera.x = cameraCenter.x - myCamera.width / 2;
        myCamera.y = cameraCenter.y - myCamera.height / 2;
    }
    /// <summary>
    /// Without LevelAttributes, the level is the 2×2 square around the origin. The margins then
    /// widen it: the X.x margin to the left, X.y to the right, Y.x below and Y.y above.
    /// </summary>
    void CreateLevelRect(ref Rect levelArea)
    {
        if (levelAttributes != null)
        {
            levelArea.xMin = levelAttributes.levelBounds.xMin;
            levelArea.xMax = levelAttributes.levelBounds.xMax;
            levelArea.yMin = levelAttributes.levelBounds.yMin;
            levelArea.yMax = levelAttributes.levelBounds.yMax;
        }
        else
        {
            levelArea.xMin = -1;
            levelArea.xMax = 1;
            levelArea.yMin = -1;
            levelArea.yMax = 1;
        }
        levelArea.xMin -= fleischOffsetMinMaxX.x;
        levelArea.xMax += fleischOffsetMinMaxX.y;
        levelArea.yMin -= fleischOffsetMinMaxY.x;
        levelArea.yMax += fleischOffsetMinMaxY.y;
    }

	/// <summary>
	/// Lets outside callers force any state, overriding whatever Update decided.
	/// </summary>
	public void SetCameraState(CameraState newCameraState) { cameraState = newCameraState; }

	public CameraState GetCameraState() { return cameraState; }

    public void SetSpeedMode(SpeedMode newSpeedMode) { currentSpeedMode = newSpeedMode; }

    /// <summary>
    /// Runs after every Update, so the camera follows the object's position for this frame. Nothing
    /// happens without objectToFollow, the portal check included.
    /// </summary>
    void LateUpdate()
    {
		if(objectToFollow != null)
		{
            if (cameraState == CameraState.AutoMove)
            {
                Vector3 targetPosition = GetTargetPosition();

                // Example: cameraSpeed 5 and slowDownDiv 3 give 1.67 in Slow mode. At 0.02 s per
                // frame the camera then covers 10%, or in Slow mode about 3%, of the remaining
                // gap.
                float speed = cameraSpeed;
                if (currentSpeedMode == SpeedMode.Slow)
                {
                    speed /= slowDownDiv;
                }

                switch (currentSpeedMode)
                {
                    case SpeedMode.None:
                    case SpeedMode.Slow:
                        if (Vector3.Distance(transform.position, targetPosition) > 0.01f)
                        {
                            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * speed);
                        }
                        break;
                    case SpeedMode.TurboReleased:
                        transform.position = targetPosition;
                        break;
                }

            }
            // Reaching the portal target within 0.01 units hands control back as Locked.
            if ( usePortalTargetPosition && Vector3.Distance(transform.position, portalTargetPosition) < 0.01f)
            {
                usePortalTargetPosition = false;
                cameraState = CameraState.Locked;
            }
            // The collider offset lasts for one AutoMove phase and is cleared when that phase
            // ends.
            if (lastCameraState == CameraState.AutoMove && cameraState != CameraState.AutoMove)
            {
                colliderAutoCamOffset = Vector2.zero;
            }
            lastCameraState = cameraState;
        }
	}

    /// <summary>
    /// A portal target overrides everything. Otherwise the target is the followed object shifted by
    /// the y modifier, plus xModifier by look direction: -1 shifts right, 1 shifts left, 0 not at
    /// all. Any other look value leaves x and y unshifted.
    /// </summary>
    Vector3 GetTargetPosition()
    {
        if (usePortalTargetPosition)
        {
            return portalTargetPosition;
        }
        Vector3 position = objectToFollow.position;
        
        if (playerControlScript != null)
        {
            float ymod = yModifierForCamPosition;
            if( playerControlScript.IsParachuting() || playerControlScript.IsParachuteReady() ){
                ymod = yModifierForParachuteCamPosition;
            }
            switch (playerControlScript.GetPlayerLookDirection())
            {
                case 0:
                    position = new Vector3(position.x, position.y + ymod, transform.position.z); break; ;
                case -1:
                    position = new Vector3(position.x + xModifierForCamPosition, position.y +ymod , transform.position.z); break; ;
                case 1:
                    position = new Vector3(position.x - xModifierForCamPosition, position.y + ymod, transform.position.z); break; ;
            }
            // addToTargetPosition is used once and kept as colliderAutoCamOffset, which is added
            // every frame until LateUpdate clears it.
            if (addToTargetPosition != Vector3.zero)
            {
                colliderAutoCamOffset = addToTargetPosition;                
                addToTargetPosition = Vector3.zero;
            }
            position += colliderAutoCamOffset;
        }

        // Clamped so that the glide never aims outside the level.
        position = CheckCameraPosition(position);
        return position;
    }

    /// <summary>
    /// Largest orthographic size whose view still fits the level in both directions, given a view
    /// height of 2×size and a width of aspect×2×size. Example: a 20×6 level at 16:9 gives 20/3.56 ≈
    /// 5.6 and 6/2 = 3, so the result is 3.
    /// </summary>
    float GetMaxZoom(Rect levelArea)
    {
        float relationScreen = (float)Screen.width / (float)Screen.height;
		float fieldOfView = 2;
		float zoomX = relationScreen * fieldOfView;
		float zoomY = fieldOfView;
		
		zoomX = levelArea.width / zoomX;
		zoomY = levelArea.height / zoomY;
		return Mathf.Min(zoomX, zoomY);
    }
}
