/*
 * Drives a player character from touch or mouse input in a slingshot style. A press on a trigger
 * sphere around the player activates it, a downward drag aims it and draws a predicted arc with a
 * LineRenderer, and release pushes the Rigidbody the opposite way. A PlayerState field gates every
 * input path, while a separate JumpState selects the power, parachute and dwarf variants. Update
 * polls input and then counts down frame counters that time trigger switching, forced landing,
 * scene reload and the exit transition; FixedUpdate applies parachute thrust and checks for
 * running out of jumps. Collision callbacks detect resting contact with tagged surfaces and return
 * the player to Idle, and the tags "DeadPlayer" and "ExitPlayer" block most actions.
 */
using System;
using UnityEngine;

/// <summary>
/// Start expects a TrailRenderer and LineRenderer on this object, a PlayerAnimationScript on the
/// parent and a sibling named "Leg"; the rest of the class also uses this object's rigidbody and
/// collider, and the dwarf code looks up a SphereCollider.
/// </summary>
public class PlayerControlScript : MonoBehaviour
{
    /// <summary>
    /// Used as the AddForce magnitude on a unit direction in PlayerJump, and divided by
    /// toltalLineSteps as the per-step displacement of the preview arc, so the preview and the real
    /// jump change together.
    /// </summary>
    public float jumpForce = 500;                           // [N][m][kg] level 2-12
    /// <summary>
    /// Compared only with the vertical drop from press to current point in world units; an upward
    /// drag of more than this cancels the jump instead.
    /// </summary>
    public float minDragDistanceForJump = 0.1f;             // min distance between start and end touch, to jump
    public float maxDragDistanceForJump = 1.2f;				// [m] level 0
    public float controlColliderRadius = 0.25f;				// radius of movement area around the player
    public float controlColliderYOffSet = 0.05f;			// center offset of the movement area
    /// <summary>
    /// With the defaults, a horizontal unit direction moves the preview 500 / 10000 = 0.05 per
    /// step, and each step lowers the vertical step size by gravity / 10000 (0.000981 at a gravity
    /// magnitude of 9.81).
    /// </summary>
    public int toltalLineSteps = 10000;						// number of line calculation steps from jump start to the end
    /// <summary>
    /// The LineRenderer vertex count is set from this once in Start, and ResetLine and
    /// DrawJumpDisplayLine write exactly this many indices.
    /// </summary>
    public int displayLineSteps = 40;						// number of drawn line steps
    /// <summary>
    /// Zero samples every step; otherwise only steps above 2 that divide evenly are drawn. With 2
    /// and 40 vertices, the line uses steps 4, 6, … 82.
    /// </summary>
    public int modTotalLineStepToDisplay = 2;				// modifier for line steps to display from total line steps
    public float powerJumpMultiplier = 1.25f;				// [%]
    /// <summary>
    /// Becomes the Rigidbody drag while the parachute is open, and one tenth of it (3 with the
    /// default) is the drag during the death fall.
    /// </summary>
    public float parachuteJumpDragModifier = 30f;			// [%]
    /// <summary>
    /// Pushed horizontally toward the facing side on every FixedUpdate while parachuted.
    /// </summary>
    public float parachuteForce = 60f;                      // [N]
    /// <summary>
    /// Absolute local scale while dwarfed; the pivot offset diff is also multiplied by it and later
    /// divided by it again.
    /// </summary>
    public float dwarfJumpScaleModifier = 0.6f;             // [%]
    public float dwarfJumpColliderModifier = 0.3f;			// [%]
    public float dwarfJumpColliderArrangeModifier = 0.05f;	// collider center offset while dwarfed
    /// <summary>
    /// Both the total speed and the x velocity must exceed this before HandleLookDirection flips
    /// the sprite.
    /// </summary>
    public float lookDirectionMagnitude = 1;				// [m/s]
    public float lineStartWidth = 0.15f;					// normal line width start
    public float lineEndWidth = 0.01f;						// normal line width end
    public float dwarfLineStartWidth = 0.05f;				// dwarf line width start
    public float dwarfLineEndWidth = 0.025f;				// dwarf line width end
    public float parachuteLineStartWidth = 0.075f;			// parachute ready line width start
    public float parachuteLineEndWidth = 0.075f;			// parachute ready line width emd
    /// <summary>
    /// Speed below which the player counts as resting: activation, double-click flipping, landing
    /// detection and the out-of-jumps check all compare against it.
    /// </summary>
    public float magnitudeTolerance = 0.15f;				// magnitude for possible first touch
    /// <summary>
    /// Compared with the raw touch position, so it is in screen pixels, and it only applies on the
    /// touch platforms.
    /// </summary>
    public float cancelDragUnderY = 10f;					// under this y value, the player jump will be cancled
    public PhysicMaterial dwarfMaterial = null;         	// dwarf animation physical material
    public PhysicMaterial movingPlatformMaterial = null;	// moving platform physical material

    /// <summary>
    /// After launch the collider stays a trigger for this many Update frames, and longer if a
    /// jumpCollider is still recorded.
    /// </summary>
    private const int FRAMES_FOR_JUMP_COLLISON = 2;			// frames for one jump collision turm
    /// <summary>
    /// When the player rests on an untagged collider while still Released, landing is forced after
    /// this many Update frames.
    /// </summary>
    private const int FRAMES_FOR_UNTAGGED_COLLISION = 60;	// frames for jump collision check

    private const float DEATH_Z_AXIS_VALUE = -1f;			// dead player z-axis position
    private const int FRAMES_FOR_DEATH_TIME_OUT = 60;		// frames for death process
    private const int FRAMES_FOR_EXIT_TIME_OUT = 30;		// frames in win animation
    /// <summary>
    /// After a touch double-tap flips the player, further double-taps are ignored for this many
    /// frames; the mouse path uses a 0.4 s window instead.
    /// </summary>
    private const int FRAMES_FOR_DOUBLE_CLICK_TIMEOUT = 12;	// frames for clicking check
    /// <summary>
    /// Counted in FixedUpdate steps after each landing; during this window a slowly moving player
    /// only refreshes the jump button instead of being checked for no jumps left.
    /// </summary>
    private const int FRAMES_FOR_OUT_OF_JUMPS_CHECK = 45;	// frames to check is player is out of jumps
    private const int FRAMES_SHOW_ACTIVE_AREA = 60;			// frames to show the mousable area around the player

    /// <summary>
    /// Offset from savedTransformPos to the pivot of the aiming rotations: its x is applied with
    /// opposite signs for the two facings and its y is always subtracted. DwarfPlayer multiplies it
    /// and ResetDwarf divides it by the same factor, so those two calls must stay paired.
    /// </summary>
    private Vector3 diff = new Vector3(-0.1273596f, 0.1166698f, 0f); // vector for the gravity compensation

    private PlayerAnimationScript playerAnimationScript = null;     // player animation script reference

    /// <summary>
    /// Child object created in InitPlayerControllerCollider; a raycast must hit exactly this object
    /// to activate the player or flip it.
    /// </summary>
    private GameObject controlller = null;                          // player collider reference
    private PlayerState playerState = PlayerState.Idle;             // saved current playerstate
    /// <summary>
    /// World point of the press; only its x and y feed the aim, the preview and the launch
    /// direction.
    /// </summary>
    private Vector3 dragPosStart;                                   // saved touch start position by first touch on the player collider
    private Vector3 dragPosEnd;                                     // saved touch end position by last touch
    /// <summary>
    /// Position captured on activation: cancelling restores it, the aiming rotations pivot around
    /// it, and OnTriggerStay compares overlapping bounds against it.
    /// </summary>
    private Vector3 savedTransformPos;                              // saved player position
    private Transform leg = null;                                   // reference for the player leg
    private LineRenderer line = null;                               // reference for the line renderer
    private TrailRenderer trail = null;                             // reference for the trail renderer
    /// <summary>
    /// Starting at 0 makes the guard in MouseControl reject a double click on the very first click.
    /// </summary>
    private float lastTimeMouseClick = 0;                           // saved time from last mouse click
    private int caughtFlies = 0;                                    // number of caught flies for statistic
    private int usedJumps = 0;                                      // number of used jumps for statistic
    /// <summary>
    /// Left empty unless the level data names an alternative exit; HandleExit then falls back to
    /// "Success_Layer".
    /// </summary>
    private string exitToLevel = "";                                // exit door level
    /// <summary>
    /// Set when the player comes to rest on a tagged surface; ResetPlatform clears it, drops the
    /// physic material and restarts an auto-moving platform.
    /// </summary>
    private Transform currentPlatform = null;                       // saved reference for the platform, the player currently collides with
    private JumpState jumpState = JumpState.Normal;                 // saved current jump state
    /// <summary>
    /// True when localScale.x is positive; GetPlayerLookDirection reports it as 1 and false as -1.
    /// </summary>
    private bool lookToTheLeft = true;												// player facing
    private GuiCameraScript guiCameraScript = null;                 // reference for gui camera script
    private CameraMoveScript cameraMoveScript = null;               // reference for camera move script
    /// <summary>
    /// Set to FRAMES_FOR_JUMP_COLLISON by both jump methods and counted down in
    /// HandleCollisionJumpEvent.
    /// </summary>
    private int jumpCollisionFrameCounter = 0;                      // framecounter to prevent collision event on immediate take off
    /// <summary>
    /// Overlap recorded by OnTriggerStay while the collider is a trigger; as long as it is set, the
    /// collider is not made solid again when the launch counter runs out.
    /// </summary>
    private Collider jumpCollider = null;                           // reference for the jump collider
    private int frameCounterCollision = 0;                          // framecounter to prevent stucking on untagged colliders
    private int deathFramesCounter = 0;                             // framecounter to prevent unwanted actions
    private int exitFramesCounter = 0;                              // framecounter to prevent unwanted actions
    private int doubleClickFramesCounter = 0;                       // framecounter to prevent double touch check
    private int outOfJumpsFramesCounter = 0;                        // framecounter to prevent don't use last jump event
    private int showActiveAreaFramesCounter = 0;                    // framecounter to show the active area
    /// <summary>
    /// Overwritten with the current radius by DwarfPlayer before shrinking and written back by
    /// ResetDwarf.
    /// </summary>
    private float savedColliderRadius = 0.175f;                     // saved collider radius
    /// <summary>
    /// Set from outside through SetSliding; while true, moving platforms do not swap in their
    /// material and FixedUpdate skips the out-of-jumps check.
    /// </summary>
    private bool isSliding = false;

    private TouchFx touchFx = null;
    private AchievementSystem achievementSystem = null;
    /// <summary>
    /// Set only when the level data has an alternative exit and its win animation is Shrink.
    /// </summary>
    private bool shrinkByExit = false;

    private PlayerPrefsScript playerPrefsScript = null;
    private LoadingBarScript loadingBarScript = null;

    private readonly Color jumpRangeColor = new Color(0f, 1f, 1f, 0.5f);

    /// <summary>
    /// PlayerForceJump awards an achievement for Trampolin and Ventilator and none for
    /// WaterFountain.
    /// </summary>
    public enum ForceJumpObject
    {
        Trampolin,
        Ventilator,
        WaterFountain,
    }

    /// <summary>
    /// The parachute states form a cycle: ParachuteReady becomes Parachuted on a press in flight,
    /// ParachuteOver when the press ends or something is hit, and ParachuteReady again on landing.
    /// DwarfReady turns into Dwarfed at once inside SetJumpState.
    /// </summary>
    public enum JumpState
    {
        Normal,
        Power,
        ParachuteReady,
        Parachuted,
        ParachuteOver,
        DwarfReady,
        Dwarfed
    }

    /// <summary>
    /// Idle becomes Activated on a press on the controller, Dragged once the drag is deep enough,
    /// and Released on launch; cancelling or landing returns to Idle, and Loose is set when no
    /// jumps are left.
    /// </summary>
    private enum PlayerState
    {
        Idle,       // at initialisation
        Activated,
        Dragged,
        Released,
        Loose
    }

    /// <summary>
    /// Draws a fan of sample arcs in the editor with the same stepping as DrawJumpDisplayLine, each
    /// cut off after 102 segments so only the start of every path is shown.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = jumpRangeColor;
        // x starts at -1 and rises by 0.4 and y starts at 0.1 and rises by 0.2; each pair is
        // normalized into a unit launch direction.
        for (float i = -1f; i < 1f; i += 0.4f)
        {
            for (float j = 0.1f; j < 1f; j += 0.2f)
            {
                Vector3 touchPos = new Vector3(i, j, 0f);
                touchPos.Normalize();
                float force = jumpForce;
                if (jumpState == JumpState.Power)
                {
                    force = jumpForce * powerJumpMultiplier;
                }
                float dx = touchPos.x * force / toltalLineSteps;
                float dy = touchPos.y * force / toltalLineSteps;
                // The gizmo arcs are drawn at z 0.1 regardless of the player's own z.
                Vector3 lastPos = new Vector3(transform.position.x, transform.position.y, 0.1f);

                Vector3 pos = lastPos;
                for (int count = 0; count < toltalLineSteps; count++)
                {
                    // Each step removes gravity / steps from the vertical step size, so the first
                    // step moves by force / steps along the direction and later steps curve down
                    // into a parabola.
                    dy -= Physics.gravity.magnitude / toltalLineSteps;
                    pos = new Vector3(pos.x + dx, pos.y + dy, pos.z);
                    Gizmos.DrawLine(lastPos, pos);
                    lastPos = pos;
                    if (count > 100)
                    {
                        break;
                    }
                }
            }

        }
        // A second set of nearly vertical directions with x from -0.2 to 0.2 beside a y of 1.
        for (float i = -0.2f; i < 0.2f; i += 0.05f)
        {
            Vector3 touchPos = new Vector3(i, 1f, 0f);
            touchPos.Normalize();
            float force = jumpForce;
            if (jumpState == JumpState.Power)
            {
                force = jumpForce * powerJumpMultiplier;
            }
            float dx = touchPos.x * force / toltalLineSteps;
            float dy = touchPos.y * force / toltalLineSteps;
            Vector3 lastPos = new Vector3(transform.position.x, transform.position.y, 0.1f);

            Vector3 pos = lastPos;
            for (int count = 0; count < toltalLineSteps; count++)
            {
                dy -= Physics.gravity.magnitude / toltalLineSteps;
                pos = new Vector3(pos.x + dx, pos.y + dy, pos.z);
                Gizmos.DrawLine(lastPos, pos);
                lastPos = pos;
                if (count > 100)
                {
                    break;
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each lookup is by tag; a missing object leaves its reference null, and later code checks
        // these references before use.
        GameObject gameObjectMainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        if (gameObjectMainCamera != null)
        {
            cameraMoveScript = gameObjectMainCamera.GetComponent<CameraMoveScript>();
        }
        GameObject gameObjectGuiCamera = GameObject.FindGameObjectWithTag("GuiCamera");
        if (gameObjectGuiCamera != null)
        {
            guiCameraScript = gameObjectGuiCamera.GetComponent<GuiCameraScript>();
        }
        GameObject gameObjectAchievementManager = GameObject.FindGameObjectWithTag("GameCenterManager");
        if (gameObjectAchievementManager != null)
        {
            achievementSystem = gameObjectAchievementManager.GetComponent<AchievementBehavior>().achievementSystem;
        }
        GameObject gameObjectTouchFx = GameObject.FindGameObjectWithTag("PlayerTouchFx");
        if (gameObjectTouchFx != null)
        {
            touchFx = gameObjectTouchFx.GetComponent<TouchFx>();
        }
        GameObject gameObjectLoadingBar = GameObject.FindGameObjectWithTag("LoadingBar");
        if (gameObjectLoadingBar != null)
        {
            loadingBarScript = gameObjectLoadingBar.GetComponent<LoadingBarScript>();
        }
        GameObject gameObjectPlayerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
        if (gameObjectPlayerPrefs != null)
        {
            playerPrefsScript = gameObjectPlayerPrefs.GetComponent<PlayerPrefsScript>();
        }
        // SetJumpState may already have filled this if it ran before Start.
        if (playerAnimationScript == null)
        {
            playerAnimationScript = transform.parent.GetComponent<PlayerAnimationScript>();
        }
        // Used without a null check by every method that mirrors the sprite, so the parent must
        // have this child.
        leg = transform.parent.FindChild("Leg");

        // trail renderer for power jump
        trail = GetComponent<TrailRenderer>();
        trail.enabled = false;

        // line renderer for jump calculation
        line = GetComponent<LineRenderer>();
        // Fixes the vertex count that ResetLine and DrawJumpDisplayLine index into.
        line.SetVertexCount(displayLineSteps);
        line.SetWidth(lineStartWidth, lineEndWidth);
        // Collapses every vertex to the origin so no preview shows until dragging starts.
        ResetLine();

        InitPlayerControllerCollider();

        // init player
        lookToTheLeft = transform.localScale.x > 0;
        playerState = PlayerState.Idle;
    }

    /// <summary>
    /// Builds the tap target: a child sphere tagged "Controller" that ActivatePlayer and
    /// ChangeRotation compare raycast hits against.
    /// </summary>
    void InitPlayerControllerCollider()
    {
        controlller = new GameObject("PlayerController");
        controlller.gameObject.tag = "Controller";
        controlller.transform.parent = transform;
        // Assigned as a world position after parenting, so it does not follow the player's offset;
        // the collider center below makes up for that.
        controlller.transform.position = new Vector3(0, 0 + controlColliderYOffSet, -3);
        // The string overload of AddComponent returns a plain Component, so the cast yields null
        // if no SphereCollider was added.
        SphereCollider sphereCollider = controlller.AddComponent("SphereCollider") as SphereCollider;
        if (sphereCollider != null)
        {
            // A trigger never pushes other bodies; the raycasts still need to hit it, which relies
            // on physics queries including triggers.
            sphereCollider.isTrigger = true;
            sphereCollider.radius = controlColliderRadius;
            // The center puts the sphere at the player's position, offset as the child is placed,
            // given in the local space of the child.
            sphereCollider.center = controlller.transform.InverseTransformPoint(transform.position + controlller.transform.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // During a cutscene no input or counter is processed, so every frame-counted timeout is
        // paused as well.
        if (cameraMoveScript != null && cameraMoveScript.GetCameraState() == CameraMoveScript.CameraState.Cutscene)
        {
            return;
        }

        // Only Android and iOS read touches; every other platform, including the editor, uses the
        // mouse path.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // check each frame
            if (Input.touchCount > 0)
            {
                Touch touch = GetBestTouch();
                // double click to change player looking direction
                if (touch.tapCount >= 2 && doubleClickFramesCounter == 0 && playerState == PlayerState.Idle)
                {
                    ChangeRotation(touch.position);
                }
                else
                {
                    // Dragging a finger to or below this screen height cancels the aim instead of
                    // passing the touch on.
                    if (touch.position.y <= cancelDragUnderY && playerState == PlayerState.Dragged)
                    {
                        CancelPLayerJump();
                    }
                    else
                    {
                        TouchControl(touch);
                    }
                }
            }
        }
        else
        {
            MouseControl();
        }
        // The counters run every frame whether or not there is input.
        HandleDoubleClickTimeout();
        HandleLookDirection();
        HandleCollisionJumpEvent();
        HandleCollisionStuckEvent();
        HandleDeathFrameCounter();
        HandleExit();
    }

    void FixedUpdate()
    {
        if (cameraMoveScript != null && cameraMoveScript.GetCameraState() == CameraMoveScript.CameraState.Cutscene)
        {
            return;
        }
        // Only the parachute needs physics-rate work while in flight; all other jump motion is
        // left to the Rigidbody.
        if (playerState == PlayerState.Released)
        {
            if (jumpState == JumpState.Parachuted)
            {
                UpdateParachute();
            }
        }
        else if (playerState == PlayerState.Idle)
        {
            // The out-of-jumps logic only runs while the player is almost at rest.
            if (rigidbody.velocity.magnitude < magnitudeTolerance)
            {
                // Example: landing sets the window to 45; for the next 45 steps a speed between
                // 0.01 and 0.15 only refreshes the jump button, and once the window is over or the
                // speed drops below 0.01, CanJump runs and may end the game.
                if (isSliding || (rigidbody.velocity.magnitude >= 0.01f && outOfJumpsFramesCounter > 0))
                {
                    if (guiCameraScript != null)
                    {
                        guiCameraScript.CheckCurrentJumpButton();
                    }
                }
                else
                {
                    // check is eat all jumps
                    CanJump();
                }
                if (outOfJumpsFramesCounter > 0)
                {
                    outOfJumpsFramesCounter--;
                }
            }
        }
    }

    /// <summary>
    /// Maps touch phases onto state changes: Began activates or opens the parachute, Moved aims,
    /// Ended launches or cancels, and Canceled cancels. Ended and Canceled also close an open
    /// parachute, so gliding lasts only while the finger stays down.
    /// </summary>
    private void TouchControl(Touch touch)
    {
        switch (touch.phase)
        {
            case TouchPhase.Began:
                // handle active touch position
                if (playerState == PlayerState.Idle)
                {
                    ActivatePlayer(touch.position);
                }
                else if (playerState == PlayerState.Released && jumpState == JumpState.ParachuteReady)
                {
                    ParachutePlayer();
                }
                break;
            case TouchPhase.Moved:
                if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
                {
                    DragPlayer(touch.position);
                }
                break;
            case TouchPhase.Ended:
                if (playerState == PlayerState.Dragged)
                {
                    ReleasePlayer();
                }
                else if (playerState == PlayerState.Activated)
                {
                    CancelPLayerJump();
                }
                if (jumpState == JumpState.Parachuted)
                {
                    ResetParachute();
                }
                break;
            case TouchPhase.Canceled:
                if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
                {
                    CancelPLayerJump();
                }
                if (jumpState == JumpState.Parachuted)
                {
                    ResetParachute();
                }
                break;
        }
    }

    /// <summary>
    /// Picks the touch whose world point is nearest the player; on equal distance the earlier touch
    /// is kept.
    /// </summary>
    private Touch GetBestTouch()
    {
        Touch touch = Input.GetTouch(0);
        if (Input.touchCount > 1)
        {
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);

            float dis = Vector3.Distance(transform.position, touchPos);
            for (int i = 1; i < Input.touchCount; ++i)
            {
                Touch testTouch = Input.GetTouch(i);
                touchPos = Camera.main.ScreenToWorldPoint(testTouch.position);
                float newDis = Vector3.Distance(transform.position, touchPos);
                // if the new distance is less than the current best, save it as the current best
                if (newDis < dis)
                {
                    touch = testTouch;
                    dis = newDis;
                }
            }
        }
        return touch;
    }

    /// <summary>
    /// Mouse version of TouchControl with button 0. The double-click test comes first, so the
    /// second click of a pair never activates, and aiming is polled every frame while the button is
    /// held rather than only on movement.
    /// </summary>
    private void MouseControl()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // double click to change player looking direction
            if (lastTimeMouseClick > 0 && Time.time - lastTimeMouseClick < 0.4f)
            {
                ChangeRotation(Input.mousePosition);
            }
            else if (playerState == PlayerState.Idle)
            {
                ActivatePlayer(Input.mousePosition);
            }
            else if (playerState == PlayerState.Released && jumpState == JumpState.ParachuteReady)
            {
                ParachutePlayer();
            }
            // Stored on every press, so a third quick click pairs with the second one and flips
            // again.
            lastTimeMouseClick = Time.time;
        }
        if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
        {
            DragPlayer(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (playerState == PlayerState.Dragged)
            {
                ReleasePlayer();
            }
            else if (playerState == PlayerState.Activated)
            {
                CancelPLayerJump();
            }
            if (jumpState == JumpState.Parachuted)
            {
                ResetParachute();
            }
        }
    }

    /// <summary>
    /// Mirrors the sprite and leg when the player moves faster than the threshold opposite to its
    /// facing. Example with threshold 1: velocity (-2, 0.5) and localScale.x -1 gives a flip to a
    /// positive scale. lookToTheLeft is updated here only when Idle, so during a jump it keeps the
    /// launch facing.
    /// </summary>
    private void HandleLookDirection()
    {
        if (gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer")
        {
            // rotate 180 deg, when player is looking in another direction, then his velocity
            if (rigidbody.velocity.magnitude > lookDirectionMagnitude && ((rigidbody.velocity.x < lookDirectionMagnitude * (-1) && transform.localScale.x < 0) || (rigidbody.velocity.x > lookDirectionMagnitude && transform.localScale.x > 0)))
            {
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
                leg.transform.localScale = new Vector3(leg.transform.localScale.x * -1, leg.transform.localScale.y, leg.transform.localScale.z);
                if (playerState == PlayerState.Idle)
                {
                    lookToTheLeft = transform.localScale.x > 0;
                }
            }
        }
    }

    /// <summary>
    /// Flips only when the requested facing differs from the current scale, and only then stops the
    /// body.
    /// </summary>
    public void ForceLookDirection(bool newLookToTheLeft)
    {
        if (newLookToTheLeft != (transform.localScale.x > 0))
        {
            rigidbody.velocity = Vector3.zero;
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            leg.transform.localScale = new Vector3(leg.transform.localScale.x * -1, leg.transform.localScale.y, leg.transform.localScale.z);
            lookToTheLeft = newLookToTheLeft;
        }
    }

    /// <summary>
    /// ActivatePlayer leaves the collider as a trigger, so the launch does not collide with what
    /// the player stands against; when this counter reaches 0 it turns solid, unless a jumpCollider
    /// is still set, in which case OnTriggerEnter or OnTriggerExit turns it solid later.
    /// </summary>
    private void HandleCollisionJumpEvent()
    {
        // turn off trigger, if the jump counter decrement to 0
        if (jumpCollisionFrameCounter > 0)
        {
            jumpCollisionFrameCounter--;
            if (jumpCollisionFrameCounter == 0 && jumpCollider == null)
            {
                collider.isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Completes a landing that OnCollisionStay could not confirm on an untagged collider; any new
    /// collision or activation sets the counter to 0, which stops this countdown.
    /// </summary>
    private void HandleCollisionStuckEvent()
    {
        if (frameCounterCollision > 0 && gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer" && playerState == PlayerState.Released)
        {
            frameCounterCollision--;
            if (frameCounterCollision == 0)
            {
                playerAnimationScript.Land();
                PlayerLanded();
            }
        }
    }

    /// <summary>
    /// Counts down 60 Update frames after Death or CanJump tags the player DeadPlayer, then reloads
    /// the scene with the current index.
    /// </summary>
    private void HandleDeathFrameCounter()
    {
        if (gameObject.tag == "DeadPlayer")
        {
            if (deathFramesCounter <= 0)
            {
                // reload order
                Application.LoadLevel(Application.loadedLevel);
            }
            else
            {
                deathFramesCounter--;
            }
        }
    }

    private void HandleDoubleClickTimeout()
    {
        if (doubleClickFramesCounter > 0)
        {
            doubleClickFramesCounter--;
        }
    }

    /// <summary>
    /// Loads the next scene when the win animation stops or the frame budget runs out, whichever
    /// comes first; until then it may shrink the player each frame.
    /// </summary>
    private void HandleExit()
    {
        if (gameObject.tag == "ExitPlayer")
        {
            if (!playerAnimationScript.IsPlayingAnimation() || exitFramesCounter == 0)
            {
                if (loadingBarScript != null)
                {
                    loadingBarScript.Show(Camera.main.transform.position);
                }
                if (!string.IsNullOrEmpty(exitToLevel))
                {
                    Application.LoadLevel(exitToLevel);
                }
                else
                {
                    Application.LoadLevel("Success_Layer");
                }
            }
            else
            {
                // The counter equals its start value only on the first exit frame, so the
                // achievements are recorded once.
                if (exitFramesCounter == FRAMES_FOR_EXIT_TIME_OUT && achievementSystem != null)
                {
                    if (usedJumps == 1)
                    {
                        achievementSystem.AddAchievementProgressElement(Achievement.SHORTCUT);
                    }
                    achievementSystem.AddAchievementProgressElement(Achievement.JUMPER, usedJumps);
                }
                // Each frame moves both x and y scale 0.1 toward 0 and forces z to 1; from a scale
                // of 1 this takes about ten frames.
                if (shrinkByExit && transform.localScale.y > 0)
                {
                    if (transform.localScale.x > 0)
                    {
                        transform.localScale = new Vector3(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f, 1);
                    }
                    else if (transform.localScale.x < 0)
                    {
                        transform.localScale = new Vector3(transform.localScale.x + 0.1f, transform.localScale.y - 0.1f, 1);
                    }
                }
                exitFramesCounter--;
            }
        }
    }

    /// <summary>
    /// Any collision cancels the forced-landing countdown and turns gravity on. The land animation
    /// plays here, but the state stays Released until OnCollisionStay sees the player at rest.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        frameCounterCollision = 0;
        rigidbody.useGravity = true;
        // Touching anything other than a ForceObject closes the parachute.
        if (jumpState == JumpState.Parachuted && collision.collider.gameObject.tag != "ForceObject")
        {
            ResetParachute();
        }
        if (playerState == PlayerState.Released && gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer")
        {
            if (collision.collider.gameObject.tag == "Floor" || collision.collider.gameObject.tag == "Platform" || collision.collider.gameObject.tag == "GravBox"
                || collision.collider.gameObject.tag == "MovingPlatform" || collision.collider.gameObject.tag == "AutoMovingPlatform")
            {
                playerAnimationScript.Land();
            }
        }
    }

    /// <summary>
    /// Detects landing once the speed is under the tolerance and the contact is not already the
    /// current platform, so PlayerLanded runs once per surface rather than on every physics step;
    /// SlipperyFloor is not in this list.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        if (gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer")
        {
            if (rigidbody.velocity.magnitude < magnitudeTolerance)
            {
                if (currentPlatform == null || currentPlatform != collision.transform)
                {
                    if (collision.collider.gameObject.tag == "Floor" || collision.collider.gameObject.tag == "Platform" || collision.collider.gameObject.tag == "GravBox")
                    {
                        currentPlatform = collision.transform;
                        PlayerLanded();
                    }
                    else if (collision.collider.gameObject.tag == "MovingPlatform")
                    {
                        currentPlatform = collision.transform;
                        if (!isSliding)
                        {
                            // Skipped while sliding, so the sliding behavior keeps the cleared
                            // material.
                            collider.material = movingPlatformMaterial;
                        }
                        PlayerLanded();
                    }
                    else if (collision.collider.gameObject.tag == "AutoMovingPlatform")
                    {
                        currentPlatform = collision.transform;
                        if (!isSliding)
                        {
                            collider.material = movingPlatformMaterial;
                        }
                        // An auto-moving platform is stopped while the player stands on it;
                        // ResetPlatform starts it again.
                        AutoMovingPlatformScript autoMovingPlatformScript = currentPlatform.GetComponent<AutoMovingPlatformScript>();
                        if (autoMovingPlatformScript != null)
                        {
                            autoMovingPlatformScript.SetStopped(true);
                        }
                        PlayerLanded();
                    }
                    else
                    {
                        // hole fixer
                        if (collision.collider.gameObject.tag == "Untagged" && frameCounterCollision == 0)
                        {
                            frameCounterCollision = FRAMES_FOR_UNTAGGED_COLLISION;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignored while the collider is a trigger. Leaving the current platform clears it, except for
    /// a platform whose MovingPlatformScript has upDownMovement set, which stays current.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (!collider.isTrigger)
        {
            if (currentPlatform != null && collision.transform == currentPlatform)
            {
                MovingPlatformScript movingPlatformScript = currentPlatform.GetComponent<MovingPlatformScript>();
                if (movingPlatformScript == null || !movingPlatformScript.upDownMovement)
                {
                    if (cameraMoveScript != null)
                    {
                        cameraMoveScript.SetSpeedMode(CameraMoveScript.SpeedMode.None); // wrong camera deactivation
                    }
                    ResetPlatform();
                }
            }
        }
    }

    /// <summary>
    /// Runs while the collider is a trigger: a non-surface object whose closest bounds point lies
    /// right of savedTransformPos when lookToTheLeft, or left of it otherwise, becomes the
    /// jumpCollider.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // prevent pick up active object
        if (other.gameObject.tag != "Platform" && other.gameObject.tag != "Floor" && other.gameObject.tag != "SlipperyFloor" && other.gameObject.tag != "MovingPlatform" && other.gameObject.tag != "AutoMovingPlatform")
        {
            Vector3 point = other.ClosestPointOnBounds(savedTransformPos);
            if ((!lookToTheLeft && point.x < savedTransformPos.x) || (lookToTheLeft && point.x > savedTransformPos.x))
            {
                jumpCollider = other;
            }
        }
    }

    /// <summary>
    /// During a jump, overlapping anything other than the jumpCollider, its parent or its child
    /// makes the collider solid again and forgets the jumpCollider.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (playerState == PlayerState.Released && other.collider != jumpCollider)
        {
            if (jumpCollider != null)
            {
                if (other.transform.IsChildOf(jumpCollider.transform) || jumpCollider.transform.IsChildOf(other.transform))
                {
                    return;
                }
            }
            collider.isTrigger = false;
            jumpCollider = null;
        }
    }

    /// <summary>
    /// Leaving the recorded overlap always forgets it, but only makes the collider solid if the
    /// player is in flight.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (jumpCollider == other)
        {
            if (playerState == PlayerState.Released)
            {
                collider.isTrigger = false;
            }
            jumpCollider = null;
        }
    }

    /// <summary>
    /// Common end of a jump, reached from OnCollisionStay and the forced-landing countdown: turns
    /// the trail off, re-arms a used parachute, notifies the GUI and camera, syncs lookToTheLeft
    /// with the scale, opens the out-of-jumps window and returns to Idle.
    /// </summary>
    void PlayerLanded()
    {
        if (jumpState == JumpState.Power)
        {
            trail.enabled = false;
        }
        else if (jumpState == JumpState.ParachuteOver)
        {
            jumpState = JumpState.ParachuteReady;
        }
        if (guiCameraScript != null)
        {
            guiCameraScript.PlayerLanded();
        }
        if (cameraMoveScript != null)
        {
            cameraMoveScript.SetSpeedMode(CameraMoveScript.SpeedMode.Slow);
        }

        lookToTheLeft = transform.localScale.x > 0;
        outOfJumpsFramesCounter = FRAMES_FOR_OUT_OF_JUMPS_CHECK;
        playerState = PlayerState.Idle;
    }

    /// <summary>
    /// Closes the parachute and undoes any aim first, since CancelPLayerJump restores position and
    /// physics; the DeadPlayer tag then blocks further input and landing.
    /// </summary>
    public void Death(DeathTypes deathType)
    {
        if (jumpState == JumpState.Parachuted)
        {
            ResetParachute();
        }
        if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
        {
            CancelPLayerJump();
        }

        gameObject.tag = "DeadPlayer";

        switch (deathType)
        {
            case DeathTypes.Hole:
                playerAnimationScript.DeathHoles();
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.DOWNWARDS);
                }
                break;
            case DeathTypes.Acid:
                playerAnimationScript.DeathAcid();
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.POISON);
                }
                break;
            case DeathTypes.Electric:
                playerAnimationScript.DeathElectric();
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.ELECTRICITY);
                }
                break;
            case DeathTypes.Spike:
                playerAnimationScript.DeathSpikes();
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.PEFORATED);
                }
                break;
            // Enemy deaths add no achievement; only the player prefs counter is raised.
            case DeathTypes.Enemy:
                playerAnimationScript.DeathEnemy();
                if (playerPrefsScript != null)
                {
                    playerPrefsScript.IncrementEnemyDeathCounter();
                }
                break;
        }

        // A trigger collider lets the body fall through the level; with mass 2, drag 3 at the
        // default setting and an upward force of jumpForce / 2 (250 by default), it hops and then
        // drops.
        collider.isTrigger = true;
        transform.position = new Vector3(transform.position.x, transform.position.y, DEATH_Z_AXIS_VALUE);

        transform.rigidbody.isKinematic = false;
        transform.rigidbody.velocity = Vector3.zero;
        transform.rigidbody.mass = 2;
        transform.rigidbody.drag = parachuteJumpDragModifier / 10;
        transform.rigidbody.AddForce(Vector3.up * (jumpForce / 2));

        deathFramesCounter = FRAMES_FOR_DEATH_TIME_OUT;

        if (playerPrefsScript != null)
        {
            playerPrefsScript.LostCurrentLevel();
        }
    }

    /// <summary>
    /// The ExitPlayer tag and a kinematic body freeze the player at once, and the level statistics
    /// are stored before the win animation starts HandleExit's countdown.
    /// </summary>
    public void Exit(string exitToThisLevel)
    {
        gameObject.tag = "ExitPlayer";
        transform.rigidbody.isKinematic = true;

        if (jumpState == JumpState.Parachuted)
        {
            ResetParachute();
        }
        if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
        {
            CancelPLayerJump();
        }

        if (playerPrefsScript != null)
        {
            PlayerPrefsScript.ActiveLevelData activeLevelData = playerPrefsScript.GetActiveLevelData();
            if (activeLevelData != null)
            {
                activeLevelData.Flys = caughtFlies;
                activeLevelData.EndJumps = usedJumps;
                activeLevelData.EndTime = Time.timeSinceLevelLoad;
                // The exit target and the shrink animation change only when the level data names
                // an alternative exit.
                if (!string.IsNullOrEmpty(activeLevelData.AlternativeLevelExit))
                {
                    exitToLevel = activeLevelData.AlternativeLevelExit;
                    shrinkByExit = activeLevelData.WinAnimation == PlayerPrefsScript.WinAnimation.Shrink;
                }
            }
        }

        playerAnimationScript.Win();
        exitFramesCounter = FRAMES_FOR_EXIT_TIME_OUT;
    }

    /// <summary>
    /// Counts the fly and picks an animation by state; a fly eaten while aiming cancels the aim
    /// first.
    /// </summary>
    public void EatFly()
    {
        caughtFlies++;
        if (playerState == PlayerState.Released)
        {
            if (jumpState == JumpState.Parachuted)
            {
                playerAnimationScript.EatGliding();
            }
            else
            {
                playerAnimationScript.Eat();
            }
        }
        else
        {
            if (playerState == PlayerState.Activated || playerState == PlayerState.Dragged)
            {
                CancelPLayerJump();
            }
            playerAnimationScript.EatSitting();
        }
        if (guiCameraScript != null)
        {
            guiCameraScript.CatchFly();
        }
        if (achievementSystem != null)
        {
            achievementSystem.AddAchievementProgressElement(Achievement.HUNGRY);
        }
    }

    public bool IsOnMovingPlatform()
    {
        // True for both moving platform tags, and false when no platform is current.
        return currentPlatform != null && (currentPlatform.tag == "MovingPlatform" || currentPlatform.tag == "AutoMovingPlatform");
    }

    public bool IsOnPlatform()
    {
        return currentPlatform != null;
    }


    /// <summary>
    /// Compares against one specific platform transform.
    /// </summary>
    public bool IsOnMovingPlatform(Transform checkMovingPlatform)
    {
        return currentPlatform != null && currentPlatform == checkMovingPlatform;
    }

    /// <summary>
    /// Detaches from the current platform; for moving platforms it restarts an auto-moving one and
    /// clears the collider's physic material.
    /// </summary>
    private void ResetPlatform()
    {
        if (currentPlatform != null)
        {
            if (currentPlatform.tag == "MovingPlatform" || currentPlatform.tag == "AutoMovingPlatform")
            {
                AutoMovingPlatformScript autoMovingPlatformScript = currentPlatform.GetComponent<AutoMovingPlatformScript>();
                if (autoMovingPlatformScript != null)
                {
                    autoMovingPlatformScript.SetStopped(false);
                }
                // hack for default behavior
                collider.material = null;
            }
        }
        currentPlatform = null;
    }

    /// <summary>
    /// The achievement counts only on a change from not sliding to sliding; setting sliding also
    /// clears the collider's physic material.
    /// </summary>
    public void SetSliding(bool slide)
    {
        if (slide && isSliding == false)
        {
            if (achievementSystem != null)
            {
                achievementSystem.AddAchievementProgressElement(Achievement.LONGSLIDER);
            }
        }
        if (slide)
        {
            // hack for default behavior
            collider.material = null;
        }
        isSliding = slide;
    }

    /// <summary>
    /// Activation needs all of these: alive, nearly at rest, game time not paused (timeScale above
    /// 0.1), a raycast hit on controlller and a passing CanJump. It then makes the collider a
    /// trigger and the body kinematic so the aiming rotations are not fought by physics, and it
    /// starts both drag points at the press.
    /// </summary>
    private void ActivatePlayer(Vector3 position)
    {
        if (gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer")
        {
            // only this tag, because calling by a inner tag, like PlayerControllerTag, causes a touch deactivation
            if (rigidbody.velocity.magnitude < magnitudeTolerance)
            {
                if (Time.timeScale > 0.1f)
                {
                    Ray ray = Camera.main.ScreenPointToRay(position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.collider.gameObject == controlller)
                        {
                            // CanJump can itself end the game when no jumps are left.
                            if (CanJump())
                            {
                                frameCounterCollision = 0;

                                collider.isTrigger = true;
                                transform.rigidbody.isKinematic = true;
                                savedTransformPos = transform.position;
                                dragPosStart = Camera.main.ScreenToWorldPoint(position);
                                dragPosEnd = Camera.main.ScreenToWorldPoint(position);


                                // Moves the leg to the player's x and y while keeping the leg's
                                // own depth.
                                leg.transform.position = new Vector3(transform.position.x, transform.position.y, leg.transform.position.z);
                                lookToTheLeft = transform.localScale.x > 0;

                                // The preview line width signals the jump type: thinner when
                                // dwarfed and of even width when the parachute is ready.
                                switch (jumpState)
                                {
                                    case JumpState.ParachuteReady:
                                        line.SetWidth(parachuteLineStartWidth, parachuteLineEndWidth);
                                        break;
                                    case JumpState.DwarfReady:
                                        line.SetWidth(dwarfLineStartWidth, dwarfLineEndWidth);
                                        break;
                                    default:
                                        line.SetWidth(lineStartWidth, lineEndWidth);
                                        break;
                                }

                                if (touchFx != null && touchFx.UseTouchFx())
                                {
                                    touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
                                    touchFx.SetActivated(true);
                                }
                                playerState = PlayerState.Activated;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only a downward drag deeper than the minimum aims. Example with minimum 0.1 and press at y
    /// 0: a point at y -0.3 aims, y 0.3 cancels, and y -0.05 only clears the line and keeps the
    /// current state. The first deep drag plays Load and moves to Dragged; later calls play Shiver.
    /// </summary>
    private void DragPlayer(Vector3 position)
    {
        dragPosEnd = Camera.main.ScreenToWorldPoint(position);
        if (dragPosStart.y - dragPosEnd.y > minDragDistanceForJump)
        {
            if (playerState == PlayerState.Activated)
            {
                playerAnimationScript.Load();
                playerState = PlayerState.Dragged;
            }
            else
            {
                playerAnimationScript.Shiver();
            }
            RotatePlayerLeftRight();
            RotatePlayerUpDown();
            DrawJumpDisplayLine();
            if (touchFx != null && touchFx.UseTouchFx())
            {
                touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
            }
        }
        else
        {
            if (dragPosEnd.y - dragPosStart.y > minDragDistanceForJump)
            {
                CancelPLayerJump();
            }
            else
            {
                ResetLine();
            }
        }
    }

    /// <summary>
    /// Double-click flip: needs rest, unpaused time and a hit on controlller; it starts the
    /// double-tap lockout and switches the camera to auto-move.
    /// </summary>
    private void ChangeRotation(Vector3 position)
    {
        if (rigidbody.velocity.magnitude < magnitudeTolerance)
        {
            if (Time.timeScale > 0.1f)
            {
                Ray ray = Camera.main.ScreenPointToRay(position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.gameObject == controlller)
                    {
                        doubleClickFramesCounter = FRAMES_FOR_DOUBLE_CLICK_TIMEOUT;

                        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
                        leg.transform.localScale = new Vector3(leg.transform.localScale.x * -1, leg.transform.localScale.y, leg.transform.localScale.z);
                        lookToTheLeft = transform.localScale.x > 0;

                        if (cameraMoveScript != null)
                        {
                            cameraMoveScript.SetCameraState(CameraMoveScript.CameraState.AutoMove);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when no GUI camera script exists. When the GUI reports that no jump buttons are
    /// left, it ends the round as a loss with the same reload countdown as a death and returns
    /// false; FixedUpdate calls it too, so this can happen without any input.
    /// </summary>
    private bool CanJump()
    {
        if (gameObject.tag != "DeadPlayer" && gameObject.tag != "ExitPlayer")
        {
            if (guiCameraScript != null && !guiCameraScript.CheckAllJumpButtons())
            {
                playerState = PlayerState.Loose;
                playerAnimationScript.Loose();
                gameObject.tag = "DeadPlayer";
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.MUNCHIES);
                }
                if (playerPrefsScript != null)
                {
                    playerPrefsScript.IncrementOutOfJumpsCounter();
                }

                deathFramesCounter = FRAMES_FOR_DEATH_TIME_OUT;
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A dwarfed player is restored before the switch; DwarfReady is applied at once and ends as
    /// Dwarfed, while the animation script still receives the requested state.
    /// </summary>
    public void SetJumpState(JumpState newJumpState, bool initial)
    {
        if (jumpState == JumpState.Dwarfed)
        {
            ResetDwarf();
        }

        jumpState = newJumpState;

        if (jumpState == JumpState.DwarfReady)
        {
            DwarfPlayer();
        }

        // This method can run before Start, so the animation script is fetched here if needed.
        if (playerAnimationScript == null)
        {
            playerAnimationScript = transform.parent.GetComponent<PlayerAnimationScript>();
        }
        playerAnimationScript.SetCurrentPlayerAnimationMode(newJumpState, initial);
    }

    /// <summary>
    /// Uses the same depth test as DragPlayer, so releasing after moving back inside the minimum
    /// band cancels.
    /// </summary>
    private void ReleasePlayer()
    {
        if (dragPosStart.y - dragPosEnd.y > minDragDistanceForJump)
        {
            PlayerJump();
        }
        else
        {
            CancelPLayerJump();
        }
    }

    /// <summary>
    /// Launch direction mirrors the drag: dy is taken as positive, so the launch always goes up,
    /// and dx points away from the horizontal drag. Example: press (0, 0), release (0.3, -0.4)
    /// gives (-0.3, 0.4), normalized (-0.6, 0.8), and with force 500 a push of (-300, 400); a power
    /// jump uses 625.
    /// </summary>
    private void PlayerJump()
    {
        if (cameraMoveScript != null)
        {
            cameraMoveScript.SetSpeedMode(CameraMoveScript.SpeedMode.TurboReleased);
        }
        ResetPlatform();
        ResetLine();

        float dy = Mathf.Abs(dragPosStart.y - dragPosEnd.y);
        float dx = Mathf.Abs(dragPosStart.x - dragPosEnd.x);
        if (dragPosStart.x < dragPosEnd.x)
        {
            dx *= -1;
        }

        Vector3 touchPos = new Vector3(dx, dy, 0f);
        touchPos.Normalize();
        float force = jumpForce;

        if (jumpState == JumpState.Power)
        {
            trail.enabled = true;
            force = jumpForce * powerJumpMultiplier;
            if (achievementSystem != null)
            {
                achievementSystem.AddAchievementProgressElement(Achievement.POWER);
            }
        }
        else if (jumpState == JumpState.Dwarfed)
        {
            if (achievementSystem != null)
            {
                achievementSystem.AddAchievementProgressElement(Achievement.DWARF);
            }
        }

        // Clears the aiming tilt before physics resumes so the push starts from an upright pose.
        transform.eulerAngles = new Vector3(0, 0, 0f);
        rigidbody.isKinematic = false;
        rigidbody.AddForce(touchPos * force);
        // The collider is still a trigger from activation; this counter decides when it becomes
        // solid.
        jumpCollisionFrameCounter = FRAMES_FOR_JUMP_COLLISON;
        usedJumps++;

        playerAnimationScript.Jump();
        playerState = PlayerState.Released;
        if (guiCameraScript != null)
        {
            guiCameraScript.ReleaseJump();
        }
        if (touchFx != null && touchFx.UseTouchFx())
        {
            touchFx.SetActivated(false);
        }
    }

    /// <summary>
    /// Launch requested by objects in the level; it is not counted in usedJumps. A straight-up
    /// direction is replaced at random by (±0.5, 1, 0), which is not normalized, so a force of 100
    /// pushes with (±50, 100). With isReleased false, playerState is left as it is.
    /// </summary>
    public void PlayerForceJump(Vector3 direction, float force, bool isReleased, ForceJumpObject fjo)
    {
        if (gameObject.tag == "DeadPlayer" || gameObject.tag == "ExitPlayer")
        {
            return;
        }

        if (direction == Vector3.up)
        {
            // change old direction
            if (UnityEngine.Random.Range(-1f, 1f) > 0)
            {
                direction = new Vector3(0.5f, 1f, 0f);
            }
            else
            {
                direction = new Vector3(-0.5f, 1f, 0f);
            }
        }

        if (cameraMoveScript != null)
        {
            cameraMoveScript.SetSpeedMode(CameraMoveScript.SpeedMode.TurboReleased);
        }
        ResetPlatform();
        ResetLine();

        transform.eulerAngles = new Vector3(0, 0, 0f);
        rigidbody.isKinematic = false;
        rigidbody.AddForce(direction * force);
        jumpCollisionFrameCounter = FRAMES_FOR_JUMP_COLLISON;

        if (isReleased)
        {
            playerAnimationScript.Jump();
            playerState = PlayerState.Released;
        }


        if (achievementSystem != null)
        {
            switch (fjo)
            {
                case ForceJumpObject.Trampolin:
                    achievementSystem.AddAchievementProgressElement(Achievement.PUNCH);
                    break;
                case ForceJumpObject.Ventilator:
                    achievementSystem.AddAchievementProgressElement(Achievement.STORMY);
                    break;
            }
        }
    }

    /// <summary>
    /// Freezes the body as kinematic; a later PlayerForceJump or any other path that clears
    /// isKinematic lets it move again.
    /// </summary>
    public void PlayerForceLand()
    {
        rigidbody.isKinematic = true;
        playerAnimationScript.LandOnTrampolin();
    }

    /// <summary>
    /// Undoes activation: restores the saved position and an upright rotation, gives the body back
    /// to physics with a solid collider and hides the preview; Unload plays only if the drag had
    /// reached Dragged.
    /// </summary>
    private void CancelPLayerJump()
    {
        transform.position = savedTransformPos;
        transform.eulerAngles = new Vector3(0, 0, 0f);
        rigidbody.isKinematic = false;
        collider.isTrigger = false;
        ResetLine();

        if (playerState == PlayerState.Dragged)
        {
            playerAnimationScript.Unload();
        }
        if (touchFx != null && touchFx.UseTouchFx())
        {
            touchFx.SetActivated(false);
        }
        rigidbody.AddForce(Vector3.up);
        playerState = PlayerState.Idle;
    }

    public bool IsParachuting()
    {
        return jumpState == JumpState.Parachuted;
    }

    public bool IsParachuteReady()
    {
        return jumpState == JumpState.ParachuteReady;
    }

    /// <summary>
    /// Stops all motion and applies heavy drag; UpdateParachute then supplies the horizontal glide
    /// every FixedUpdate.
    /// </summary>
    private void ParachutePlayer()
    {
        playerAnimationScript.StartGliding();
        transform.rigidbody.velocity = Vector3.zero;
        transform.rigidbody.drag = parachuteJumpDragModifier / 1f;
        jumpState = JumpState.Parachuted;
        if (achievementSystem != null)
        {
            achievementSystem.AddAchievementProgressElement(Achievement.FEATHER);
        }
    }

    private void UpdateParachute()
    {
        playerAnimationScript.LoopGliding();
        // A positive x scale means facing left, so the push goes left; a scale of exactly 0 gives
        // no push.
        if (transform.localScale.x > 0)
        {
            rigidbody.AddForce(Vector3.left * parachuteForce);
        }
        else if (transform.localScale.x < 0)
        {
            rigidbody.AddForce(Vector3.right * parachuteForce);
        }
    }

    /// <summary>
    /// Does nothing unless the parachute is open; ParachuteOver blocks reopening until PlayerLanded
    /// re-arms it.
    /// </summary>
    private void ResetParachute()
    {
        if (jumpState == JumpState.Parachuted)
        {
            playerAnimationScript.StopGliding();
            transform.rigidbody.drag = 0f;
            jumpState = JumpState.ParachuteOver;
        }
    }

    /// <summary>
    /// Sets absolute scales that keep the facing sign, shrinks the collider and moves it down.
    /// Example: radius 0.175 times 0.3 gives 0.0525, with the center lowered by 0.05. The leg gets
    /// a negative x when either its own or the body's x scale was negative.
    /// </summary>
    private void DwarfPlayer()
    {
        float scaleX = dwarfJumpScaleModifier;
        if (transform.localScale.x < 0)
        {
            scaleX = dwarfJumpScaleModifier * (-1);
        }
        transform.localScale = new Vector3(scaleX, dwarfJumpScaleModifier, 1);
        if (leg != null)
        {
            if (leg.transform.localScale.x < 0)
            {
                scaleX = dwarfJumpScaleModifier * (-1);
            }
            leg.transform.localScale = new Vector3(scaleX, dwarfJumpScaleModifier, 1);
        }
        // avoid unwanted jumping effect
        diff *= dwarfJumpScaleModifier;
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
        if (sphereCollider != null)
        {
            savedColliderRadius = sphereCollider.radius;
            collider.material = dwarfMaterial;
            sphereCollider.radius = sphereCollider.radius * dwarfJumpColliderModifier;
            sphereCollider.center = new Vector3(sphereCollider.center.x, sphereCollider.center.y - dwarfJumpColliderArrangeModifier, sphereCollider.center.z);
        }
        rigidbody.AddForce(Vector3.up);
        jumpState = JumpState.Dwarfed;
    }

    /// <summary>
    /// Returns the scale to ±1 rather than to the scale held before dwarfing, and undoes the
    /// collider radius, center and pivot changes made by DwarfPlayer.
    /// </summary>
    private void ResetDwarf()
    {
        float scaleX = 1;
        if (transform.localScale.x < 0)
        {
            scaleX = -1;
        }
        transform.localScale = new Vector3(scaleX, 1, 1);
        if (leg.transform.localScale.x < 0)
        {
            scaleX = -1;
        }
        leg.transform.localScale = new Vector3(scaleX, 1, 1);
        // avoid unwanted jumping effect
        diff /= dwarfJumpScaleModifier;
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
        if (sphereCollider != null)
        {
            sphereCollider.radius = savedColliderRadius;
            collider.material = null;
            sphereCollider.center = new Vector3(sphereCollider.center.x, sphereCollider.center.y + dwarfJumpColliderArrangeModifier, sphereCollider.center.z);
        }
        rigidbody.AddForce(Vector3.up);
    }

    /// <summary>
    /// Returns 1 for facing left, -1 for facing right, and 0 while aiming or after a loss.
    /// </summary>
    public int GetPlayerLookDirection()
    {
        if (playerState == PlayerState.Idle || playerState == PlayerState.Released)
        {
            if (lookToTheLeft)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// When the drag crosses to the other side, the aimed pose is mirrored: the tilt is stored as
    /// 360 minus z, the player is reset to the saved position and upright, flipped, and rotated by
    /// that angle around the mirrored pivot. Example: a tilt of 30 becomes 330, that is -30.
    /// </summary>
    private void RotatePlayerLeftRight()
    {
        // left right movement
        lookToTheLeft = dragPosStart.x < dragPosEnd.x;
        if ((lookToTheLeft && transform.localScale.x < 0) || (!lookToTheLeft && transform.localScale.x > 0))
        {
            float rotZ = 360f - transform.eulerAngles.z;
            transform.position = savedTransformPos;
            transform.eulerAngles = new Vector3(0, 0, 0);
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            leg.transform.localScale = new Vector3(leg.transform.localScale.x * -1, leg.transform.localScale.y, leg.transform.localScale.z);

            if (lookToTheLeft)
            {
                Vector3 pivot = new Vector3((savedTransformPos.x - diff.x), (savedTransformPos.y - diff.y), savedTransformPos.z);
                transform.RotateAround(pivot, Vector3.forward, rotZ);
            }
            else
            {
                Vector3 pivot = new Vector3((savedTransformPos.x + diff.x), (savedTransformPos.y - diff.y), savedTransformPos.z);
                transform.RotateAround(pivot, Vector3.forward, rotZ);
            }
        }
    }

    /// <summary>
    /// Turns the drag vector into a target tilt. Example with dx 0.3 and dy 0.4: dragging left
    /// gives the angle to the right axis, 53.13; dragging right gives 360 - 53.13 = 306.87. It
    /// rotates by the difference around the pivot on the matching side.
    /// </summary>
    private void RotatePlayerUpDown()
    {
        // up down movement
        float dy = Mathf.Abs(dragPosStart.y - dragPosEnd.y);
        float dx = Mathf.Abs(dragPosStart.x - dragPosEnd.x);
        Vector3 touchPos = new Vector3(dx, dy, 0f);
        Vector3 pivot;
        float playerAngle = transform.eulerAngles.z;
        float newAngle = 0f;

        if (dragPosStart.x < dragPosEnd.x)
        {
            touchPos = new Vector3(dx * (-1), dy, 0f);
            newAngle = 360 - Vector3.Angle(Vector3.left, touchPos);
            pivot = new Vector3((savedTransformPos.x - diff.x), (savedTransformPos.y - diff.y), savedTransformPos.z);

        }
        else
        {
            newAngle = Vector3.Angle(Vector3.right, touchPos);
            pivot = new Vector3((savedTransformPos.x + diff.x), (savedTransformPos.y - diff.y), savedTransformPos.z);
        }

        // A 1 degree dead band stops small drag noise from rotating the player.
        if (Mathf.Abs(newAngle - playerAngle) > 1f)
        {
            if (newAngle > playerAngle)
            {
                transform.RotateAround(pivot, Vector3.forward, (newAngle - playerAngle));
            }
            else
            {
                transform.RotateAround(pivot, Vector3.back, (playerAngle - newAngle));
            }
        }
    }

    /// <summary>
    /// Uses the same direction and force as PlayerJump, but starts from the player's current
    /// position, which the aiming rotations may have moved from savedTransformPos.
    /// </summary>
    private void DrawJumpDisplayLine()
    {
        float dy = Mathf.Abs(dragPosStart.y - dragPosEnd.y);
        float dx = Mathf.Abs(dragPosStart.x - dragPosEnd.x);
        if (dragPosStart.x < dragPosEnd.x)
        {
            dx *= -1;
        }

        Vector3 touchPos = new Vector3(dx, dy, 0f);
        touchPos.Normalize();
        float force = jumpForce;
        if (jumpState == JumpState.Power)
        {
            force = jumpForce * powerJumpMultiplier;
        }
        float x = touchPos.x * force / toltalLineSteps;
        float y = touchPos.y * force / toltalLineSteps;
        Vector3 lastPos = transform.position;

        Vector3 pos = lastPos;
        int displayStep = 0;
        // The loop stops once all vertices are placed, so with the defaults only steps up to 82 of
        // the 10000 are simulated.
        for (int step = 0; step < toltalLineSteps && displayStep < displayLineSteps; step++)
        {
            y -= Physics.gravity.magnitude / toltalLineSteps;
            pos = new Vector3(pos.x + x, pos.y + y, pos.z);
            if (modTotalLineStepToDisplay == 0 || (step > 2 && step % modTotalLineStepToDisplay == 0))
            {
                if (displayStep < displayLineSteps)
                {
                    line.SetPosition(displayStep, pos);
                    displayStep++;
                }
            }
        }
    }

    /// <summary>
    /// Putting every vertex at the origin gives a zero-length line, which hides the preview without
    /// disabling the renderer.
    /// </summary>
    private void ResetLine()
    {
        for (int i = 0; i < displayLineSteps; ++i)
        {
            line.SetPosition(i, Vector3.zero);
        }
    }

    public bool IsTouchOnPlayer()
    {
        // True from a successful press until release or cancel.
        return playerState == PlayerState.Activated || playerState == PlayerState.Dragged;
    }

    public bool IsReleased()
    {
        return playerState == PlayerState.Released;
    }

    public bool IsIdle()
    {
        return playerState == PlayerState.Idle;
    }
}
