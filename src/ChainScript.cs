/*
 * Waits initFrames physics steps, then eases the object along direction for moveframes steps, and
 * after that leaves it in place.
 */
using UnityEngine;

class ChainScript : MonoBehaviour
{
	public float moveVelocity = 0.02f;
	public Vector3 direction = Vector3.down;
	public int initFrames = 15;
	public int moveframes = 60;
	
	int currentInitFrames;
	int currentMoveFrames;
	
	void Start ()
	{
		currentInitFrames = initFrames;
		currentMoveFrames = moveframes;
	}
	
	void FixedUpdate ()
	{
		if(currentInitFrames > 0)
		{
			--currentInitFrames;
			return;
		}
		
		if(currentMoveFrames > 0)
		{
			// Easing toward a point one direction-length away moves the object by
			// direction*deltaTime*moveVelocity each step, a constant distance per step.
			transform.position = Vector3.Lerp(transform.position, 
				transform.position+direction, Time.deltaTime * moveVelocity);
			--currentMoveFrames;
		}
	}
}
