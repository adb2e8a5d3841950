using UnityEngine;

/// <summary>
/// Cycles Idle → Playing (one shot) → Fading (loop, rises and fades) → Idle. Each idle lasts a
/// random time between minIdleSeconds and maxIdleSeconds.
/// </summary>
public class SteamFxScript : MonoBehaviour
{
	public enum AnimationPhase
	{
		Playing,
		Fading,
		Idle
	}
	
	//***** public *****
	public float flyHigh = 0.3f;
	public float flySpeed = 0.3f;
	public float minIdleSeconds = 0.1f;
	public float maxIdleSeconds = 2.0f;
	/// <summary>
	/// Alpha is lowered this much per frame, not per second. At 0.05 it reaches 0 after 20 frames,
	/// possibly before flyHigh is reached.
	/// </summary>
	public float modifyAlphaPerFrame = 0.05f;
	
	private float currentIdleTimer;

	private Vector3 savedStartPosition;
	private AudioSource steamAudio;
	private tk2dAnimatedSprite steamSprite;
	private AnimationPhase currentAnimationPhase;	// current playingstate

	// Save Startposition
	// Get Audio
	// Get Tk2dSprite
	// Make Sprite invisible
	// Set idletimer
	// Set AnimationPhase

	
	void Start()
	{
		savedStartPosition = transform.position;
		steamAudio = GetComponent<AudioSource>();
		steamSprite = GetComponent<tk2dAnimatedSprite>();
		// Make Sprite invisible
		steamSprite.color = new Color(steamSprite.color.r, steamSprite.color.g, steamSprite.color.b, 0f);
		
		currentIdleTimer = Time.time + UnityEngine.Random.Range(minIdleSeconds, maxIdleSeconds);
		currentAnimationPhase = AnimationPhase.Idle;
	}

	// Play Animation one time
	// Play Animation loop
	// Move Sprite and fade-Out
	void Update()
	{
		// Phases only advance after the idle time has run out. Fading does not reset the timer, so
		// later phases step every frame.
		if(currentIdleTimer<Time.time)
		{
			switch (currentAnimationPhase)
			{
			case AnimationPhase.Idle:
				// Make Sprite visible
				steamSprite.color = new Color(steamSprite.color.r, steamSprite.color.g, steamSprite.color.b, 1f);
				
				// Play Animation one time
				steamSprite.Play("Steam");
				if(steamAudio!=null)
				{
					steamAudio.Play();
				}
				currentAnimationPhase = AnimationPhase.Playing;
				break;
			case AnimationPhase.Playing:
				if(!steamSprite.isPlaying())
				{
					// Play animation loop
					steamSprite.Play("SteamLoop");
					currentAnimationPhase = AnimationPhase.Fading;
				}
				break;
			case AnimationPhase.Fading:
				
				// Fly-Out
				transform.position += Vector3.up * Time.deltaTime * flySpeed;
				
				// Fade-Out
				steamSprite.color = new Color(steamSprite.color.r, steamSprite.color.g, steamSprite.color.b, steamSprite.color.a-modifyAlphaPerFrame);
				
				// Check if minHight reached
				if(transform.position.y >= savedStartPosition.y + flyHigh)
				{
					steamSprite.color = new Color(steamSprite.color.r, steamSprite.color.g, steamSprite.color.b, 0f);
					transform.position = savedStartPosition;
					
					// Set idletimer
					currentIdleTimer = Time.time + UnityEngine.Random.Range(minIdleSeconds, maxIdleSeconds);
					currentAnimationPhase = AnimationPhase.Idle;
				}
				break;
			}
		}
	}
}
