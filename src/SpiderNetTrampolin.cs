/*
 * Trigger strip along a stretched net that launches bodies tagged Player, GravBox or Enemy. Awake
 * fetches the parent SpiderNetStretcher. Start uses it to compute a launch direction perpendicular
 * to the net and to add a trigger BoxCollider spanning its end points. OnTriggerEnter records the
 * body, plays the sound, and can zero its velocity or snap it to a fixed point. Update waits
 * BOUNCE_FRAMES frames, then launches the body through PlayerControlScript or a plain rigidbody
 * force.
 */
using UnityEngine;

class SpiderNetTrampolin : MonoBehaviour
{
	const int BOUNCE_FRAMES = 2;
	
	public float trampolinForce = 60.0f;
	public float colliderThickness = 0.01f;
	public float colliderExtraLength = 0.2f;
	public Transform fixedShootObjectPosition;
	public bool resetBouncerVelocity;
	
	readonly Color trampolinJumpDirectionColor = new Color(0.0f, 1.0f, 1.0f, 1.0f);
	
	AudioSource trampolinAudio;
	SpiderNetStretcher sns;
	Vector3 direction;
	Transform bouncer;
	int currentBounceFrameCounter;
	
	/// <summary>
	/// Done in Awake so sns is ready before Start uses it for the direction and the collider size.
	/// </summary>
	void Awake()
	{
		sns = transform.parent.GetComponent<SpiderNetStretcher>();
	}
	
	void Start ()
	{
		trampolinAudio = GetComponent<AudioSource>();
		SetDirection();	
		
	
		BoxCollider collider = gameObject.AddComponent("BoxCollider") as BoxCollider;
		if ( collider != null)
		{
			// The width is the horizontal span plus colliderExtraLength, and the centre is the net
			// midpoint relative to this object; e.g. start x 2, end x 6, own x 3 gives width 4.2
			// and centre x 1.
			collider.size = new Vector3(Mathf.Abs(sns.startPoint.position.x - 
				sns.endPoint.position.x) + colliderExtraLength, colliderThickness, 1.0f);
			collider.center = new Vector3((sns.startPoint.position.x + 
				(Mathf.Abs(sns.startPoint.position.x - 
					sns.endPoint.position.x) * 0.5f)) - transform.position.x, 0.0f, 0.0f);
			collider.isTrigger = true;
		}
	}
	        
	void OnDrawGizmos ()
	{
		SpiderNetStretcher sns = transform.parent.GetComponent<SpiderNetStretcher>();
		Gizmos.color = trampolinJumpDirectionColor;
		// Draws from the net midpoint, with length trampolinForce/100, e.g. 0.6 units for the
		// default force of 60.
		Vector3 v= new Vector3 ((sns.startPoint.position.x + (sns.endPoint.position.x - sns.startPoint.position.x)/2), 
			(sns.startPoint.position.y + (sns.endPoint.position.y - sns.startPoint.position.y)/2), sns.startPoint.position.z);
		Gizmos.DrawLine (v, v + (direction*(trampolinForce/100)));
	}
	
	void Update()
	{
		// During the wait, a newer entrant replaces bouncer and restarts the count, so only the
		// last body to enter is launched.
		if(currentBounceFrameCounter > 0)
		{
			--currentBounceFrameCounter;
		}
		else if(bouncer != null) 
		{
			PlayerControlScript playerControl = bouncer.GetComponent<PlayerControlScript>();
			if(playerControl != null)
			{
				playerControl.PlayerForceJump(
					direction, trampolinForce, true, 
					PlayerControlScript.ForceJumpObject.Trampolin);				
			}
			else if(bouncer.transform.rigidbody != null)
			{
				bouncer.rigidbody.AddForce(direction*trampolinForce);
			}
			
			// Clearing bouncer applies the launch once per entry.
			bouncer = null;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Only solid colliders with a rigidbody count, so trigger volumes passing through are
		// ignored.
		if(other.rigidbody != null && !other.collider.isTrigger)
		{			
			if( other.gameObject.tag == "Player" || 
				other.gameObject.tag == "GravBox" ||
				other.gameObject.tag == "Enemy")
			{
				if(trampolinAudio != null)
				{
					if(!trampolinAudio.isPlaying)
						trampolinAudio.Play();
				}
				
				bouncer = other.transform;
				
				if(resetBouncerVelocity)
					bouncer.rigidbody.velocity = Vector3.zero;
				
				if(fixedShootObjectPosition != null)
					bouncer.position = new Vector3(fixedShootObjectPosition.position.x,
						fixedShootObjectPosition.position.y, bouncer.position.z);
				
				currentBounceFrameCounter = BOUNCE_FRAMES;
			}
		}
	}
	
	void SetDirection ()
	{
		// Adding 90 degrees makes the direction normal to the net: rotation 0 gives (0,1), and 30
		// gives (-0.5,0.866); the object named "Collider_Bottom" pushes the opposite way.
		float angle = sns.zRotation + 90.0f;
		float radAngle = angle * (Mathf.PI / 180.0f);
		direction = new Vector3(Mathf.Cos(radAngle), Mathf.Sin(radAngle), 0.0f);
		if ( name == "Collider_Bottom" )
		{
			direction *= -1.0f;
		} 
	}
}
