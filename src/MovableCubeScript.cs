/*
 * Lets the player grab and drag a physics cube with a touch or the mouse. Start builds a child
 * object with a trigger sphere that acts as the grab handle. Update reads input each frame and
 * moves the cube through ActivatePlatform, DragPlatform and ReleasePlatform, which share
 * platformState (Idle, then Activated, then Dragged, back to Idle) and switch gravity off while
 * the cube is held. Collisions with floor and platform objects play a sound, which stays muted for
 * the first frames.
 */
using UnityEngine;

public class MovableCubeScript : MonoBehaviour 
{
	public float controlColliderRadius = 0.2f;
	public float dragForce = 1f;
	public float minMagnitudeForSound = 0.01f;

	/// <summary>
	/// Number of Update calls the AudioSource stays muted after Start, so collisions in that span
	/// make no sound.
	/// </summary>
	private const int SOUND_MUTE_FRAMES = 30;

	private enum PlatformState
	{
		Idle,
		Activated,
		Dragged
	}
		
	private readonly Color moveRangeColor = new Color(1,0,1,1);
	
	public tk2dAnimatedSprite button;

	/// <summary>
	/// Child object carrying the trigger sphere; a press only grabs the cube when the raycast hits
	/// this object's collider.
	/// </summary>
	private GameObject controller = null;
	private PlatformState platformState = PlatformState.Idle;

	private TouchFx touchFx = null;
	private GlowEffect glow = null;

	/// <summary>
	/// Counts down once per Update from SOUND_MUTE_FRAMES; it is only set above zero when an
	/// AudioSource exists, so the unmute step never runs without one.
	/// </summary>
	private int soundMuteFrameCounter = 0;
	private AudioSource soundFx = null;

	void Start()
	{
		GameObject touchFxObject = GameObject.FindGameObjectWithTag("TouchFx");
		if(touchFxObject != null)
		{
			touchFx = touchFxObject.GetComponentInChildren<TouchFx>();
			// The glow is looked up only when the TouchFx object exists, because it is only hidden
			// and shown again while that effect is in use.
			glow = GetComponentInChildren<GlowEffect>();
		}

		soundFx = GetComponent<AudioSource>();
		if(soundFx!=null)
		{
			soundFx.mute = true;
			soundMuteFrameCounter = SOUND_MUTE_FRAMES;
		}

		// mobile control
		controller = new GameObject("MovableCubeController");
		controller.gameObject.tag = "Controller";
		controller.transform.parent = transform;
		// Set after parenting, so this is the world position the child ends up at, not an offset
		// from the cube.
		controller.transform.position = new Vector3(0, 0, -2);
	
		SphereCollider sphereCollider = controller.AddComponent("SphereCollider") as SphereCollider;
		if(sphereCollider != null)
		{
			sphereCollider.isTrigger = true;
			sphereCollider.radius = controlColliderRadius;
			// The center puts the sphere at the cube's position, 2 units in front, given in the
			// local space of the child.
			sphereCollider.center = controller.transform.InverseTransformPoint(transform.position + controller.transform.position);
		}
	}
	
	void Update()
	{
		if(soundMuteFrameCounter>0)
		{
			soundMuteFrameCounter--;
			if(soundMuteFrameCounter == 0)
			{
				soundFx.mute = false;
			}
		}

		// On phones only one touch is handled per frame: the one nearest the cube, picked by
		// GetBestTouch.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Input.touchCount > 0)
			{
				Touch touch = GetBestTouch();
				switch(touch.phase)
				{
				case TouchPhase.Began:
					{
						if(platformState == PlatformState.Idle)
						{
							ActivatePlatform(touch.position);
						}
					}
					break;
				case TouchPhase.Moved:
					{
						if(platformState == PlatformState.Activated || platformState == PlatformState.Dragged)
						{
							DragPlatform(touch.position);
						}
					}
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					{
						if(platformState != PlatformState.Idle)
						{
							ReleasePlatform();
						}
					}
					break;
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				if(platformState == PlatformState.Idle)
				{
					ActivatePlatform(Input.mousePosition);
				}
			}
			// Runs in the same frame as a successful press too, so the cube starts moving at once
			// and the state turns to Dragged.
			if(platformState == PlatformState.Activated || platformState == PlatformState.Dragged)
			{
				DragPlatform(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				if(platformState != PlatformState.Idle)
				{
					ReleasePlatform();
				}
			}
		}
	}

	/// <summary>
	/// Returns the touch whose world point lies closest to the cube; with one touch it returns that
	/// touch, and on equal distances the earlier index wins.
	/// </summary>
	private Touch GetBestTouch()
	{
		Touch touch = Input.GetTouch(0);
		if(Input.touchCount > 1)
		{
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
			float distance = Vector3.Distance(transform.position, touchPosition);

			for(int i=1;i<Input.touchCount;i++)
			{
				Touch _touch = Input.GetTouch(i);
				touchPosition = Camera.main.ScreenToWorldPoint(_touch.position);
				float _distance = Vector3.Distance(transform.position, touchPosition);
				if(_distance < distance)
				{
					touch = _touch;
					distance = _distance;
				}
			}
		}

		return touch;
	}

	private void ActivatePlatform(Vector3 position)
	{
		// Presses are ignored while Time.timeScale is 0.1 or below.
		if(Time.timeScale > 0.1f)
		{

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(position);
			if(Physics.Raycast(ray, out hit))
			{
				// Only the first object the ray hits counts, so another collider in front of the
				// handle blocks the grab.
				if(hit.collider.gameObject == controller)
				{
					if(button != null)
					{
						button.Play("ButtonOn");
					}
					
					if(touchFx != null && touchFx.UseTouchFx())
					{
						touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
						touchFx.SetActivated(true);
						if(glow != null)
						{
							glow.GetComponent<MeshRenderer>().enabled = false;
						}
					}

					// With gravity off the cube stays where it is dragged; ReleasePlatform turns
					// it back on.
					rigidbody.useGravity = false;
					platformState = PlatformState.Activated;
				}		
			}
		}
	}

	private void DragPlatform(Vector3 position)
	{
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(position);
		// Moves a fraction Time.deltaTime*dragForce of the gap toward the pointer, keeping the
		// cube's own z: with dragForce 1 and a 0.02 s frame it covers 2% of the gap; since Lerp
		// clamps to 1, a product of 1 or more snaps straight to the pointer.
		worldPosition = Vector3.Lerp(transform.position, new Vector3(worldPosition.x, worldPosition.y, transform.position.z), Time.deltaTime*dragForce);
        rigidbody.MovePosition(worldPosition);
		
		platformState = PlatformState.Dragged;
		
		// Unlike activation, this follows the pointer whenever TouchFx exists, whether or not
		// UseTouchFx is true.
		if(touchFx != null)
		{
			touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
		}
	}

	/// <summary>
	/// Undoes what ActivatePlatform set up, in the same order: button, touch effect and glow, then
	/// gravity, and finally the state back to Idle.
	/// </summary>
	private void ReleasePlatform()
	{
		if(button != null)
		{
			button.Play("ButtonOff");
		}
		
		if(touchFx != null && touchFx.UseTouchFx())
		{
			touchFx.SetActivated(false);
			if(glow != null)
			{
				glow.GetComponent<MeshRenderer>().enabled = true;
			}
		}

		rigidbody.useGravity = true;
		platformState = PlatformState.Idle;
	}

	void OnCollisionEnter(Collision collision)
	{
		// sound play start
		if(soundFx!=null && soundFx.isPlaying == false)
		{
			// A sound starts only if none is already playing and the cube moves faster than
			// minMagnitudeForSound, so resting contact stays silent.
			if(rigidbody.velocity.magnitude > minMagnitudeForSound)
			{
				if(collision.gameObject.tag == "Platform" || collision.gameObject.tag == "GravBox" || 
				   collision.gameObject.tag == "Floor" || collision.gameObject.tag == "SlipperyFloor" || 
				   collision.gameObject.tag == "MovingPlatform" || collision.gameObject.tag == "AutoMovingPlatform")
				{
					soundFx.Play();
				}
			}
		}
	}
}
