using UnityEngine;

/// <summary>
/// A leaf that drifts left, gets random upward pushes, and jumps back to its start position when it
/// passes despawnX.
/// </summary>
internal class LeafMovingEffect : MonoBehaviour
{
	private enum RotationPhase
	{
		Normalize,
		Up,
		Down,
		Stop
	}
	
	
	//***** public *****
	public float despawnX = -3.0f;					// X-Position to reset movement
	public Vector3 pushVector = Vector3.up;			// Pushing-Vector up means upwards
	public float pushForceMin = 10.0f;				// minimum of pushingforce, if 0.0 -> no push
	public float pushForceMax = 50.0f;				// max pushingforce
	/// <summary>
	/// Random.Range with ints excludes the maximum, so the wait is 15 to 74 frames.
	/// </summary>
	public int pushFramesMin = 15;					// min Time in Frames when leaf gets a push
	public int pushFramesMax = 75;					// max frames when leaf gets a push
	/// <summary>
	/// Counts frames, not seconds. The body stays kinematic until the delay ends.
	/// </summary>
	public int startAfterFrames;					// if >0, then start after this frames
	public float speedLeft = 0.5f;					// speed of movement
	
	//***** private *****
	private RotationPhase rotationPhase;			// enter phase of rotation
	private Vector3 savedstartPos;					// startposition
	private int currentPushFrames;					// used frames since last push
	private int currentStartFrames;					// used frames if startAfterFrames > 0
	private tk2dAnimatedSprite sprite;				// sprite component


	//***** Main Unity Methods *****
	// Save startposition
	// Get sprite-component
	// Set time for first push
	// If delayed
	void Start()
	{
		savedstartPos = transform.position;
		sprite = GetComponent<tk2dAnimatedSprite>();

		currentPushFrames = UnityEngine.Random.Range(pushFramesMin, pushFramesMax);

		if(startAfterFrames>0)
		{
			currentStartFrames = startAfterFrames;
			rigidbody.isKinematic = true;
		}
		else
		{
			sprite.Play("Leaf_FX_Animation");
			rigidbody.isKinematic = false;
		}
	}

	// Check delayed start
	// check for pushphase
	// push
	// move
	// check if despawn needed
	void Update()
	{
		// Returns until the delay runs out. The frame where it reaches 0 also pushes and moves the
		// leaf.
		if(currentStartFrames>0)
		{
			currentStartFrames--;
			if(currentStartFrames==0)
			{
				sprite.Play("Leaf_FX_Animation");
				rigidbody.isKinematic = false;
			}
			else
			{
				return;
			}
		}

		if(currentPushFrames>0)
		{
			currentPushFrames--;
			if(currentPushFrames==0)
			{
				// Setting either force bound to 0 or below turns pushes off, but the push counter
				// still restarts.
				if(pushForceMin>0.0f && pushForceMax > 0.0f)
				{
					float pushForce = UnityEngine.Random.Range(pushForceMin, pushForceMax);
					if(rigidbody!=null)
					{
						rigidbody.AddForce(pushVector * pushForce);
					}
				}
				currentPushFrames = UnityEngine.Random.Range(pushFramesMin, pushFramesMax);
			}
			else
			{
				transform.Translate(Vector3.left * Time.deltaTime * speedLeft);
			}
		}
		else
		{
			transform.Translate(Vector3.left * Time.deltaTime * speedLeft);
		}
		
		// The despawn check uses world x, while the movement is in local space.
		if(transform.position.x <= despawnX)
		{
			if(rigidbody!=null)
			{
				rigidbody.velocity = Vector3.zero;
			}
			transform.position = savedstartPos;
			currentPushFrames = UnityEngine.Random.Range(pushFramesMin, pushFramesMax);
		}
	}
}
