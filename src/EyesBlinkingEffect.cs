/*
 * Makes a mesh appear, blink and disappear on random timers. Start hides the renderer and waits a
 * random invisible span. The Invisible phase then shows the mesh and waits a random visible span.
 * Down and Up squash and restore the y scale frame by frame. After two blinks the mesh rests
 * visible for another random span, then the Visible phase hides it and the cycle restarts.
 * idleTimer is the one gate for every phase: nothing advances until Time.time passes it.
 */
using System;

using UnityEngine;

class EyesBlinkingEffect : MonoBehaviour
{
	private const int SCALE_TIMES = 2;
	
	private const int SCALE_FRAMES_UP = 4;
	
	private const int SCALE_FRAMES_DOWN = 3;
	
	private enum BlinkPhase { Invisible, Visible, Down, Up }
	
	/// <summary>
	/// This initial value is replaced in Start, which begins the cycle at Invisible.
	/// </summary>
	private BlinkPhase blinkPhase = BlinkPhase.Down;
	
	private MeshRenderer meshRenderer;
	
	private int blinkCount = 0;
	
	private int currentFrames = 0;
	
	private float idleTimer;
	
	public float idleSecondsMinInvisible = 1;
	
	public float idleSecondsMaxInvisible = 5;
	
	public float idleSecondsMinVisible = 1;
	
	public float idleSecondsMaxVisible = 2;
	
	void Start()
	{
		this.meshRenderer = this.GetComponent<MeshRenderer>();
		
		this.meshRenderer.enabled = false;
		
		// This is the first wait before the eyes appear.
		this.idleTimer = Time.time + UnityEngine.Random.Range(this.idleSecondsMinInvisible, this.idleSecondsMaxInvisible);
		
		this.currentFrames = SCALE_FRAMES_DOWN;
		
		this.blinkPhase = BlinkPhase.Invisible;
	}
	
	void Update()
	{
		// Down and Up never set the timer while they animate, so once it has passed they advance
		// one step on every rendered frame.
		if (this.idleTimer > Time.time)
		{
			return;
		}

		switch(this.blinkPhase)
		{
		case BlinkPhase.Visible:
			// If either invisible bound is zero or negative, the renderer stays on and no wait is
			// set, so the next frame passes through Invisible straight into a new visible wait.
			if(this.idleSecondsMinInvisible > 0 && this.idleSecondsMaxInvisible > 0)
			{
				this.meshRenderer.enabled = false;
				
				this.idleTimer = Time.time + UnityEngine.Random.Range(this.idleSecondsMinInvisible, this.idleSecondsMaxInvisible);
			}
			
			this.blinkPhase = BlinkPhase.Invisible;
			
			break;
		
		case BlinkPhase.Down:
			if(this.currentFrames > 0)
			{
				// Each step takes a third off the current height, so from 1 it goes 0.67, 0.33,
				// about 0. The last step sets exactly 0 to remove float drift.
				this.transform.localScale = new UnityEngine.Vector3(
					this.transform.localScale.x, 
					this.transform.localScale.y - 1.0f/SCALE_FRAMES_DOWN,
				 	this.transform.localScale.z);
				 
				this.currentFrames--;
				
				if(this.currentFrames == 0)
				{
					this.transform.localScale = new UnityEngine.Vector3(
						this.transform.localScale.x, 
						0.0f, 
						this.transform.localScale.z);
					
					this.blinkPhase = BlinkPhase.Up;
					
					this.currentFrames = SCALE_FRAMES_UP;
				}
			}
			break;
		
		case BlinkPhase.Up:
			if(this.currentFrames > 0)
			{
				// Each step adds a quarter, so from 0 it reaches 1 in four frames, and the last
				// step forces exactly 1.
				this.transform.localScale = new UnityEngine.Vector3(
					this.transform.localScale.x, 
					this.transform.localScale.y + 1.0f/SCALE_FRAMES_UP, 
					this.transform.localScale.z);
				 
				this.currentFrames--;
				
				if(this.currentFrames == 0)
				{
					this.transform.localScale = new UnityEngine.Vector3(
						this.transform.localScale.x, 
						1, 
						this.transform.localScale.z);
				
					this.blinkPhase = BlinkPhase.Down;
					
					this.currentFrames = SCALE_FRAMES_DOWN;
				 
					this.blinkCount++;

					// After SCALE_TIMES full blinks the count resets and the eyes stay open for a
					// random visible span before Visible hides them.
					if(this.blinkCount >= SCALE_TIMES)
					{
						this.blinkCount = 0;
						
						this.idleTimer = Time.time + UnityEngine.Random.Range(this.idleSecondsMinVisible, this.idleSecondsMaxVisible);
						
						this.blinkPhase = BlinkPhase.Visible;
					} 
				}
			}
			
			break;
		
		// The eyes are shown here and then wait a visible span before the first squash.
		case BlinkPhase.Invisible:
			this.meshRenderer.enabled = true;
			
			this.idleTimer = Time.time + UnityEngine.Random.Range(this.idleSecondsMinVisible, this.idleSecondsMaxVisible);
			
			this.blinkPhase = BlinkPhase.Down;
			
			break;
		
		default:
			break;
		}
	}
}
