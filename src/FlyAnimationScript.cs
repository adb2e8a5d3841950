/*
 * Drives a fly's animation, buzz sound and eaten sequence. With an AutoMovingFlyScript, it plays
 * flight while the mover travels, stops the mover and idles on arrival, then requests the next
 * waypoint when the idle time runs out. Without one, it twitches in place at intervals with
 * alternating rotations and sometimes switches to flight. Touching the player attaches the fly to
 * the player's body, shrinks it for a few frames and destroys it.
 */
using UnityEngine;

public class FlyAnimationScript : MonoBehaviour {
	
	public float idleSecondsMin = 1.0f;
	public float idleSecondsMax = 3.0f;
	public float rotateRangeMin = 5.0f;
	public float rotateRangeStartFly = 14.0f;
	public float rotateRangeMax = 15.0f;
	public float extraTimeFlying = 5.0f;
	
	private const int FRAMES_TILL_DESTROY_FLY = 12;
	private const float FLY_SCALE_DOWN_FOR_EATING = 0.6f;
	private const float FLY_TO_PLAYER_DISTANCE = 0.3f;
	private const float FLY_PARACHUTE_EXTRA_DISTANCE = 0.1f;
	private const int BSSSST_FRAMES_FLY = 15;
	private int rotationMultiplier = -1;
	private tk2dAnimatedSprite flySprite;
	private AudioSource flyAudio;
	private bool flyAudioPlaying;
	/// <summary>
	/// -1 means the fly is not being eaten; a positive value counts frames down to destruction at
	/// zero.
	/// </summary>
	private int destroyInFrames = -1;
	private float idleTimer;
	private int bssstFramesCounter;

	private AutoMovingFlyScript autoMovingScript;
	
	// Use this for initialization
	void Start ()
	{
		flySprite = this.GetComponent<tk2dAnimatedSprite>();
		flyAudio = this.GetComponent<AudioSource>();
		autoMovingScript = this.GetComponent<AutoMovingFlyScript>();
		this.idleTimer = Time.time + Random.Range(this.idleSecondsMin, this.idleSecondsMax);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (this.destroyInFrames > 0)
		{
			// 12 / 1.33 is about 9.02, so shrinking runs while the counter goes from 9 to 1: nine
			// steps of 0.05 each, 0.45 in all, with a 0.025 shift each step.
			if (this.destroyInFrames < FRAMES_TILL_DESTROY_FLY / 1.33)
			{
				this.transform.localScale = new Vector3(this.transform.localScale.x - 0.05f, this.transform.localScale.y - 0.05f, this.transform.localScale.z);
				this.transform.localPosition = new Vector3(this.transform.localPosition.x + 0.025f, this.transform.localPosition.y, this.transform.localPosition.z);
			}
			this.destroyInFrames--;
			return;
		}
		else if (this.destroyInFrames == 0)
		{
			Destroy(this.gameObject);
			return;
		}
		
		if (this.flyAudio != null && this.bssstFramesCounter > 0)
		{
			this.bssstFramesCounter--;
			// The buzz started by an idle twitch stops after BSSSST_FRAMES_FLY (15) frames.
			if (this.bssstFramesCounter == 0 && this.flyAudioPlaying)
			{
				this.flyAudio.Stop();
				this.flyAudioPlaying = false;
			}
		}
		
		if (autoMovingScript != null)
		{
			if (!autoMovingScript.HasReachedPosition())
			{
				if (!flySprite.isPlaying())
				{
					flySprite.Play("FlyFlightAnimation");
				}
				if (this.flyAudio != null && !this.flyAudioPlaying)
				{
					this.flyAudio.Play();
					this.flyAudioPlaying = true;
				}
			}
			else
			{
				// With idleSecondsMax above zero, arrival stops the mover and starts an idle pose,
				// and later frames wait for idleTimer. With idleSecondsMax at zero or below, the
				// fly takes the next waypoint at once.
				if (autoMovingScript.IsFlying() && this.idleSecondsMax > 0.0f)
				{
					autoMovingScript.StopFlying();
					this.IdleTime();
				}
				else if (this.idleTimer < Time.time || this.idleSecondsMax <= 0.0f)
				{
					//begin flying
					autoMovingScript.SetNextWaypoint();
				}
			}
		}
		else
		{
			if (this.idleTimer < Time.time)
			{
				this.IdleTime();
			}
		}
	}

	public float IdleTime()
	{
		// rotationMultiplier flips sign each call, so twitches swing back and forth. With the
		// defaults (5–15), a draw above 14 happens about one time in ten, and a fly without a
		// mover then takes off for an extra 5 seconds.
		float rotate = Random.Range(this.rotateRangeMin, this.rotateRangeMax);
		this.transform.Rotate(0.0f, 0.0f, rotate * rotationMultiplier);
		this.rotationMultiplier *= -1;
		this.idleTimer = Time.time + Random.Range(this.idleSecondsMin, this.idleSecondsMax);
		if (autoMovingScript == null && rotate > this.rotateRangeStartFly)
		{
			this.transform.eulerAngles = Vector3.zero;
			this.flySprite.Play("FlyFlightAnimation");
			this.idleTimer += extraTimeFlying;
		}
		else
		{
			this.flySprite.Play("FlyIdleAnimation");
			this.bssstFramesCounter = BSSSST_FRAMES_FLY;
		}
		if (this.flyAudio != null && !this.flyAudioPlaying)
		{
			this.flyAudio.Play();
			this.flyAudioPlaying = true;
		}
		// Returns the new idle deadline in game time.
		return idleTimer;
	}
	
	void OnTriggerEnter( Collider other )
	{
		// The negative check keeps a fly from being eaten twice.
		if (other.gameObject.tag == "Player" && this.destroyInFrames < 0)
		{
			EatFly(other.transform);
		}
	}
	
	private void EatFly(Transform playerBody)
	{
		// Only a body that has a parent can eat the fly; otherwise nothing changes.
		Transform playerTransform = playerBody.parent;
		
		if (playerTransform != null)
		{
			if (this.autoMovingScript != null)
			{
				this.autoMovingScript.StopFlying();
			}
			if (this.flyAudio != null)
			{
				this.flyAudio.Stop();
			}
			float flyToPlayerDistance = 0;

			PlayerControlScript playerScript = playerBody.GetComponent<PlayerControlScript>();
			if (playerScript != null && playerScript.IsParachuting())
			{
				flyToPlayerDistance = FLY_PARACHUTE_EXTRA_DISTANCE;
			}

			// Snapping to the body before parenting puts the local origin at the body, so the
			// offset is 0.3 along local −x, and 0.1 higher when parachuting.
			this.transform.position = playerBody.position;
			this.transform.parent = playerBody;
			this.transform.localPosition = new Vector3(this.transform.localPosition.x - FLY_TO_PLAYER_DISTANCE, this.transform.localPosition.y + flyToPlayerDistance, this.transform.localPosition.z);
			if (playerScript != null)
			{
				playerScript.EatFly();
			}
			this.destroyInFrames = FRAMES_TILL_DESTROY_FLY;
		}
	}
}
