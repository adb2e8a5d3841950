/*
 * Slides a trophy from its starting local position toward moveToPosition, holds it, then slides it
 * back. Update drives this only after ShowAchievementTrophy, and Reset ends the cycle and waits
 * for the next call.
 */
using UnityEngine;
using System;

public class AchievementTrophyScript : MonoBehaviour {

	public Camera viewCamera;

	public Vector3 moveToPosition;
	public Vector3 finalPosition;
	public float moveSpeed = 4f;
	public float idleSecondsUp = 2f;

	bool started;
	Vector3 startPosition;

	float idleTimer;

	// Use this for initialization
	void Start () 
	{
		started = false;
		idleTimer = 0f;
		startPosition = transform.localPosition;
		if(viewCamera == null)
		{
			viewCamera = Camera.main;
		}

		float aspect = (float)Screen.width / (float)Screen.height;
		// Positions are adjusted only for aspects more than 0.01 away from 1.5. A 1920x1280 screen
		// keeps the authored values, while 1920x1080 (about 1.78) gets adjusted ones.
		if(System.Math.Abs(aspect - 1.5f) > 0.01)
		{
			moveToPosition = ButtonAdjustScript.AdjustPositionLocal(aspect, moveToPosition);
			finalPosition = ButtonAdjustScript.AdjustPositionLocal(aspect, finalPosition);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!started) {
			return;
		}

		if (idleTimer <= 0f) {
			// Each frame Lerp covers the fraction deltaTime*moveSpeed of the remaining distance,
			// about 6.7% at 60 fps with speed 4, so the motion slows as it nears the target.
			transform.localPosition = Vector3.Lerp (transform.localPosition, moveToPosition, Time.deltaTime * moveSpeed);

			if (Vector3.Distance (transform.localPosition, moveToPosition) < 0.01f) {
				// Snaps to finalPosition rather than moveToPosition, then schedules the return
				// idleSecondsUp seconds ahead. Until then neither branch moves the trophy.
				transform.localPosition = finalPosition;
				idleTimer = Time.time + idleSecondsUp;
			}
		}

		if (idleTimer > 0f && idleTimer < Time.time) {
			transform.localPosition = Vector3.Lerp (transform.localPosition, startPosition, Time.deltaTime * moveSpeed);

			if (Vector3.Distance (transform.localPosition, startPosition) < 0.01f) {
				Reset ();
			}
		}
	}

	public void ShowAchievementTrophy()
	{
		started = true;
	}

	public void Reset()
	{
		started = false;
		idleTimer = 0f;
		transform.localPosition = startPosition;
	}
}
