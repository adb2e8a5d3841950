/*
 * Moves a hand model through a list of local waypoints and fires each waypoint's event on arrival,
 * where Touch records where the drag starts and Reset restores the tutorial body. While the hand
 * travels toward a Stretch or Reset waypoint, the body is mirrored, tilted and given a predicted
 * trajectory line built from the drag between touch start and hand. FixedUpdate drives all of this
 * only once isStarted is set. After the last waypoint the hand and shadow hide for a fixed number
 * of steps, return to their start and the loop begins again.
 */
using UnityEngine;

public class TutorialHandScript : TutorialBaseScript {
		
	public enum TutorialEvent {None, Stretch, Touch, Reset};
	
	/// <summary>
	/// waypointList, speedList and eventList are parallel arrays indexed by currentWaypoint, so the
	/// other two must be at least as long as waypointList.
	/// </summary>
	public Vector3[] waypointList;
	public float[] speedList;
	public TutorialEvent[] eventList;
	public Transform tutorialBody;
	public Transform tutorialFoot;
	public LineRenderer lineRenderer;

	private const int TIME_OUT_FRAMES = 30;
	/// <summary>
	/// The counter runs 0, 1, 2 and redraws only when it equals this value, so pose and line update
	/// once every three FixedUpdate calls.
	/// </summary>
	private const int PAINT_FRAMES = 2;
	/// <summary>
	/// Offset used to build the body's rotation pivot; its x sign is mirrored by direction in
	/// RotatePlayerUpDown and RotatePlayerLeftRight.
	/// </summary>
	private readonly Vector3 diff = new Vector3(-0.1273596f, 0.1166698f, 0f);
	
	private Vector3 savedBodyPosition;
	private Vector3 handStartPoint;
	private Vector3 touchStartPoint;
	private int currentWaypoint;
	private TutorialEvent tutorialState;
	
	private Transform shadow;
	private Vector3 shadowStartPoint;
	
	private int currentTimeOutFrames = 0;
	private int currentPaintFrames = 0;
	
	private PlayerControlScript playerControlScript;
	
	// Use this for initialization
	void Start () {
		// Get Player Script
		GameObject player = GameObject.Find("Body");
		if(player != null && player.tag == "Player"){
			playerControlScript = player.GetComponent<PlayerControlScript>();
			// The tutorial line uses the same vertex count as the player's own display line, so
			// DrawJumpDisplayLine can fill it with the player's step settings.
			lineRenderer.SetVertexCount(playerControlScript.displayLineSteps);
			lineRenderer.renderer.enabled = false;
		}
		else {
			// A null line renderer makes DrawJumpDisplayLine and ResetLine do nothing.
			lineRenderer = null;
		}
		
		shadow = transform.Find("TutorialHandShadow");
		if(shadow != null){
			shadowStartPoint = shadow.localPosition;
		}
		
		handStartPoint = transform.position;
		savedBodyPosition = tutorialBody.position;
		
		currentWaypoint = 0;
	}
	
	void FixedUpdate () {
		if(!isStarted){
			return;
		}
		
		// While counting down, the hand stays hidden and no waypoint work runs; it reappears on
		// the step the counter reaches zero.
		if(currentTimeOutFrames > 0){
			currentTimeOutFrames--;
			if(currentTimeOutFrames == 0) {
				transform.GetComponent<MeshRenderer>().enabled = true;
				shadow.GetComponent<MeshRenderer>().enabled = true;
			}
			return;
		}
		
		if(waypointList != null && currentWaypoint < waypointList.Length){
			// The state is the event of the waypoint being approached, not of the one just
			// reached.
			tutorialState = eventList[currentWaypoint];
			switch(tutorialState) {
			case TutorialEvent.Touch:
				// The shadow eases toward the hand's x and y while keeping its own depth.
				shadow.position = Vector3.Lerp(shadow.position, new Vector3(transform.position.x, transform.position.y, shadow.position.z), Time.deltaTime );
				break;
			case TutorialEvent.Stretch:
			case TutorialEvent.Reset:
				if(currentPaintFrames == PAINT_FRAMES) {
					// rotate player 180°
					RotatePlayerLeftRight();
					// rotate player up down
					RotatePlayerUpDown();
					// draw display line
					DrawJumpDisplayLine();
					currentPaintFrames = 0;
				}
				else {
					currentPaintFrames++;
				}
				break;
			}
						
			Vector3 waypoint = waypointList[currentWaypoint];
			float speed = speedList[currentWaypoint];

			// update hand's local position
			transform.localPosition = Vector3.Lerp(transform.localPosition, waypoint, Time.deltaTime * speed);
			
			// Lerp alone approaches the waypoint without reaching it, so within 0.01 the hand is
			// snapped onto it and counted as arrived.
			if(Vector3.Distance(transform.localPosition, waypoint) < 0.01f){
				// reset hand's local position
				transform.localPosition = waypoint;
				
				// do event
				WaypointEvent();
				
				// increase waypoint counter
				currentWaypoint++;
	
				// Wrapping currentWaypoint to zero here and starting the timeout restarts the
				// demonstration after a pause of TIME_OUT_FRAMES steps.
				if(currentWaypoint >= waypointList.Length){
					currentTimeOutFrames = TIME_OUT_FRAMES;
					shadow.GetComponent<MeshRenderer>().enabled = false;
					shadow.localPosition = shadowStartPoint;
					transform.GetComponent<MeshRenderer>().enabled = false;
					transform.position = handStartPoint;
					currentWaypoint = 0;
				}
			}
		} 	
	}
	
	private void WaypointEvent() {
		tutorialState = eventList[currentWaypoint];
		switch(tutorialState) {
		case TutorialEvent.Reset:
			// reset line renderer
			ResetLine();
			// reset player position
			tutorialBody.position = savedBodyPosition;
			tutorialBody.eulerAngles = new Vector3(0, 0, 0);
			// Reset clears the line and the body's pose before the next Touch starts a new drag.
			transform.parent.GetComponent<PlayerAnimationScript>().Unload();
			break;
		case TutorialEvent.Touch:
			// move shadow to hand position
			shadow.position = new Vector3(transform.position.x, transform.position.y, shadow.position.z);
			// set touch start point
			touchStartPoint = transform.position;
			// touchStartPoint stored here is the origin that every later angle and trajectory
			// calculation measures the drag from.
			transform.parent.GetComponent<PlayerAnimationScript>().Load();
			break;
		}
	}
	
	private void RotatePlayerUpDown() {
		// get distance between startPoint and hand's position
		float distanceY = Mathf.Abs(touchStartPoint.y - transform.position.y);
		float distanceX = Mathf.Abs(touchStartPoint.x - transform.position.x);
		// set the distance between startPoint and stretch to a Vector3, used for Angle calculation 
		Vector3 distance = new Vector3(distanceX, distanceY, 0.0f);
		
		float degree = tutorialBody.transform.eulerAngles.z;
		
		// calculate the degree to rotate
		float degreeToRotate = 0;
		
		Vector3 point;
		
		if (touchStartPoint.x < transform.position.x) {
			distance = new Vector3(distanceX * -1, distanceY, 0.0f);
			// With the hand right of the start, x is negated and measured from left, so a 45° drag
			// gives 315; otherwise it gives 45, always within 0–90 or 270–360 since dy is never
			// negative.
			degreeToRotate = 360 - Vector3.Angle(Vector3.left, distance);
			
			point = new Vector3(savedBodyPosition.x - diff.x, savedBodyPosition.y - diff.y, savedBodyPosition.z);
		}
		else {
			degreeToRotate = Vector3.Angle(Vector3.right, distance);
			point = new Vector3(savedBodyPosition.x + diff.x, savedBodyPosition.y - diff.y, savedBodyPosition.z);
		}
		
		// A one-degree dead band keeps the body from jittering, and only the difference is applied
		// around the direction-specific pivot.
		if(Mathf.Abs(degreeToRotate - degree) > 1) {
			if(degreeToRotate > degree) {
				tutorialBody.RotateAround(point, Vector3.forward, degreeToRotate - degree);
			}
			else {
				tutorialBody.RotateAround(point, Vector3.back, degree - degreeToRotate);
			}
		}
		
	}
	
	private void RotatePlayerLeftRight() {
		bool isMoveL = touchStartPoint.x < transform.position.x;
		// The flip runs only when the body's x scale sign disagrees with the drag direction, so it
		// happens once per change of side.
		if((isMoveL && tutorialBody.localScale.x < 0) || (!isMoveL && tutorialBody.localScale.x > 0)) {
			// get the degree to rotate the player when he is in the air
			float degreeToRotate = 360 - tutorialBody.eulerAngles.z;
			
			// put player back to save position
			tutorialBody.position = savedBodyPosition;
			tutorialBody.eulerAngles = new Vector3(0,0,0);
			tutorialBody.localScale = new Vector3(tutorialBody.localScale.x * -1, tutorialBody.localScale.y, tutorialBody.localScale.z);
			tutorialFoot.localScale = new Vector3(tutorialFoot.localScale.x * -1, tutorialFoot.localScale.y, tutorialFoot.localScale.z);
			
			// rotate with the rotation point specific to the direction
			if(isMoveL){
				Vector3 point = new Vector3(savedBodyPosition.x - diff.x, savedBodyPosition.y - diff.y, savedBodyPosition.z);
				tutorialBody.RotateAround(point, Vector3.forward, degreeToRotate);
			}
			else {
				Vector3 point = new Vector3(savedBodyPosition.x + diff.x, savedBodyPosition.y - diff.y, savedBodyPosition.z);
				tutorialBody.RotateAround(point, Vector3.forward, degreeToRotate);
			}
		}
	}
	
	private void DrawJumpDisplayLine() {
		if(lineRenderer != null){
			// get the vector between playerposition and hand position
			float playerDistanceY = Mathf.Abs(touchStartPoint.y - transform.position.y);
			float playerDistanceX = Mathf.Abs(touchStartPoint.x - transform.position.x);
			Vector3 jumpVector = new Vector3(playerDistanceX, playerDistanceY, 0.0f);
			if (touchStartPoint.x < transform.position.x) {
				jumpVector = new Vector3(playerDistanceX * -1, playerDistanceY, 0.0f);
			}
			
			jumpVector.Normalize();
			
			// Each of toltalLineSteps steps adds a fraction of jumpForce along the unit direction,
			// while gravity's share is subtracted from the vertical step every iteration, bending
			// the path.
			float ticX = jumpVector.x * playerControlScript.jumpForce / playerControlScript.toltalLineSteps;
			float ticY = jumpVector.y * playerControlScript.jumpForce / playerControlScript.toltalLineSteps;

			Vector3 point = tutorialBody.position;
			for(int i = 0, j = 0; i < playerControlScript.toltalLineSteps && j < playerControlScript.displayLineSteps; i++) {
				ticY -= (Physics.gravity.magnitude / playerControlScript.toltalLineSteps);
				point = new Vector3(point.x + ticX, point.y + ticY, point.z);
				// Steps after the third that are multiples of modTotalLineStepToDisplay fill the
				// next vertex until displayLineSteps vertices are written.
				if(i > 2 && i % playerControlScript.modTotalLineStepToDisplay == 0 && j < playerControlScript.displayLineSteps){
					lineRenderer.SetPosition(j, point);
					j++;
				}
			}
			
			lineRenderer.renderer.enabled = true;
		}
	}
	
	private void ResetLine() {
		if(lineRenderer != null){
			lineRenderer.renderer.enabled = false;
			// Zeroing every vertex keeps an old trajectory from showing when the line is enabled
			// again.
			for(int i = 0; i < playerControlScript.displayLineSteps; i++) {
				lineRenderer.SetPosition(i, Vector3.zero);
			}
		}
	}
	
	public override void StopTutorial() {
		// FixedUpdate then returns at its first check, leaving hand, shadow and line where they
		// are.
		isStarted = false;
	}
	
}
