/*
 * Drives a rat enemy that walks left or right, turns at obstacles and at set x positions, and
 * charges a player it sees along its line. FixedUpdate does the work each physics step: it checks
 * for a kill and runs the sight raycasts, then either counts down an idle pause or moves the
 * rigidbody along direction, and finally tests waypoints and a random idle roll. IdleAnimation and
 * SneakingAnimation pair each animation with pausing or playing the sneaking sound, and Update
 * pauses that sound while time is stopped. DeathRat turns the rat into a falling body that
 * FixedUpdate removes once it is far enough back.
 */
using UnityEngine;

public class RatScript : MonoBehaviour {

    #region Public variables

    public float moveSpeed = 0.5f;
    public float aggroSpeed = 3f;
    public float aggroTargetRange;
    public int onCollisionIdleFrames = 90;
    public bool canKillStretchingPlayer;
    public int randomIdlePercentage;
    public int randomIdleFrames = 60;
    public float[] wayPointsX;

    public AudioClip[] killingSounds;

    #endregion

    #region Private variables

    private tk2dAnimatedSprite animSprite;
    public Vector3 direction = Vector3.right;
    private bool isInAggroMode;
    /// <summary>
    /// Counts remaining FixedUpdate steps of an idle pause; the rat only moves while this is zero
    /// or below.
    /// </summary>
    private int currentIdleFrames = -1;
    /// <summary>
    /// Index of the waypoint that last turned the rat, so the same waypoint cannot turn it again
    /// while it is still within 0.1 of it; cleared once the rat is farther away.
    /// </summary>
    private int lastWayPoint = -1;

    private Vector3 startPoint;

    private readonly Color aggroRangeGizmoColor = new Color(1, 1, 0, 1);
    private readonly Color wayPointsColor = new Color(1, 0, 1, 1);
    private readonly Color collisionDetectionColor = new Color(1, 1, 1, 1);

    private Transform alarmGlow;

    private AudioSource sneakingRatSound;
    /// <summary>
    /// Tracks whether this script has the sneaking loop running, so Play and Pause are not repeated
    /// every call.
    /// </summary>
    private bool sneakingRatSoundPlaying;
    /// <summary>
    /// Set only when Update paused the loop for stopped time, so resuming does not restart a loop
    /// paused for idling.
    /// </summary>
    private bool sneakingWasPaused;

    private AchievementSystem achievementSystem;

    #endregion

    public void OnDrawGizmos()
    {
        if (aggroTargetRange > 0)
        {
            Gizmos.color = aggroRangeGizmoColor;
            Gizmos.DrawLine(transform.position, transform.position + Vector3.right * aggroTargetRange);
            Gizmos.DrawLine(transform.position, transform.position + Vector3.left * aggroTargetRange);
        }
        if (wayPointsX != null && wayPointsX.Length > 0)
        {
            Gizmos.color = wayPointsColor;
            // The start point never advances, so each line runs from the rat to one waypoint
            // rather than chaining them.
            Vector2 lastPoint = new Vector3(transform.position.x, transform.position.y - 0.1f, transform.position.z);
            foreach (float n in wayPointsX)
            {
                // Waypoints are drawn at the truncated x, for example 3.7 at 3, while FixedUpdate
                // compares against the exact value.
                int nInt = (int) n;
                Gizmos.DrawLine(lastPoint, new Vector3(nInt, transform.position.y - 0.1f, transform.position.z));
            }
        }

        Gizmos.color = collisionDetectionColor;
        Gizmos.DrawLine(transform.position, transform.position + direction * 0.3f);
        Vector3 edgeOfTheBox = new Vector3(direction.x, 0.5f, 0);
        edgeOfTheBox.Normalize();
        Gizmos.DrawLine(transform.position, transform.position + edgeOfTheBox * 0.4f);

        Vector3 secondRaycastStartingPoint = new Vector3(transform.position.x, transform.position.y - 0.1f, transform.position.z);
        Gizmos.DrawLine(secondRaycastStartingPoint, secondRaycastStartingPoint + direction * 0.3f);
    }


    private void Start()
    {
        startPoint = transform.position;
        animSprite = GetComponent<tk2dAnimatedSprite>();
        alarmGlow = transform.Find("Alarm_Glow");

        if (aggroTargetRange > 0 && alarmGlow != null)
        {
            // The glow marks rats that can charge, so it is only switched on when a sight range is
            // set.
            alarmGlow.GetComponent<GlowEffect>().enabled = true;
            alarmGlow.GetComponent<MeshRenderer>().enabled = true;
        }
        sneakingRatSound = GetComponent<AudioSource>();
        GameObject gameCenterManager = GameObject.FindGameObjectWithTag("GameCenterManager");
        if (gameCenterManager != null)
        {
            // achievementSystem may stay null here, and each later use checks it first.
            achievementSystem = gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
        }

        if (moveSpeed <= 0)
        {
            IdleAnimation();
        }
        else
        {
            SneakingAnimation();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // A trigger collider on the player only kills when canKillStretchingPlayer is set; any
            // solid player collider always does.
            if (canKillStretchingPlayer || collision.collider.isTrigger == false)
            {
                if (achievementSystem != null)
                {
                    achievementSystem.AddAchievementProgressElement(Achievement.FOOD);
                }
                collision.transform.GetComponent<PlayerControlScript>().Death(DeathTypes.Spike);
                return;
            }
        }

        // Three 0.3 rays probe ahead: forward from the centre, forward from 0.1 lower, and forward
        // and upward. Any hit turns the rat, so contacts that are not ahead, such as the floor,
        // leave it walking.
        RaycastHit hit;
        Ray ray = new Ray(transform.position, direction);

        if (Physics.Raycast(ray, out hit, 0.3f))
        {
            OnCollisionHit();
            return;
        }

        Vector3 secondRaycastStartingPoit = new Vector3(transform.position.x, transform.position.y - 0.1f, transform.position.z);
        ray = new Ray(secondRaycastStartingPoit, direction);
        if (Physics.Raycast(ray, out hit, 0.3f))
        {
            OnCollisionHit();
            return;
        }

        Vector3 thirdRaycastDirection = new Vector3(direction.x, 0.5f, 0);
        ray = new Ray(transform.position, thirdRaycastDirection);
        if (Physics.Raycast(ray, out hit, 0.3f))
        {
            OnCollisionHit();
            return;
        }
    }

    private void OnCollisionHit()
    {
        SwitchDirection();
        // With zero idle frames the rat turns and keeps walking at once.
        if (onCollisionIdleFrames > 0)
        {
            IdleAnimation();
            currentIdleFrames = onCollisionIdleFrames;
        }
    }

    private void Update()
    {
        // Pauses the loop while time is stopped and resumes it afterwards only if this block
        // paused it.
        if (Time.timeScale <= 0)
        {
            if (sneakingRatSound != null && sneakingRatSoundPlaying)
            {
                sneakingRatSound.Pause();
                sneakingRatSoundPlaying = false;
                sneakingWasPaused = true;
            } // Else no action.
        } else
        if (Time.timeScale > 0 && sneakingWasPaused)
        {
            if (sneakingRatSound != null && !sneakingRatSoundPlaying)
            {
                sneakingRatSound.Play();
                sneakingRatSoundPlaying = true;
            }
            sneakingWasPaused = false;
        }
    }

    private void FixedUpdate()
    {
        // A killed rat falls with gravity and is pushed toward negative z; once it passes z = -10
        // it is removed. It no longer kills, charges or turns.
        if (gameObject.tag == "DeathEnemy" && transform.position.z < -10)
        {
            Destroy(transform.gameObject);
        }
        if (gameObject.tag == "DeathEnemy")
        {
            return;
        }

        // Runs before movement so a stretching player directly ahead is caught even during an idle
        // pause.
        KillStretchingPlayer();

        if (aggroTargetRange > 0)
        {
            bool wasInAggroMode = isInAggroMode;
            RayCastForPlayer();

            // A stationary guard that loses sight of the player drops back to its idle animation;
            // a patrolling rat just returns to moveSpeed.
            if (wasInAggroMode && isInAggroMode == false && moveSpeed <= 0)
            {
                IdleAnimation();
            }
        }

        // An idle pause outranks charging and patrolling; when the count reaches zero the sneaking
        // animation restarts and movement resumes on the next step.
        if (currentIdleFrames > 0)
        {
            currentIdleFrames--;
            if (currentIdleFrames == 0)
            {
                SneakingAnimation();
            }
        }
        else if (isInAggroMode)
        {
            // Inside FixedUpdate Time.deltaTime is the fixed step, so for example aggroSpeed 3
            // with a 0.02 step moves 0.06 units per step.
            transform.rigidbody.MovePosition(transform.position + direction * Time.deltaTime * aggroSpeed);
        }
        else if (moveSpeed > 0)
        {
            transform.rigidbody.MovePosition(transform.position + direction * Time.deltaTime * moveSpeed);
        }

        if (moveSpeed > 0 && wayPointsX != null && wayPointsX.Length > 0)
        {
            if (lastWayPoint >= 0 && Mathf.Abs(transform.position.x - wayPointsX[lastWayPoint]) >= 0.1f)
            {
                lastWayPoint = -1;
            }
            // Example: with a waypoint at x = 5, a rat reaching 4.95 turns and records it; while
            // it stays within 0.1 of 5 that waypoint is skipped.
            for (int i = 0; i < wayPointsX.Length; i++)
            {
                if (lastWayPoint < 0 || lastWayPoint != i)
                {
                    if (Mathf.Abs(transform.position.x - wayPointsX[i]) < 0.1f)
                    {
                        SwitchDirection();
                        if (onCollisionIdleFrames > 0)
                        {
                            IdleAnimation();
                            currentIdleFrames = onCollisionIdleFrames;
                        }
                        lastWayPoint = i;
                        // Returning here also skips the random idle roll for this step.
                        return;
                    }
                }
            }
        }

        if (moveSpeed > 0 && !isInAggroMode && randomIdlePercentage > 0 && randomIdleFrames > 0)
        { // We throw a dice on when the idle mode would change for the way this is calculated.
            // It executes possibly 2 times per second. (Behaviour might vary on FPS amount.)
            if (Time.frameCount % 30 == 0) {
                // Random.Range gives 0 to 99, so randomIdlePercentage 25 idles on about a quarter
                // of rolls and 100 or more on every roll. A roll during a pause restarts the
                // count.
                int dice = Random.Range(0, 100);
                if (dice < randomIdlePercentage)
                {
                    IdleAnimation();
                    currentIdleFrames = randomIdleFrames;
                }
            }
        }
    }

    /// <summary>
    /// Covers the player's trigger collider, which OnCollisionEnter only kills through when
    /// canKillStretchingPlayer is set; the ray reaches just 0.1 ahead.
    /// </summary>
    private void KillStretchingPlayer()
    {
        if (canKillStretchingPlayer)
        {
            RaycastHit hit;
            Ray ray = new Ray(transform.position, direction);

            if (Physics.Raycast(ray, out hit, 0.1f))
            {
                if (hit.transform.gameObject.tag == "Player" && hit.collider.isTrigger)
                {
                    if (achievementSystem != null)
                    {
                        achievementSystem.AddAchievementProgressElement(Achievement.FOOD);
                    }
                    hit.transform.GetComponent<PlayerControlScript>().Death(DeathTypes.Spike);
                }
            }
        }
    }

    private void SwitchDirection()
    {
        // Any direction other than right becomes right; the x scale is negated to mirror the
        // sprite.
        direction = direction == Vector3.right ? Vector3.left : Vector3.right;
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    public void DeathRat()
    {
        moveSpeed = 0;
        // The new tag makes FixedUpdate skip all behaviour, and the trigger collider below lets
        // the body fall through the level.
        gameObject.tag = "DeathEnemy";
        animSprite.Stop();

        collider.isTrigger = true;
        transform.rigidbody.isKinematic = false;
        transform.rigidbody.useGravity = true;
        transform.rigidbody.velocity = Vector3.zero;
        // Facing right gives a force of (-50, 50, -100): backward, up and toward negative z, which
        // carries it past the z = -10 removal point.
        transform.rigidbody.AddForce(new Vector3(direction.x * -0.5f, 0.5f, -1) * 100);
        // Should flip the rat upside down.
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * -1, transform.localScale.z);

        if (sneakingRatSound != null && sneakingRatSoundPlaying)
        {
            sneakingRatSound.Stop();
            sneakingRatSoundPlaying = false;
        }

        if (sneakingRatSound != null && killingSounds != null && killingSounds.Length > 0)
        {
            // The integer form of Random.Range excludes its upper bound, so any index from 0 to
            // Length - 1 can be chosen.
            int randomElement = Random.Range(0, killingSounds.Length);
            sneakingRatSound.PlayOneShot(killingSounds[randomElement]);
        }
        if (achievementSystem != null)
        {
            achievementSystem.AddAchievementProgressElement(Achievement.RATKILLER);
        }
    }

    public void RespawnRat()
    {
        transform.position = startPoint;
        // The rat waits out an idle pause at its start point before walking again.
        if (onCollisionIdleFrames > 0)
        {
            IdleAnimation();
            currentIdleFrames = onCollisionIdleFrames;
        }
    }

    public void RayCastForPlayer()
    {
        RaycastHit hit;
        Ray ray = new Ray(transform.position, direction);

        // Raycast stops at the first collider, so anything between the rat and the player blocks
        // sight.
        if (Physics.Raycast(ray, out hit, aggroTargetRange))
        {
            if (hit.transform.gameObject.tag == "Player")
            {
                // Either wakes a stationary rat or cuts an idle pause short; zeroing the count
                // lets FixedUpdate move it this same step.
                if (isInAggroMode == false && moveSpeed <= 0 || currentIdleFrames > 0)
                {
                    SneakingAnimation();
                    currentIdleFrames = 0;
                }
                isInAggroMode = true;
                return;
            }
        }

        // A player seen behind makes the rat turn to face it before charging.
        Vector3 otherDirection = direction == Vector3.right ? Vector3.left : Vector3.right;
        ray = new Ray(transform.position, otherDirection);

        if (Physics.Raycast(ray, out hit, aggroTargetRange))
        {
            if (hit.transform.gameObject.tag == "Player")
            {
                SwitchDirection();
                if (isInAggroMode == false && moveSpeed <= 0 || currentIdleFrames > 0)
                {
                    SneakingAnimation();
                    currentIdleFrames = 0;
                }
                isInAggroMode = true;
                return;
            }
        }

        isInAggroMode = false;
        
    }

    private void IdleAnimation()
    {
        animSprite.Play("RatIdle");

        if (sneakingRatSound != null && sneakingRatSoundPlaying)
        {
            sneakingRatSound.Pause();
            sneakingRatSoundPlaying = false;
        }
    }

    private void SneakingAnimation()
    {
        animSprite.Play("RatSneaking");

        if (sneakingRatSound != null && !sneakingRatSoundPlaying)
        {
            sneakingRatSound.Play();
            sneakingRatSoundPlaying = true;
        }
    }
}
