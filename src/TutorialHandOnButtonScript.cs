using UnityEngine;

/// <summary>
/// Moves a pointing hand through waypoints to show the normal jump and the chosen second jump.
/// Needs both buttons to be found, or FixedUpdate does nothing.
/// </summary>
public class TutorialHandOnButtonScript : TutorialBaseScript
{
	public enum TutorialEvent
	{
		None,
		MoveUp,
		MoveDownNormal,
		MoveDownSecond
	}
	
	
	//***** defines *****
	private const int TIME_OUT_FRAMES = 30;
	
	//***** public *****
	public Vector3[] waypointList;					// Waypointlist
	public float[] speedList;						// Speedlist
	public TutorialEvent[] eventList;				// Eventlist for each waypoint
	/// <summary>
	/// Picks which button Start looks up as the second jump: PowerJump, DwarfJump or ParachuteJump.
	/// </summary>
	public GuiCameraScript.JumpType jumpType = GuiCameraScript.JumpType.Power;	// Selected jumptype
	/// <summary>
	/// When true, the sequence restarts at once with no hidden pause and no button reset.
	/// </summary>
	public bool fastLoop;

	
	//***** private *****
	private readonly Vector3 diff = new Vector3(-0.1273596f, 0.1166698f, 0f);	// Offset to set UI-origin
	private Vector3 startPoint;										// origin position
	private int currentWaypoint;									// current waypoint from waypointList
	private TutorialEvent tutorialState;							// current TutorialEvent
	private Transform tutorialHand;									// tutorialhand
	private Vector3 tutorialHandStartPoint;							// start position tutorialhand
	/// <summary>
	/// Counts down the hidden pause between runs. It is 0 while the hand is animating.
	/// </summary>
	private int currentTimeOutFrames;

	private JumpButtonScript normalJump;							// Script Normaljump
	private JumpButtonScript secondJump;							// Script Secondjump

	#region Main Unity Methods
	void Start()
	{
		// Get Normaljumpscript
		GameObject go = GameObject.Find("NormalJump");
		if(go != null)
		{
			normalJump = go.GetComponent<JumpButtonScript>();
		}
		
		// Get Secondjumpscript
		switch(jumpType)
		{
		case GuiCameraScript.JumpType.Power:
			GameObject gop = GameObject.Find("PowerJump");
			if(gop != null)
			{
				secondJump = gop.GetComponent<JumpButtonScript>();
			}
			break;
		case GuiCameraScript.JumpType.Dwarf:
			GameObject god = GameObject.Find("DwarfJump");
			if(god != null)
			{
				secondJump = god.GetComponent<JumpButtonScript>();
			}
			break;
		case GuiCameraScript.JumpType.Parachute:
			GameObject gopa = GameObject.Find("ParachuteJump");
			if(gopa != null)
			{
				secondJump = gopa.GetComponent<JumpButtonScript>();
			}
			break;
		}
		
		// Init TutorialHand and Save start position
		tutorialHand = transform.FindChild("TutorialHand");
		if(tutorialHand!=null)
		{
			tutorialHandStartPoint = tutorialHand.localPosition;
		}
		
		// Save currentPosition
		startPoint = transform.localPosition;
		
		currentWaypoint = 0; // Set the starting waypoint to 0
	}
	
	void FixedUpdate()
	{
		if(!isStarted || normalJump == null || secondJump == null)
		{
			return;
		}

		// During the pause both renderers stay off. They come back on in the frame where the count
		// reaches 0, and that frame does no movement.
		if(currentTimeOutFrames>0)
		{
			currentTimeOutFrames--;
			if(currentTimeOutFrames==0)
			{
				transform.gameObject.GetComponent<MeshRenderer>().enabled = true;
				tutorialHand.gameObject.GetComponent<MeshRenderer>().enabled = true;
			}
			return;
		}

		// Move the object
		if (waypointList!= null && currentWaypoint < waypointList.Length)
		{
			// The Lerp factor is deltaTime * speed, so each step covers a fixed fraction of the
			// remaining gap. The hand never arrives exactly, so a 0.01 distance snap ends the
			// step. For example, with speed 5 and a 0.02 s step, 10% of the gap is covered per
			// step.
			bool hasReach = false;
			// Event
			tutorialState = eventList[currentWaypoint];
			
			//current waypoint
			Vector3 point = waypointList[currentWaypoint];
			
			//current speed
			float speed = speedList[currentWaypoint];
			
			
			// Only the Move events move the child hand, pressing down to the local origin or
			// lifting back to its start. Every other event moves this whole sign to the waypoint.
			switch(tutorialState)
			{
			case TutorialEvent.MoveDownNormal:
			case TutorialEvent.MoveDownSecond:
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
				transform.localPosition = Vector3.Lerp(transform.localPosition, point, (Time.deltaTime * speed));
				if (Vector3.Distance(transform.localPosition, point) < 0.01f)
				{
					transform.localPosition = point;
					hasReach = true;
				}
				break;
			}
			// eventList and speedList are read at the same index as waypointList, so they must be
			// at least as long.
			if(hasReach)
			{
				WaypointEvent();
				currentWaypoint++; // Set a new waypoint for the object to move to
				
				if(currentWaypoint >= waypointList.Length)
				{
					if(fastLoop)
					{
						currentWaypoint = 0;
					}
					else
					{
						// The end of a non-looping run hides everything for TIME_OUT_FRAMES fixed
						// steps and puts both objects back at their start positions.
						currentTimeOutFrames = TIME_OUT_FRAMES;
						tutorialHand.gameObject.GetComponent<MeshRenderer>().enabled = false;
						tutorialHand.localPosition = tutorialHandStartPoint;
						transform.gameObject.GetComponent<MeshRenderer>().enabled = false;
						transform.localPosition = startPoint;
						// Reset JumpButtons
						secondJump.FakeActivate(secondJump.IsJumpEnabled());
						normalJump.FakeActivate(normalJump.IsJumpEnabled());
						
						currentWaypoint = 0;
					}
				}
			}
		}
	}
	#endregion //Main Unity Methods
	
	#region Possible Overwrites
	// WaypointEvent executes a certain event on reaching a waypoint
	// In this case, the Activate/Deactivate-Functions for the Jumpbuttons are called
	// In case of stopping the Tutorial, the normal initialization has to be restored.
	private void WaypointEvent()
	{
		// Runs before currentWaypoint is incremented, so it reads the event of the waypoint just
		// reached.
		tutorialState = eventList[currentWaypoint];
		
		switch(tutorialState)
			{
			case TutorialEvent.MoveDownSecond:
			normalJump.FakeActivate(false);
			secondJump.FakeActivate(true);
				break;
			case TutorialEvent.MoveDownNormal:
			normalJump.FakeActivate(true);
			secondJump.FakeActivate(false);
				break;
			}
	}
	
	//StopTutorial ends the Tutorial and sets everything back to normal
	public override void StopTutorial()
	{
		// Clearing isStarted first stops FixedUpdate from faking presses again after the buttons
		// are restored.
		isStarted = false;
		if(secondJump != null)
		{
			secondJump.FakeActivate(secondJump.IsJumpEnabled());
		}
		if(normalJump != null)
		{
			normalJump.FakeActivate(normalJump.IsJumpEnabled());
		}
	}
	#endregion
}
