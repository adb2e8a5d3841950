/*
 * Pushes the player and GravBox-tagged bodies sideways while they are inside this trigger. On
 * entry it stores one direction per kind: the player's is opposite the sign of its x scale, and a
 * box's is its horizontal direction of travel. On player entry it also stops the body, marks the
 * player as sliding and raises the audio pitch. OnTriggerStay applies the push each physics step,
 * either as a force or as a direct move. OnTriggerExit clears the direction, restores the pitch
 * and the sliding flag. Each stored direction is shared by every collider with that tag.
 */
using UnityEngine;

public class SlideTriggerScript : MonoBehaviour {
	
	public float slideSpeed = 18.0f;
	public bool usePhysics = true;
	public float withoutPhysicsPitch = 0.5f;

	private Vector3 forceVectorPlayer;
	private Vector3 forceVectorBox;
	private AudioSource slideAudio;
	private PlayerControlScript playerControl;
	/// <summary>
	/// Read in Start and restored when the player leaves. Each player entry adds
	/// withoutPhysicsPitch on top of the current pitch.
	/// </summary>
	private float savedPitch;
	
	void Start()
	{
		slideAudio = GetComponent<AudioSource>();
		if (slideAudio != null)
		{
			savedPitch = slideAudio.pitch;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "GravBox" && other.rigidbody != null && !other.collider.isTrigger)
		{
			// Boxes moving faster than 0.1 left or right are stopped and then pushed further the
			// same way. Slower boxes get a zero direction, which OnTriggerStay ignores.
			if (other.rigidbody.velocity.x > 0.1f)
			{
				other.rigidbody.velocity = Vector3.zero;
				forceVectorBox = Vector3.right;
		    }
			else if (other.rigidbody.velocity.x < -0.1f)
			{
				other.rigidbody.velocity = Vector3.zero;
				forceVectorBox = Vector3.left;
				
			}
			else
			{
				forceVectorBox = Vector3.zero;
			}
		}
		if (other.gameObject.tag == "Player" && other.rigidbody != null && !other.collider.isTrigger)
		{
			playerControl = other.transform.GetComponent<PlayerControlScript>();
			if (playerControl != null)
			{
				playerControl.SetSliding(true);
			}
			
			other.rigidbody.velocity = Vector3.zero;
			// A positive x scale pushes left and a negative one pushes right. A zero scale stores
			// no push.
			if (other.transform.localScale.x > 0.0f)
		    {
				forceVectorPlayer = Vector3.left;
		    }
			else if (other.transform.localScale.x < 0.0f)
			{
				forceVectorPlayer = Vector3.right;				
			}
			else
			{
				forceVectorPlayer = Vector3.zero;
			}
			if (slideAudio != null)
			{
				slideAudio.pitch += withoutPhysicsPitch;
				slideAudio.Play();
			}
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if (forceVectorPlayer != Vector3.zero && other.gameObject.tag == "Player" && other.rigidbody != null && !other.collider.isTrigger)
		{
			if (!usePhysics)
			{
				// Moves slideSpeed units per second. Inside physics callbacks Time.deltaTime
				// equals the fixed step, so 18 × 0.02 gives 0.36 per step.
				other.rigidbody.MovePosition(other.transform.position + forceVectorPlayer * Time.deltaTime * slideSpeed);
			}
			else
			{
				// Adds a constant force of slideSpeed along the stored direction each step.
				other.rigidbody.AddForce(forceVectorPlayer * slideSpeed);
			}
		}
		if (forceVectorBox != Vector3.zero && other.gameObject.tag == "GravBox" && other.rigidbody != null && !other.collider.isTrigger)
		{
			if (!usePhysics)
			{
				other.rigidbody.MovePosition(other.transform.position + forceVectorBox * Time.deltaTime * slideSpeed);
			}
			else
			{
				other.rigidbody.AddForce(forceVectorBox * slideSpeed);
			}
		}		
	}
	
	void OnTriggerExit(Collider other)
	{
		// Checks only the tag and the stored direction, so any Player-tagged collider leaving ends
		// the slide.
		if (forceVectorPlayer != Vector3.zero && other.gameObject.tag == "Player")
		{
			forceVectorPlayer = Vector3.zero;
			if (slideAudio != null)
			{
				slideAudio.pitch = savedPitch;
			}
			
			if (playerControl != null)
			{
				playerControl.SetSliding(false);
			}
		}
		
		if (forceVectorBox != Vector3.zero && other.gameObject.tag == "GravBox")
		{
			forceVectorBox = Vector3.zero;
		}
	}
}
