using UnityEngine;

/// <summary>
/// Two hands each move through their own waypoint list. Both lists share eventList and speedList by
/// index, and the camera zooms according to that shared event.
/// </summary>
public class TutorialZoomScript : TutorialBaseScript
{
	public enum TutorialEvent
	{
		None,
		MoveUp,
		MoveDown,
		ZoomIn,
		ZoomOut
	}
	
	//***** defines *****
	private const int TIME_OUT_FRAMES = 30;
	
	//***** public *****
	public Vector3[] waypointListLeft;				// Waypoints for left Hand
	public Vector3[] waypointListRight;				// Waypoints for right Hand
	public float[] speedList;						// Speedlist
	public TutorialEvent[] eventList;				// Eventlist for each waypoint
	
	public Transform tutorialHandLeft;				// Lefthand
	public Transform tutorialHandRight;				// Righthand
	private Vector3 tutorialHandLeftStartPoint;		// Startpoint Lefthand
	private Vector3 tutorialHandRightStartPoint;	// Startpoint Righthand
	
	public Transform tutorialShadowLeft;			// Shadows on right/left Side
	public Transform tutorialShadowRight;			// Shadows on right/left Side
	private Vector3 tutorialShadowLeftStartPoint;	// Startpoint for left Shadow
	private Vector3 tutorialShadowRightStartPoint;	// Startpoint for right Shadow
	
	
	/// <summary>
	/// This factor is applied to the ortho size once per fixed step. At 1.01, zooming from size 5
	/// to 5.3 takes about 6 steps.
	/// </summary>
	public float orthoScale = 1.01f;				// How fast to zoom
	/// <summary>
	/// Added to the starting ortho size as the upper limit, not multiplied.
	/// </summary>
	public float maxZoomOut = 0.3f;					// maximum of zoomout
	
	private int currentWaypoint;					// current waypoint from waypointList
	private Vector3 cameraSavedPosition;
	private float startOrthoSize;					// start orthosize for restoring
	private int currentTimeOutFrames;


	#region Main Unity Methods
	// Save start Points for shadows and hands
	// Save current Ortho value
	void Start()
	{
		tutorialHandLeftStartPoint = tutorialHandLeft.localPosition;
		tutorialHandRightStartPoint = tutorialHandRight.localPosition;

		tutorialShadowLeftStartPoint = tutorialShadowLeft.localPosition;
		tutorialShadowRightStartPoint = tutorialShadowRight.localPosition;

		startOrthoSize = Camera.main.orthographicSize;
		
		currentWaypoint = 0; // Set the starting waypoint to 0
	}

	// Check, if time-out has finished
	// Move the objects
	// Check, for finishing and sync both         
	// Zoom or Zoom out if needed
	void FixedUpdate()
	{
		if(!isStarted)
		{
			return;
		}

		if(currentTimeOutFrames>0)
		{
			currentTimeOutFrames--;
			if(currentTimeOutFrames==0)
			{
				tutorialShadowLeft.gameObject.GetComponent<MeshRenderer>().enabled = true;
				tutorialHandLeft.gameObject.GetComponent<MeshRenderer>().enabled = true;
				tutorialShadowRight.gameObject.GetComponent<MeshRenderer>().enabled = true;
				tutorialHandRight.gameObject.GetComponent<MeshRenderer>().enabled = true;
			}
			return;
		}

		// Move the object
		if (waypointListLeft != null && waypointListRight != null)
		{
			bool leftDone = HandleWaypoint(waypointListLeft, tutorialHandLeft, tutorialShadowLeft, tutorialHandLeftStartPoint);
			bool rightDone = HandleWaypoint(waypointListRight, tutorialHandRight, tutorialShadowRight, tutorialHandRightStartPoint);
			// The zoom runs every step of a ZoomIn or ZoomOut waypoint and is clamped to the range
			// from startOrthoSize to startOrthoSize + maxZoomOut.
			TutorialEvent tutorialState = eventList[currentWaypoint];
			switch(tutorialState)
			{
			case TutorialEvent.ZoomOut:
				if(Camera.main.orthographicSize < startOrthoSize + maxZoomOut)
				{
					Camera.main.orthographicSize = Camera.main.orthographicSize * orthoScale;
					if(Camera.main.orthographicSize > startOrthoSize + maxZoomOut)
					{
						Camera.main.orthographicSize = startOrthoSize + maxZoomOut;
					}
				}
				break;
			case TutorialEvent.ZoomIn:
				if(Camera.main.orthographicSize > startOrthoSize)
				{
					Camera.main.orthographicSize = Camera.main.orthographicSize / orthoScale;
					if(Camera.main.orthographicSize < startOrthoSize)
					{
						Camera.main.orthographicSize = startOrthoSize;
					}
				}
				break;
			}
			
			// The waypoint advances only when both hands arrive in the same step. A hand that
			// arrives first keeps snapping to its target while it waits.
			if(rightDone)
			{
				if(leftDone)
				{
					HandleWaypointReached();
				}
			}
		}
	}
	#endregion //Main Unity Methods
	
	#region private Methods
	/// <summary>
	/// Returns true once this hand, or its shadow on non-Move events, is within 0.01 of the target
	/// for the current waypoint.
	/// </summary>
	private bool HandleWaypoint(Vector3[] waypointList, Transform tutorialHand, Transform tutorialShadow, Vector3 tutorialHandStartPoint)
	{
		bool hasReach = false;
		// Event
		TutorialEvent tutorialState = eventList[currentWaypoint];
		
		//current waypoint
		Vector3 point = waypointList[currentWaypoint];
		
		//current speed
		float speed = speedList[currentWaypoint];
		
		
		switch(tutorialState)
		{
		// MoveDown presses the hand to its parent origin at the same z. MoveUp lifts it back to
		// where Start found it.
		case TutorialEvent.MoveDown:
			// Tutorialhand
			point = new Vector3(0, 0, tutorialHand.localPosition.z);
			tutorialHand.localPosition = Vector3.Lerp(tutorialHand.localPosition, point, (Time.deltaTime * speed));
			if (Vector3.Distance(tutorialHand.localPosition, point) < 0.01f)
			{
				tutorialHand.localPosition = point;
				hasReach = true;
			}
			break;
		case TutorialEvent.MoveUp:
			// Tutorialhand
			tutorialHand.localPosition = Vector3.Lerp(tutorialHand.localPosition, tutorialHandStartPoint, (Time.deltaTime * speed));
			if (Vector3.Distance(tutorialHand.localPosition, tutorialHandStartPoint) < 0.01f)
			{
				tutorialHand.localPosition = tutorialHandStartPoint;
				hasReach = true;
			}
			break;
		default:
			// Tutorial-Hand-Sign
			tutorialShadow.localPosition = Vector3.Lerp(tutorialShadow.localPosition, point, (Time.deltaTime * speed));
			if (Vector3.Distance(tutorialShadow.localPosition, point) < 0.01f)
			{
				tutorialShadow.localPosition = point;
				hasReach = true;
			}
			break;
		}

		return hasReach;
	}

	private void HandleWaypointReached()
	{
		currentWaypoint++; // Set a new waypoint for the object to move to
		
		// The run ends as soon as either list is used up, so a shorter list is never indexed
		// past its end.
		if(currentWaypoint >= waypointListLeft.Length || currentWaypoint >= waypointListRight.Length)
		{
			currentTimeOutFrames = TIME_OUT_FRAMES;
			tutorialHandLeft.gameObject.GetComponent<MeshRenderer>().enabled = false;
			tutorialHandLeft.localPosition = tutorialHandLeftStartPoint;
			tutorialShadowLeft.gameObject.GetComponent<MeshRenderer>().enabled = false;
			tutorialShadowLeft.localPosition = tutorialShadowLeftStartPoint;

			tutorialHandRight.gameObject.GetComponent<MeshRenderer>().enabled = false;
			tutorialHandRight.localPosition = tutorialHandRightStartPoint;
			tutorialShadowRight.gameObject.GetComponent<MeshRenderer>().enabled = false;
			tutorialShadowRight.localPosition = tutorialShadowRightStartPoint;
			
			currentWaypoint = 0;
		}
	}
	#endregion
	
	#region Possible Overwrites
	//StopTutorial ends the Tutorial and sets everything back to normal
	public override void StopTutorial()
	{
		// Restores the camera zoom saved in Start. The hands are not reset here.
		Camera.main.orthographicSize = startOrthoSize;
		isStarted = false;
	}
	#endregion
}
