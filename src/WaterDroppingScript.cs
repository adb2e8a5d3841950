using UnityEngine;

/// <summary>
/// Waits a random time, plays the parent drip animation, and then drops this sprite with gravity
/// when that animation fires its event.
/// </summary>
public class WaterDroppingScript : MonoBehaviour
{
	//***** public *****
	public float idleSecondsMin = 1.0f;
	public float idleSecondsMax = 3.0f;
	public AudioSource dropSound;
	
	//***** private *****
	private tk2dAnimatedSprite waterOriginSprite;
	private tk2dAnimatedSprite waterDroppingSprite;
	private float idleTimer;
	private Vector3 savedPosition;

	// Get parent-Sprite
	// Set animation event delegate
	// Get own Sprite
	// Save Start position
	// Set Timer for random idletimer
	void Start()
	{
		waterOriginSprite = transform.parent.GetComponent<tk2dAnimatedSprite>();
		// Replaces any delegate already set on the parent sprite. The drop starts from the
		// animation event, not from the timer.
		waterOriginSprite.animationEventDelegate = AnimationEventDelegate;
		
		waterDroppingSprite = GetComponent<tk2dAnimatedSprite>();
		savedPosition = transform.localPosition;
		idleTimer = Time.time + UnityEngine.Random.Range(idleSecondsMin, idleSecondsMax);
	}

	// Reset position
	// Start effects
	private void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip,
	                                    tk2dSpriteAnimationFrame frame, int frameNum)
	{
		// Starts each drop again from the saved position. The velocity left from the last fall is
		// not cleared here.
		transform.localPosition = savedPosition;
		rigidbody.useGravity = true;
		waterDroppingSprite.Play("S3_Waterdropping_Ani");
		if(dropSound!=null)
		{
			dropSound.Play();
		}
	}
	
	// Play, when random-timer is over
	// Disable after very long falling
	void Update()
	{
		if(idleTimer < Time.time)
		{
			waterOriginSprite.Play("S3_Waterdrop_Animation");
			idleTimer = Time.time + UnityEngine.Random.Range(idleSecondsMin, idleSecondsMax);
		}
		// Below y = -10, gravity and velocity are turned off so the drop stays out of view until
		// the next event.
		if(transform.position.y<-10.0f)
		{
			rigidbody.useGravity = false;
			rigidbody.velocity = Vector3.zero;
		}
	}
}
