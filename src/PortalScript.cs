/*
 * Teleports objects tagged GravBox or Player that enter its trigger to the x and y of the twin
 * portal, optionally zeroing their velocity, moving the camera and counting a CROSSER achievement
 * step for the player. While inside, the object carries a temporary tag, PortalGravBox or
 * PortalPlayer, that the twin's trigger does not match, and OnTriggerExit turns it back. A click
 * or resting touch on the portal itself moves the camera to the twin and starts a short input
 * timeout on both portals.
 */
using UnityEngine;

class PortalScript : MonoBehaviour
{
    /// <summary>
    /// Counted in Update frames, so the real delay follows the frame rate: at 60 frames per second
    /// it is about 0.2 s.
    /// </summary>
    private const int FRAMES_CLICK_TIMEOUT = 12; //FPS
    public Transform twin;
    public bool resetVelocity;

    private CameraMoveScript cameraMoveScript;
    private PortalFx portalFx;
    private int frameCounter;
    private PlayerControlScript playerControlScript;
    private AchievementSystem achievementSystem;

    private void Start()
    {
        GameObject gameCameraObject = GameObject.FindGameObjectWithTag("MainCamera");

        if (gameCameraObject != null)
        {
            this.cameraMoveScript = gameCameraObject.GetComponent<CameraMoveScript>();
        }

        // The player is found by object name and used only if it is also tagged Player.
        GameObject playerObject = GameObject.Find("Body");

        if (playerObject != null && playerObject.tag == "Player")
        {
            this.playerControlScript = playerObject.GetComponent<PlayerControlScript>();
        }

        GameObject gameCenterManager = GameObject.FindGameObjectWithTag("GameCenterManager");

        if (gameCenterManager != null)
        {
            this.achievementSystem = gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
        }

        this.portalFx = this.transform.parent.GetComponent<PortalFx>();
    }

    private void Update()
    {
        if (this.frameCounter > 0)
        {
            this.frameCounter--;
        }
        else
        {
            // While the player script reports a touch on the player, portal clicks are ignored.
            if (this.playerControlScript == null || !this.playerControlScript.IsTouchOnPlayer())
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch fingerOne = Input.GetTouch(i);
                        switch (fingerOne.phase)
                        {
                            // Stationary is reported every frame a finger rests, so one held touch
                            // would keep firing; the click timeout set in UsePortal suppresses
                            // that.
                            case TouchPhase.Stationary:
                                this.UsePortal(fingerOne.position);
                                break;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    this.UsePortal(Input.mousePosition);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "GravBox" && other.rigidbody != null)
        {
            // Only x and y come from the twin; the object keeps its own z.
            Vector3 portalPos = new Vector3(this.twin.position.x, this.twin.position.y, other.transform.position.z);

            if (this.cameraMoveScript != null && this.portalFx != null && this.portalFx.GetAutoMoveCamera())
            {
                this.cameraMoveScript.SetCameraPosition(portalPos);
            }

            if (other.rigidbody != null && this.resetVelocity)
            {
                other.rigidbody.velocity = Vector3.zero;
            }
            other.gameObject.tag = "PortalGravBox";
            other.transform.position = portalPos;
        }

        // Trigger colliders on the player are ignored so only its solid body teleports.
        if (other.gameObject.tag == "Player" && !other.collider.isTrigger)
        {
            Vector3 portalPos = new Vector3(this.twin.position.x, this.twin.position.y, other.transform.position.z);

            if (this.cameraMoveScript != null && this.portalFx != null && this.portalFx.GetAutoMoveCamera())
            {
                this.cameraMoveScript.SetCameraPosition(portalPos);
            }

            if (other.rigidbody != null && this.resetVelocity)
            {
                other.rigidbody.velocity = Vector3.zero;
            }
            other.gameObject.tag = "PortalPlayer";
            other.transform.position = portalPos;

            // Achievement CROSSER
            if (achievementSystem != null)
            {
                this.achievementSystem.AddAchievementProgressElement(Achievement.CROSSER);
            }
        }

        // Runs on every trigger entry, whatever its tag.
        if (this.portalFx != null)
        {
            this.portalFx.RotateFaster();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "PortalPlayer")
        {
            other.gameObject.tag = "Player";
        }

        if (other.gameObject.tag == "PortalGravBox")
        {
            other.gameObject.tag = "GravBox";
        }

        if (this.portalFx != null)
        {
            this.portalFx.RotateFaster();
        }
    }

    private void UsePortal(Vector3 position)
    {
        // Input is ignored while time is paused or nearly so.
        if (Time.timeScale > 0.1f && this.cameraMoveScript != null)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(position);

            // Only the nearest hit counts, so anything in front of the portal blocks the click.
            if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == this.gameObject)
            {
                this.SetFramesClickTimeOut();
                // The twin gets the timeout too, so the same touch does not hit it after the
                // camera jumps there; the twin must carry a PortalScript.
                this.twin.GetComponent<PortalScript>().SetFramesClickTimeOut();
                this.cameraMoveScript.SetPortalCameraPosition(this.twin.position);
            }
        }
    }

    public void SetFramesClickTimeOut()
    {
        this.frameCounter = FRAMES_CLICK_TIMEOUT;
    }
}
