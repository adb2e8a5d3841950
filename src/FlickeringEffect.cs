/*
 * Toggles a sprite on and off for random frame counts: 1 to maxSpritesOn−1 on and 1 to
 * maxSpritesOff−1 off, because the integer Random.Range excludes its maximum. It hides the sprite
 * by scaling it to zero and can swap two renderers.
 */
using UnityEngine;

class FlickeringEffect : MonoBehaviour
{
	public Transform sprite;
	public int maxSpritesOn = 24;
	public int maxSpritesOff = 6;
	public int idleTimer;
	public MeshRenderer spriteOn;
	public MeshRenderer spriteOff;

	private bool isOn;
	private int timerFrames;

	void Start()
	{
		this.isOn = true;
		this.timerFrames = Random.Range(1, maxSpritesOn);
	}
	
	void Update()
	{
		// The toggle happens when the counter is zero, so a count of 3 holds a state for four
		// frames (3, 2, 1, 0).
		if (this.timerFrames <= 0)
		{
			this.isOn = !this.isOn;
			if (this.isOn)
			{
				this.sprite.localScale = Vector3.one;
				this.timerFrames = Random.Range(1, maxSpritesOn);
				// The renderers swap only when both are assigned.
				if (this.spriteOn != null && this.spriteOff != null)
				{
					this.spriteOn.enabled = true;
					this.spriteOff.enabled = false;
				}
			}
			else
			{
				this.sprite.localScale = Vector3.zero;
				this.timerFrames = Random.Range(1, maxSpritesOff);
				if (this.spriteOn != null && this.spriteOff != null)
				{
					this.spriteOff.enabled = true;
					this.spriteOn.enabled = false;
				}
			}
		}
		else
		{
			this.timerFrames--;
		}
	}
}
