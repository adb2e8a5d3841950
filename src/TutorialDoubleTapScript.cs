/*
 * Animates a tutorial pointer and its child hand through a list of steps. Each physics step while
 * isStarted is set, it reads the event, target and speed for the current index from three parallel
 * arrays. None moves this object toward the waypoint, MoveDown lowers the hand to the parent's
 * origin, and MoveUp returns the hand to its start. After the last step it either loops at once or
 * hides both, resets them and waits 30 steps before showing them again.
 */
using UnityEngine;

public class TutorialDoubleTapScript : TutorialBaseScript
{
	public enum TutorialEvent { None, MoveUp, MoveDown }
	
	/// <summary>
	/// speedList and eventList are read at the same index, so each needs at least as many entries
	/// as this array; indexing throws otherwise.
	/// </summary>
	public Vector3 [] waypointList;
	
	public float [] speedList;
	
	public TutorialEvent [] eventList;
	
	public bool fastLoop;
	
	private readonly Vector3 diff = new Vector3(-0.1273596f, 0.1166698f, 0);
	
	private Vector3 startPoint;
	
	private int currentWaypoint;
	
	private TutorialEvent tutorialState;
	
	private Transform tutorialHand;
	
	private Vector3 tutorialHandStartPoint;
	
	/// <summary>
	/// While this counts down after a finished pass, the pointer stays hidden and does not move.
	/// </summary>
	private int currentTimeOutFrames = 0;

	private const int TIME_OUT_FRAMES = 30;
	
	void Start()
	{
		this.tutorialHand = transform.Find("TutorialHand");
		
		if(this.tutorialHand != null)
		{
			this.tutorialHandStartPoint = this.tutorialHand.localPosition;
		}
		
		this.startPoint = this.transform.localPosition;
		
		this.currentWaypoint = 0;
	}
	
	void FixedUpdate()
	{
		if (!isStarted)
		{
			return;
		}
		
		if (currentTimeOutFrames > 0)
		{
			currentTimeOutFrames--;

			if(currentTimeOutFrames == 0)
			{
				this.transform.GetComponent<MeshRenderer>().enabled = true;
				this.tutorialHand.GetComponent<MeshRenderer>().enabled = true;
			}
			return;
		}
		
		if (this.waypointList != null && this.currentWaypoint < this.waypointList.Length)
		{	
			bool ended = false;
			
			// For MoveUp and MoveDown, the waypoint entry is not used as a target; only its speed
			// matters.
			this.tutorialState = this.eventList[this.currentWaypoint];
			
			Vector3 nextPoint = this.waypointList[this.currentWaypoint];
			
			float speed = this.speedList[currentWaypoint];

			switch(this.tutorialState)
			{
			case TutorialEvent.MoveDown:
				{
					// The target keeps the hand's current z, so only x and y move toward the
					// parent's origin.
					nextPoint = new Vector3(0, 0, this.tutorialHand.localPosition.z);
					
					// The lerp covers deltaTime times speed of the remaining gap on each step, for
					// example 0.02 times 5 gives 10 percent. The motion eases out and needs the
					// 0.01 snap to finish.
					this.tutorialHand.localPosition = Vector3.Lerp(this.tutorialHand.localPosition, nextPoint, Time.deltaTime * speed);
					
					if(Vector3.Distance(this.tutorialHand.localPosition, nextPoint) < 0.01f)
					{
						this.tutorialHand.localPosition = nextPoint;
						
						ended = true;
					}
				}
				break;
				
			case TutorialEvent.MoveUp:
				{
					this.tutorialHand.localPosition = Vector3.Lerp(this.tutorialHand.localPosition, this.tutorialHandStartPoint, Time.deltaTime * speed);
					
					if(Vector3.Distance(this.tutorialHand.localPosition, this.tutorialHandStartPoint) < 0.01f)
					{
						this.tutorialHand.localPosition = this.tutorialHandStartPoint;
						
						ended = true;
					}
				}
				break;
				
			default:
				{
					// This moves the object itself, not the hand, in local space.
					this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, nextPoint, Time.deltaTime * speed);
					
					if(Vector3.Distance(this.transform.localPosition, nextPoint) < 0.01f)
					{
						this.transform.localPosition = nextPoint;
						
						ended = true;
					}
				}
				break;
			}
			
			if (ended)
			{	
				this.currentWaypoint++;
				
				if (this.currentWaypoint >= this.waypointList.Length)
				{	
					if(this.fastLoop)
					{
						// fastLoop restarts without hiding anything or resetting positions, so the
						// next pass starts from wherever the last step ended.
						this.currentWaypoint = 0;
					}
					else
					{
						// At a 0.02 s fixed step, the 30-step pause lasts 0.6 s before both
						// renderers come back on.
						this.currentTimeOutFrames = TIME_OUT_FRAMES;
						
						this.tutorialHand.GetComponent<MeshRenderer>().enabled = false;
						this.tutorialHand.localPosition = this.tutorialHandStartPoint;
					
						this.transform.GetComponent<MeshRenderer>().enabled = false;
						this.transform.localPosition = this.startPoint;
						
						this.currentWaypoint = 0;
					} 
				}
			}
		}
	}
	
	public override void StopTutorial()
	{
		// Only the flag is cleared. Waypoint index and positions are kept, so a restart continues
		// from the same point.
		isStarted = false;
	}
}
