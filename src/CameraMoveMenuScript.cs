/*
 * Lets the player scroll a menu camera horizontally by dragging with the mouse or a single touch,
 * clamped between minX and a platform-adjusted maximum. A small state machine (Locked, Activated,
 * Dragged) decides whether input starts, moves or ends a drag. When the drag ends, the camera
 * either coasts for a fixed number of frames toward a computed position, or, with trigger targets
 * enabled, creeps in the drag direction until a forward raycast hits an object whose name contains
 * "_Trigger" and then eases onto that object's x. Update handles that easing first, then input,
 * then the coasting.
 */
using UnityEngine;

public class CameraMoveMenuScript : MonoBehaviour
{
	public float cameraSpeed = 10.0f; // Kamerageschwindigkeit
	public float cameraSwitchTargetSpeed = 4.5f; // Kamerageschwindigkeit in Richtung Target
	public float smoothOutSpeed = 3.0f; // Ausrollgeschwindigkeit
	/// <summary>
	/// Used only when useTriggerTargets is off; ReleaseCamera copies it into
	/// currentSmoothOutFrames.
	/// </summary>
	public int smoothOutFrames = 45; // Wieviele Schritte rollt die Kamera aus
	public float minX; // Wie weit nach links kann er
	public float maxX; // Wie weit nach rechts kann er
	/// <summary>
	/// Subtracted from maxX in Start on Android only.
	/// </summary>
	public float androidMaxXOffset; // For some strange reason android shows two pixels of black
	public bool useTriggerTargets; // gives the possibility to enable targets for the camera
	
	private Vector3 startDragPosition;
	private int touchFingerId;
	private CameraState cameraState = CameraState.Locked;
	
	/// <summary>
	/// Holds two kinds of value: a unit direction (±1 on x) in trigger mode, or an absolute target
	/// position in free mode. It is never reset to zero after the first release.
	/// </summary>
	private Vector3 smoothOutDirection = Vector3.zero;
	
	private readonly Color cameraMoveAreaDisplayColor = new Color(1, 0, 0, 0.5f);

	private Transform lastHit;
	/// <summary>
	/// Positive values count down free-mode coasting frames, -1 starts trigger searching, and 0
	/// (set by CheckTrigger) stops both.
	/// </summary>
	private int currentSmoothOutFrames;
	private float theRealMaxX; // Substracting of the two pixels of the android devices
	/// <summary>
	/// While true, Update eases the camera toward lastHit's x, and the coasting block is skipped.
	/// </summary>
	private bool lerpBack;
	
	void OnDrawGizmos () 
	{
		// Draws the allowed x range; before Start runs theRealMaxX is still 0, so in edit mode the
		// line ends at x = 0.
		Gizmos.DrawLine (new Vector3 (minX, transform.position.y, 0), new Vector3 (theRealMaxX, transform.position.y, 0));
	}
	
	void Start ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			theRealMaxX = maxX - androidMaxXOffset;	
		} else {
			theRealMaxX = maxX;
		}

		// Snaps to a trigger immediately if the camera starts in front of one.
		CheckTrigger ();
	}
	
	void Update ()
	{
		if (lerpBack == true) {
			Vector3 tmpos = new Vector3(lastHit.position.x, transform.position.y, transform.position.z);
			// The 0.01 threshold ends the lerp, which would otherwise only approach the target
			// without reaching it.
			if (Vector3.Distance(transform.position, tmpos) > 0.01f) {
				transform.position = Vector3.Lerp(transform.position, tmpos, Time.deltaTime * smoothOutSpeed);
			} else {
				transform.position = tmpos;
				lerpBack = false;
			}
		}

		CameraControl ();
		
		// Wird die Kamera losgelassen rollt sie noch eine kurze Zeit aus
		if (lerpBack == false && cameraState == CameraState.Locked && smoothOutDirection != Vector3.zero) {

			// Searching for a trigger: lerping toward position + direction moves deltaTime ×
			// cameraSwitchTargetSpeed units per frame, e.g. about 0.075 at 60 fps with 4.5, until
			// CheckTrigger hits.
			if (useTriggerTargets == true && currentSmoothOutFrames < 0) {
				if (CheckTrigger () == false) {
					transform.position = Vector3.Lerp (transform.position, transform.position + smoothOutDirection, Time.deltaTime * cameraSwitchTargetSpeed);
					CheckPosition ();
				}
			} else if (currentSmoothOutFrames > 0) {
				// The target is fixed, so each frame covers a shrinking share of the remaining
				// distance until the frame count runs out.
				transform.position = Vector3.Lerp (transform.position, smoothOutDirection, Time.deltaTime * smoothOutSpeed);
				CheckPosition ();
				currentSmoothOutFrames--;
			}
		}
	}
	
	// Kamera Controlle
	private void CameraControl ()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer 
		    || Application.platform == RuntimePlatform.Android) {
			// Multi-touch frames are ignored entirely, so a second finger pauses dragging.
			if (Input.touchCount == 1) {
				TouchMoveCamera ();
			}
		} else {
			MouseMoveCamera ();
		}
	}
	
	private void MouseMoveCamera ()
	{
		// Wird die Maustaste runtergedrückt wird die Kamera aktiviert
		if (Input.GetMouseButtonDown (0) && cameraState == CameraState.Locked) {
			ActivateCamera (Input.mousePosition);
		}
		
		// Wird die Maustaste gehalten wird die Kamera verschoben
		if (Input.GetMouseButton (0)) {
			if (cameraState == CameraState.Activated || cameraState == CameraState.Dragged) {
				DragCamera (Input.mousePosition);
			}
		}
		
		// Wird die Maustaste losgelassen wird die Kamera schnell ausgerollt
		if (Input.GetMouseButtonUp (0)) {
			ReleaseCamera (Input.mousePosition);
		}
	}
	
	private void TouchMoveCamera ()
	{
		Touch touch = Input.GetTouch (0);
		switch (touch.phase) {
		case TouchPhase.Began:
			if (cameraState != CameraState.Locked) {
				return;	
			}
			touchFingerId = touch.fingerId;
			ActivateCamera (touch.position);
			break;
		case TouchPhase.Moved:
			// Only the finger that started the drag can move the camera.
			if (touch.fingerId != touchFingerId || (cameraState != CameraState.Activated && cameraState != CameraState.Dragged)) {
				return;	
			}
			DragCamera (touch.position);
			break;
		case TouchPhase.Canceled:
		case TouchPhase.Ended:
			touchFingerId = -1;
			ReleaseCamera (touch.position);
			break;
		}
	}
	
	private void ActivateCamera (Vector3 position)
	{
		lerpBack = false;
		startDragPosition = Camera.main.ScreenToWorldPoint (position);
		cameraState = CameraState.Activated;
	}
	
	private void DragCamera (Vector3 position)
	{
		Vector3 endDragPosition = Camera.main.ScreenToWorldPoint (position);
		
		// The camera moves opposite to the pointer's world offset from the drag start; e.g. camera
		// at 0, start 2, pointer 3 gives a target x of -1.
		float xMove = transform.position.x - (endDragPosition.x - startDragPosition.x);
		
		endDragPosition = new Vector3 (xMove, transform.position.y, transform.position.z);
		// Lerping with cameraSpeed smooths the drag instead of snapping to the target.
		transform.position = Vector3.Lerp (transform.position, endDragPosition, Time.deltaTime * cameraSpeed);
		
		CheckPosition ();
		
		cameraState = CameraState.Dragged;
	}
	
	private void ReleaseCamera (Vector3 position)
	{
		Vector3 endDragPosition = Camera.main.ScreenToWorldPoint (position);
		
		if (useTriggerTargets == true) {
			// Dragging right (end > start) sets a direction to the left, matching the opposite
			// motion used in DragCamera.
			if (startDragPosition.x < endDragPosition.x) {
				smoothOutDirection = new Vector3 (-1.0f, 0.0f, 0.0f);
			} else {
				smoothOutDirection = new Vector3 (1.0f, 0.0f, 0.0f);
			}
			
			// If a trigger is already in front, CheckTrigger starts the lerp back; otherwise -1
			// starts the search in Update.
			if (CheckTrigger () == false) {
				currentSmoothOutFrames = -1;
			}
		} else {
			// Free mode projects the drag offset scaled by smoothOutSpeed; e.g. camera 0, offset
			// 1, speed 3 gives a target x of -3.
			smoothOutDirection = new Vector3 (transform.position.x - (endDragPosition.x - startDragPosition.x) * smoothOutSpeed, transform.position.y, transform.position.z);
			currentSmoothOutFrames = smoothOutFrames;
		}
		
		cameraState = CameraState.Locked;
	}
	
	private void CheckPosition ()
	{
		// Only x is clamped; y and z are kept.
		if (transform.position.x > theRealMaxX) {
			transform.position = new Vector3 (theRealMaxX, transform.position.y, transform.position.z);
		} else if (transform.position.x < minX) {
			transform.position = new Vector3 (minX, transform.position.y, transform.position.z);
		}
	}
	
	// returns true if an trigger was found
	private bool CheckTrigger ()
	{
		// Casts from the main camera along world +z, regardless of which way the camera faces.
		Ray ray = new Ray (Camera.main.transform.position, Vector3.forward);
		RaycastHit hit;
		
		// IndexOf must be > 0, so a name that starts with "_Trigger" does not count.
		if (Physics.Raycast (ray, out hit, 100000000) && hit.transform.name.IndexOf ("_Trigger") > 0) {
			currentSmoothOutFrames = 0;
			lastHit = hit.transform;
			lerpBack = true;
			return true;
		}
		
		return false;
	}
	
	// Kameramodus
	public enum CameraState
	{
		Locked,
		Activated,
		Dragged
	}
}
