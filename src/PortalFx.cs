/*
 * Spins two rings around a shared pivot in opposite directions, by degrees per frame rather than
 * per second. RotateFaster switches both rings to 10 degrees per frame for 24 frames and plays the
 * attached sound. GetAutoMoveCamera exposes the inspector flag.
 */
using UnityEngine;

class PortalFx : MonoBehaviour
{
	private const float ROTATE_FASTER_SPEED = 10.0f;
	private const int FRAMES_ROTATE_FASTER = 24;
	
	public Transform outerRing;
	public Transform innerRing;
	public Transform rotateAround;

	public float outerRingSpeed = 0.05f;
	public float innerRingSpeed = 0.15f;
	private int framesRotateFaster;

	private AudioSource portalSound;
	
	public bool autoMoveCamera = true;

	void Start()
	{
		this.portalSound = this.GetComponent<AudioSource>();
	}

	void Update ()
	{
		if (this.outerRing != null)
		{
			if (this.framesRotateFaster > 0)
			{
				outerRing.RotateAround (rotateAround.position, Vector3.forward, ROTATE_FASTER_SPEED);
			}
			else
			{
				outerRing.RotateAround (rotateAround.position, Vector3.forward, this.outerRingSpeed);
			}
		}
		if (this.innerRing != null)
		{
			if (this.framesRotateFaster > 0)
			{
				innerRing.RotateAround (rotateAround.position, Vector3.back, ROTATE_FASTER_SPEED);
			}
			else
			{
				innerRing.RotateAround (rotateAround.position, Vector3.back, this.innerRingSpeed);
			}
		}
		// The counter drops after rotating, so RotateFaster gives exactly 24 fast frames. Calling
		// it again during a burst restarts the count at 24.
		if (framesRotateFaster > 0)
		{
			framesRotateFaster--;
		}
	}

	public void RotateFaster()
	{
		this.framesRotateFaster = FRAMES_ROTATE_FASTER;

		if (this.portalSound != null)
		{
			this.portalSound.Play();
		}
	}

	public bool GetAutoMoveCamera()
	{
		return this.autoMoveCamera;
	}
}
