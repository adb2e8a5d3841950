/*
 * Lets the player aim a trampoline by pressing on it and dragging, using touch on Android and
 * iPhone and the mouse elsewhere. Start builds a child object with a trigger sphere collider, and
 * a press only counts when a camera ray hits that object. A small state machine goes from Idle to
 * Activated on the press and to Dragged on movement, which rotates the trampoline and updates its
 * trigger script, then back to Idle on release. While pressed, an optional touch effect follows
 * the input and the glow sprite is hidden, and release restores both.
 */
using UnityEngine;

public class TrampolinControlScript : MonoBehaviour {
    public float controlColliderRadius = 0.3f;

    // Button Object
    public tk2dAnimatedSprite button;
    // Prefab Controller for Input
    private GameObject controller;
    // State
    private TrampolinState trampolinState;
    private Vector3 dragPosStart;
    private Vector3 dragPosEnd;
    private S2TrampolinTriggerScript trampolinTriggerScript;
    private TouchFx touchFx;
    private GlowEffect glow;

    // Use this for initialization
    void Start () {
        trampolinTriggerScript = GetComponentInChildren<S2TrampolinTriggerScript>();
        GameObject touchFxObj = GameObject.FindGameObjectWithTag("TouchFx");
        if (touchFxObj != null)
        {
            touchFx = touchFxObj.GetComponentInChildren<TouchFx>();
            // The glow is looked up only when a TouchFx object exists, because it is only toggled
            // together with the touch effect.
            glow = GetComponentInChildren<GlowEffect>();
        }

        // This child is the hit target for the raycast in ActivateTrampolin, and its radius comes
        // from controlColliderRadius.
        controller = new GameObject("TrampolinController");
        controller.gameObject.tag = "Controller";
        controller.transform.parent = transform;
        controller.transform.position = new Vector3(0f, 0f, -2f); // Z for Collider
        SphereCollider collider = controller.AddComponent("SphereCollider") as SphereCollider;
        if (collider != null)
        {
            collider.isTrigger = true;
            collider.radius = controlColliderRadius;
            collider.center = transform.position;
        }
    }
	
    /// <summary>
    /// Among all current touches, returns the one whose world point lies nearest the trampoline, so
    /// other fingers do not drive it; with a single touch it returns that touch. The caller checks
    /// that touchCount is above zero first.
    /// </summary>
    private Touch GetBestTouch()
    {
        // Get amount of touches
        // Find closest Touch
        Touch bestTouch = Input.GetTouch(0);
        if (Input.touchCount > 1)
        {
            Vector3 worldAimTarget = Camera.main.ScreenToWorldPoint(bestTouch.position);
            float distanceToTrampolin = Vector3.Distance(transform.position, worldAimTarget);
            // The loop starts at 1 because touch 0 is the starting best, and on a tie the earlier
            // touch is kept.
            for (int i = 1; i < Input.touchCount; i++)
            {
                Touch tempTouch = Input.GetTouch(i);
                worldAimTarget = Camera.main.ScreenToWorldPoint(tempTouch.position);
                float tempDistance = Vector3.Distance(transform.position, worldAimTarget);
                if (tempDistance < distanceToTrampolin)
                {
                    bestTouch = tempTouch;
                    distanceToTrampolin = tempDistance;
                }
            }
        }

        return bestTouch;
    }

	// Receive Player Input
	void Update () {
	    // Touch Controls Android
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On these platforms only touch input is read, and every other platform uses the mouse
            // branch below.
            if (Input.touchCount > 0)
            {
                Touch touch = GetBestTouch();
                // Only the chosen touch's phase is read each frame; Canceled is handled like
                // Ended, so an interrupted touch still returns the state to Idle.
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // Is not In-Use, use!
                        if (trampolinState == TrampolinState.Idle)
                        {
                            ActivateTrampolin(touch.position);
                        }
                        break;
                    case TouchPhase.Moved:
                        if (trampolinState == TrampolinState.Activated || trampolinState == TrampolinState.Dragged)
                        {
                            DragTrampolin(touch.position);
                        }
                        break;
                    case TouchPhase.Canceled:
                    case TouchPhase.Ended:
                        if (trampolinState == TrampolinState.Activated || trampolinState == TrampolinState.Dragged)
                        {
                            ReleaseTrampolin();
                        }
                        break;
                }
            }
        }
        else // Mouse Controls Windows
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (trampolinState == TrampolinState.Idle)
                {
                    ActivateTrampolin(Input.mousePosition);
                }
            }
            // The drag runs every frame while pressed, not only on movement, and also in the frame
            // of the press itself; a click that starts and ends in one frame therefore still
            // finishes in Idle.
            if (trampolinState == TrampolinState.Activated || trampolinState == TrampolinState.Dragged)
            {
                DragTrampolin(Input.mousePosition);
            }
            if (Input.GetMouseButtonUp(0))
            {
                if (trampolinState == TrampolinState.Activated || trampolinState == TrampolinState.Dragged)
                {
                    ReleaseTrampolin();
                }
            }
        }
	}
    
    private void ActivateTrampolin(Vector3 position) {
        // Presses are ignored while the time scale is at or below 0.1.
        if (Time.timeScale > 0.10f)
        {
            //  Ray the Ray to determine clicks
            RaycastHit hit;
            Ray rayCast = Camera.main.ScreenPointToRay(position);
            if (Physics.Raycast(rayCast, out hit))
            {
                // Only a hit on this trampoline's own controller activates it, and hits on any
                // other collider, including other trampolines' controllers, are ignored.
                if (hit.collider.gameObject == controller)
                {
                    // Set DragPos Start & End
                    dragPosStart = Camera.main.ScreenToWorldPoint(position);
                    // Start and end begin equal, so no rotation happens until the drag passes the
                    // 0.1 threshold in RotateTrampolin.
                    dragPosEnd = Camera.main.ScreenToWorldPoint(position);
                    // Activate Sprite
                    if (button != null)
                    {
						if (trampolinState == TrampolinState.Idle)
						{
							button.Play("ButtonOn");
						}
                    }
                    // The glow is hidden only when the touch effect is in use, and
                    // ReleaseTrampolin checks the same condition before showing it again.
                    if (touchFx != null && touchFx.UseTouchFx())
                    {
                        touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
                        touchFx.SetActivated(true);
                        if (glow != null)
                        {
                            glow.GetComponent<MeshRenderer>().enabled = false;
                        }
                    }
                    // Set State to activated
                    trampolinState = TrampolinState.Activated;
                }
            }
        }
    }
    
    private void DragTrampolin(Vector3 position) {
        dragPosEnd = Camera.main.ScreenToWorldPoint(position);
        trampolinState = TrampolinState.Dragged;
        RotateTrampolin();
        if (trampolinTriggerScript != null)
        {
            // This runs after RotateTrampolin, so the new rotation is already applied when it is
            // called.
            trampolinTriggerScript.SavePosition(); // Update Trigger Position
        }
        if (touchFx != null)
        {
            touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
        }
    }
    
    private void RotateTrampolin() {
        // Rotate the Trampolin to fit your input
        Vector2 magnitudeVec = dragPosStart - dragPosEnd;
        // Drags shorter than 0.1 world units leave the rotation unchanged, which also avoids
        // taking an angle from a near-zero vector.
        if (magnitudeVec.magnitude > 0.1f)
        {
            float angle = Vector3.Angle(Vector3.up, magnitudeVec);
            // Vector3.Angle only gives 0 to 180 degrees, so a drag ending left of the press is
            // mirrored to 360 minus the angle. For example, a press at (0,0) dragged to (-1,0)
            // gives vector (1,0) and angle 90, mirrored to 270, which turns up toward +x. Dragged
            // to (1,0), it stays at 90 and turns up toward -x.
            if (dragPosStart.x > dragPosEnd.x)
            {
                angle = 360.0f - angle;
            }
            transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
        }
    }

    private void ReleaseTrampolin() {
        // Player stopped using the Controls
        // Deactivate Button & Idle
        if(button != null && trampolinState != TrampolinState.Idle) {
            button.Play("ButtonOff");
        }
        if (touchFx != null && touchFx.UseTouchFx())
        {
            touchFx.SetActivated(false);
            if (glow != null)
            {
                glow.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        // The state always returns to Idle here, so the next press can activate the trampoline
        // again.
        trampolinState = TrampolinState.Idle;
    }

    // Enumeration of States of the Trampolin
    private enum TrampolinState
    {
        Idle,
        Activated,
        Dragged,
        Released
    }
}
