/*
 * Animates a bubble that rises, pops and respawns. Each cycle rises at a random speed to a random
 * height above the start position, then plays the pop animation. When the animation ends it
 * restores position, scale and the first frame, and idles for a random time before rising again.
 */
using UnityEngine;

public class AcidBubbleScript : MonoBehaviour
{
	public float minFlyHigh = 0.1f;
	public float maxFlyHigh = 0.2f;

	public float minIdleSeconds = 0.1f;
	public float maxIdleSeconds = 2.0f;

	public float minFlySpeed = 0.1f;
	public float maxFlySpeed = 0.7f;

	public float minBubbleScaling = 0.2f;
	public float maxBubbleScaling = 0.4f;

	private float currentFlyHigh;
	private float currentIdleTimer;
	private float currentFlySpeed;
	private Vector3 savedStartPosition;

	private tk2dAnimatedSprite bubbleSprite;

	private bool reset;

	// Use this for initialization
	void Start ()
	{
		savedStartPosition = this.transform.position;
		this.bubbleSprite = this.GetComponent<tk2dAnimatedSprite>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the idle deadline is in the future, the bubble neither moves nor resets.
		if (this.currentIdleTimer > Time.time)
		{
			return;
		}
		
		if (reset)
		{
			if (!bubbleSprite.isPlaying())
			{
				this.transform.position = savedStartPosition;
				SetVariables();
				bubbleSprite.spriteId = bubbleSprite.GetSpriteIdByName("Common_Acid_Bubble_00");
				this.currentIdleTimer = Time.time + Random.Range(this.minIdleSeconds, this.maxIdleSeconds);
				reset = false;
			}
			return;
		}

		// Height and speed are zero until the first reset, so on the first frame the target is
		// already reached and the bubble pops before its first real rise.
		this.transform.position += Vector3.up * Time.deltaTime * currentFlySpeed;
		if (this.transform.position.y >= savedStartPosition.y + currentFlyHigh)
		{
			this.bubbleSprite.Play("Acid_Bubble_Animation");
			reset = true;
		}
	}

	private void SetVariables()
	{
		this.currentFlyHigh = Random.Range(minFlyHigh, maxFlyHigh);
		this.currentFlySpeed = Random.Range(minFlySpeed, maxFlySpeed);
		float scaling = Random.Range(minBubbleScaling, maxBubbleScaling);
		this.transform.localScale = new Vector3(scaling, scaling, 1.0f);
	}
}
