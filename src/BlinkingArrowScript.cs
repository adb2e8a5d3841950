/*
 * Moves the object along direction for 30 fixed steps, holds it still for 15, then snaps it back
 * to where it started and repeats, so it seems to nudge forward over and over.
 */
using UnityEngine;

public class BlinkingArrowScript : MonoBehaviour 
{	
	public Vector3 direction = Vector3.right;
	
	const int FRAMES_PAUSE = 15;
	
	const int FRAMES_MOVE_FORWARD = 30;
	
	int currentFramesMoveForward = FRAMES_MOVE_FORWARD;
	
	int currentFramesPause = 0;
	
	Vector3 savedPosition;
	
	void Start ()
	{
		savedPosition = this.transform.position;
	}
	
	void FixedUpdate ()
	{
		if (currentFramesPause > 0)
		{
			currentFramesPause--;
			
			if(currentFramesPause == 0)
			{
				this.transform.position = savedPosition;
				
				currentFramesMoveForward = FRAMES_MOVE_FORWARD;
			}
		}
		else if(currentFramesMoveForward > 0)
		{
			// Each step covers direction times deltaTime times 0.3; inside FixedUpdate deltaTime
			// is the fixed timestep, so the distance per step does not depend on frame rate.
			this.transform.Translate(direction * Time.deltaTime * 0.3f);
			
			currentFramesMoveForward--;
			
			if (currentFramesMoveForward == 0)
			{
				currentFramesPause = FRAMES_PAUSE;
			}
		}
	}
}
