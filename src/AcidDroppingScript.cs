/*
 * Animates a dripping acid drop: after a random idle delay the parent sprite plays its topping
 * animation, then this object falls under gravity. When it hits anything that is not a player or a
 * trap, it resets to its start position. Touching the player kills them with the acid death type.
 */
using UnityEngine;

public class AcidDroppingScript : MonoBehaviour
{
	private const int SLIME_REG_FRAMES = 3;
	
	public float idleSecondsMin = 1f;
	public float idleSecondsMax = 3f;
	
	public AudioSource dropSound;
	public AudioSource splashOnGroundSound;
	
	private tk2dAnimatedSprite acidOriginSprite;
	private tk2dAnimatedSprite acidDroppingSprite;
	
	private float idleTimer;
	private Vector3 savedPosition;
	private bool slimeIsDrippingOff = false;
	/// <summary>
	/// Frame countdown after a drop is released before the parent returns to its regular animation;
	/// -1 means no countdown is running.
	/// </summary>
	private int slimeReg = -1;
	
	// Use this for initialization
	void Start ()
	{
		acidOriginSprite = transform.parent.GetComponent<tk2dAnimatedSprite>();
		acidDroppingSprite = GetComponent<tk2dAnimatedSprite>();
		
		savedPosition = transform.position;
		idleTimer = Time.time + Random.Range(idleSecondsMin, idleSecondsMax);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The countdown branches come before the idle check. A new random idle delay therefore
		// starts only when Slime_Reg plays, on the fourth update after release.
		if (slimeReg == 0)
		{
			acidOriginSprite.Play("Slime_Reg");
			slimeReg = -1;
			idleTimer = Time.time + Random.Range(idleSecondsMin, idleSecondsMax);
		}
		else if (slimeReg > 0)
		{
			slimeReg--;
		}
		else if (idleTimer < Time.time)
		{
			if (!slimeIsDrippingOff)
			{
				acidOriginSprite.Play("Slime_Topping");
				slimeIsDrippingOff = true;
			}
			else if (slimeIsDrippingOff && !acidOriginSprite.isPlaying())
			{
				transform.position = savedPosition;
				rigidbody.useGravity = true;
				acidDroppingSprite.Play("Slime_Dropping");
				
				if (dropSound != null)
				{
					dropSound.Play();
				}
				
				slimeIsDrippingOff = false;
				
				slimeReg = SLIME_REG_FRAMES;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			other.GetComponent<PlayerControlScript>().Death(DeathTypes.Acid);
		}
		else if (other.gameObject.tag != "Trap")
		{
			acidDroppingSprite.Play("Slime_Off");
			rigidbody.useGravity = false;
			rigidbody.velocity = Vector3.zero;
			transform.position = savedPosition;

			if (splashOnGroundSound != null)
			{
				splashOnGroundSound.Play();
			}
		}
	}
}
