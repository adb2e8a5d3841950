/*
 * Walks a sprite along the movePath waypoints, aiming at each one with a random offset, and kills
 * it when a tap or click hits its child controller collider. Start builds that trigger collider as
 * a child object and sets the first idle delay and facing. It also decides whether movement begins
 * at once or waits for OnTriggerExit from hideBehindObject. Once the idle timer expires, Update
 * steps toward the current waypoint and hands arrival to SetNextWaypoint. SetNextWaypoint
 * advances, loops or destroys the object, then calls SetRotation to pick the next offset and
 * facing. After isDead is set, Update does nothing more.
 */
using UnityEngine;

public class AsselHoffScript : MonoBehaviour
{

    public float moveSpeed = 0.5f;
    public Vector2[] movePath;
    /// <summary>
    /// Half-width of the random square around each waypoint; at 0 or less the offsets stay at zero
    /// and the exact waypoints are used.
    /// </summary>
    public float maxWaypointRadius;
    /// <summary>
    /// Idle pause range in seconds, used before the first walk and after each completed loop; both
    /// bounds must be above 0 for a loop restart to teleport, rescale and pause.
    /// </summary>
    public float idleSecondsMin = 3;
    public float idleSecondsMax = 9;
    /// <summary>
    /// When true, the object is destroyed on reaching the last waypoint instead of looping.
    /// </summary>
    public bool moveOnlyOnce = false;
    /// <summary>
    /// When set, the object stays still until its collider leaves this object's collider (see
    /// OnTriggerExit), and taps are ignored until then.
    /// </summary>
    public Transform hideBehindObject;
    public float controlColliderRadius = 0.075f;
    public float scaleMin = 0.4f;
    public float scaleMax = 0.7f;

    private readonly Color movePathColor = new Color(1f, 0f, 1f, 0.5f);
    /// <summary>
    /// Absolute Time.time at which the idle pause ends, not a countdown.
    /// </summary>
    private float idleTimer;
    private int currentWayPoint;
    /// <summary>
    /// Random offset added to the current waypoint; Update, HasReachedPosition and SetNextWaypoint
    /// must all use the values SetRotation last chose, or they would aim at different points.
    /// </summary>
    private float currentWayPointRadiusX;
    private float currentWayPointRadiusY;
    /// <summary>
    /// Position at Start, reused when a loop restarts after an idle pause.
    /// </summary>
    private Vector3 savedStartPoint;
    private bool isStarted;
    private bool isDead;
    /// <summary>
    /// Child object holding the trigger sphere that SplatAssel's raycast must hit.
    /// </summary>
    private GameObject controller;
    private tk2dAnimatedSprite sprite;

    private AudioSource audio;
    private AchievementSystem achievementSystem;

    public void OnDrawGizmos()
    {
        Gizmos.color = movePathColor;
        // The gizmo path starts at the current position, so during play it is drawn from wherever
        // the object is now.
        Vector2 oldPos = transform.position;
        foreach (Vector2 newPos in movePath)
        {
            Gizmos.DrawLine(oldPos, newPos);
            oldPos = newPos;
        }
    }

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<tk2dAnimatedSprite>();
        audio = GetComponent<AudioSource>();
        savedStartPoint = transform.position;
        SetRotation();
        // The first walk starts after a random pause; for example, Time.time 10 with the default
        // range 3 to 9 gives a start between 13 and 19.
        idleTimer = Time.time + UnityEngine.Random.Range(idleSecondsMin, idleSecondsMax);

        // With no path the object never moves; with a hide object it waits for OnTriggerExit;
        // otherwise it starts right away.
        if (movePath == null || movePath.Length == 0)
            isStarted = false;
        else if (hideBehindObject == null)
            isStarted = true;

        //--- Init Assel controller.
        controller = new GameObject("AsselController");
        // The tag and child placement identify the collider that SplatAssel compares against the
        // raycast hit.
        controller.gameObject.tag = "Controller";
        controller.transform.parent = transform;
        controller.transform.position = new Vector3(0.0f, 0.0f, -2.0f);
        SphereCollider controllerCollider = controller.AddComponent("SphereCollider") as SphereCollider;
        if (controllerCollider != null)
        {
            controllerCollider.isTrigger = true;
            controllerCollider.radius = controlColliderRadius;
            controllerCollider.center = transform.position;
        }

        // Achievement progress is only recorded when a GameCenterManager-tagged object exists;
        // that object must carry an AchievementBehavior.
        GameObject achievementObj = GameObject.FindGameObjectWithTag("GameCenterManager");
        if (achievementObj != null)
            achievementSystem = achievementObj.GetComponent<AchievementBehavior>().achievementSystem;
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead)
            return;

        // Movement happens only after start and once the idle deadline has passed; otherwise the
        // walk animation is stopped below.
        if (isStarted && idleTimer < Time.time)
        {
            if (sprite != null && sprite.isPlaying() == false)
                sprite.Play("AsseloffWalkAnimation");
            //--- Init variables.
            Vector2 wayPoint = movePath[currentWayPoint];
            // The target is rebuilt each frame from the waypoint plus the stored offset, keeping
            // the object's own z so only x and y distance matter.
            Vector3 currentWayPointPos = new Vector3(wayPoint.x + currentWayPointRadiusX, wayPoint.y + currentWayPointRadiusY, transform.position.z);
            Vector3 dirVector = currentWayPointPos - transform.position;
            dirVector.Normalize();

            //--- Calculate position.
            if (HasReachedPosition())
            {
                SetNextWaypoint();
            }
            else
            {
                // Each frame moves moveSpeed * deltaTime units; for example, 0.5 * 0.02 s gives
                // 0.01 units.
                transform.position = transform.position + dirVector * Time.deltaTime * moveSpeed;
            }
        }
        else if (sprite != null)
        {
            sprite.Stop();
        }

        // Taps are checked while moving or when no hide object exists, so a hidden object that has
        // not yet started cannot be hit.
        if (isStarted || hideBehindObject == null)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = GetBestTouch();
                    TouchPhase phase = touch.phase;
                    // Only the frame in which a touch begins counts; the return just ends Update,
                    // which has nothing after this.
                    if (phase != TouchPhase.Began)
                    {
                        return;
                    }
                    else
                    {
                        SplatAssel(touch.position);
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0))
                SplatAssel(Input.mousePosition);
        }
    }

    /// <summary>
    /// Gets the best touch.
    /// </summary>
    /// <returns>
    /// The closest touch to the Assel.
    /// </returns>
    private Touch GetBestTouch()
    {
        // Starts with the first touch and replaces it with any later touch whose projected world
        // point lies closer to this object.
        Touch touch = Input.GetTouch(0);

        if (Input.touchCount > 1)
        {
            //--- Init on first touch.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
            float dis = Vector3.Distance(transform.position, worldPos);

            //--- Find closest touch.
            for (int i = 1; i < Input.touchCount; i++)
            {
                Touch tmpTouch = Input.GetTouch(i);
                worldPos = Camera.main.ScreenToWorldPoint(tmpTouch.position);
                float tmpDis = Vector3.Distance(transform.position, worldPos);

                if (tmpDis < dis)
                {
                    touch = tmpTouch;
                    dis = tmpDis;
                }
            }
        }

        return touch;
    }

    /// <summary>
    /// Splats the Assel if the touch/mouse position hits its controller.
    /// </summary>
    /// <param name="position">Position.</param>
    private void SplatAssel(Vector3 position)
    {
        // Taps are ignored while time is scaled to 0.1 or less, as when the game is paused.
        if (Time.timeScale > 0.1f)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(position);
            // Only the first collider along the ray counts, so anything in front of the controller
            // blocks the splat.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject == controller)
                {
                    // Setting isDead stops all further movement and tap checks in Update, and
                    // removing the controller lets later rays pass through.
                    isDead = true;
                    Destroy(controller);
                    if (sprite != null)
                        sprite.Play("Asseloff_Splat_Animation");
                    if (audio != null)
                        audio.Play();
                    if (achievementSystem != null)
                        achievementSystem.AddAchievementProgressElement(Achievement.CRUSH);
                }
            }

        }
    }

    /// <summary>
    /// Kills the object without a tap, with the same effects as SplatAssel but no raycast and no
    /// achievement progress; it also disables this object's own collider.
    /// </summary>
    public void AutoSplatAssel()
    {
        isDead = true;
        Destroy(controller);
        collider.enabled = false;
        if (sprite != null)
            sprite.Play("Asseloff_Splat_Animation");
        if (audio != null)
            audio.Play();
    }

    /// <summary>
    /// Arrival means being within 0.01 units of the offset waypoint; this fixed threshold does not
    /// scale with moveSpeed.
    /// </summary>
    public bool HasReachedPosition()
    {
        Vector2 wayPoint = movePath[currentWayPoint];
        Vector3 currentWayPointPos = new Vector3(wayPoint.x + currentWayPointRadiusX, wayPoint.y + currentWayPointRadiusY, transform.position.z);

        if (Vector3.Distance(transform.position, currentWayPointPos) < 0.01f)
            return true;

        return false;
    }

    /// <summary>
    /// Snaps exactly onto the reached waypoint before advancing, so leftover distance does not
    /// carry into the next leg.
    /// </summary>
    public void SetNextWaypoint()
    {
        //--- Init variables.
        Vector2 wayPoint = movePath[currentWayPoint];
        Vector3 currentWayPointPos = new Vector3(wayPoint.x + currentWayPointRadiusX, wayPoint.y + currentWayPointRadiusY, transform.position.z);
        transform.position = currentWayPointPos;
        currentWayPoint++;

        //--- Are we done?
        if (currentWayPoint >= movePath.Length)
        {
            if (moveOnlyOnce)
            {
                // The loop ends here; SetRotation must not run past the last waypoint.
                Destroy(gameObject);
                return;
            }
            else
            {
                currentWayPoint = 0;
                // If either idle bound is 0 or less, the loop continues from the last waypoint
                // straight toward the first, with no pause or teleport.
                if (idleSecondsMin > 0f && idleSecondsMax > 0f)
                {
                    // A restart teleports back to the start point, gives a new uniform scale
                    // between scaleMin and scaleMax, then waits a fresh idle pause.
                    transform.position = savedStartPoint;
                    float scale = UnityEngine.Random.Range(scaleMin, scaleMax);
                    transform.localScale = new Vector3(scale, scale, 1f);
                    idleTimer = Time.time + UnityEngine.Random.Range(idleSecondsMin, idleSecondsMax);
                }
            }
        }
        SetRotation();
    }

    /// <summary>
    /// Picks a new random offset for the current waypoint and turns the object so its local up axis
    /// points at that target.
    /// </summary>
    private void SetRotation()
    {
        if (movePath == null || movePath.Length == 0)
            return;
        if (maxWaypointRadius > 0f)
        {
            currentWayPointRadiusX = UnityEngine.Random.Range(maxWaypointRadius * -1, maxWaypointRadius);
            currentWayPointRadiusY = UnityEngine.Random.Range(maxWaypointRadius * -1, maxWaypointRadius);
        }
        Vector2 wayPoint = movePath[currentWayPoint];
        Vector3 currentWayPointPos = new Vector3(wayPoint.x + currentWayPointRadiusX, wayPoint.y + currentWayPointRadiusY, transform.position.z);
        Vector3 dirVector = currentWayPointPos - transform.position;
        dirVector.Normalize();

        //--- Calculate angle.
        if (currentWayPointPos.x > transform.position.x)
        {
            // Vector3.Angle returns 0 to 180 without a sign, so the side picks the direction: a
            // target straight right gives angle 90 and z 270, and a target straight left gives z
            // 90.
            transform.eulerAngles = new Vector3(0.0f, 0.0f, 360.0f - Vector3.Angle(Vector3.up, dirVector));
        }
        else
        {
            transform.eulerAngles = new Vector3(0.0f, 0.0f, Vector3.Angle(Vector3.up, dirVector));
        }
    }

    /// <summary>
    /// Raises the trigger exit event of the hide behind object.
    /// </summary>
    /// <param name="other">The collider that was left.</param>
    void OnTriggerExit(Collider other)
    {
        // Starts movement once this object's collider leaves the hide object's collider; it does
        // nothing after death.
        if (isDead == false && hideBehindObject != null && other.transform == hideBehindObject)
        {
            isStarted = true;
        }
    }
}
