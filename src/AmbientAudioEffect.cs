/*
 * Plays a random clip from linkedClips at random intervals, only while the player body is idle and
 * time is not paused. Start schedules the first play only when a source and at least one clip
 * exist. Otherwise the timer stays zero and Update never fires.
 */
using UnityEngine;

class AmbientAudioEffect : MonoBehaviour
{
	public AudioSource playSource;
	public AudioClip[] linkedClips;
	public float idleTimerMax;
	public float idleTimerMin;

	private float currentIdleTimer;

	private PlayerControlScript playerControl;

	
	void Start ()
	{
		GameObject playerBody = GameObject.Find ("Body");
		if (playerBody != null && playerBody.tag == "Player")
		{
			this.playerControl = playerBody.GetComponent<PlayerControlScript>();
		}

		if (this.playSource != null && this.linkedClips != null && this.linkedClips.Length != 0)
		{
			this.currentIdleTimer = Time.time + Random.Range(this.idleTimerMin, this.idleTimerMax);
		}
	}
	
	void Update ()
	{
		if (Time.timeScale > 0 && this.currentIdleTimer > 0 && this.currentIdleTimer <= Time.time)
		{
			if (this.playerControl != null && this.playerControl.IsIdle())
			{
				int clipIndex = Random.Range(0, this.linkedClips.Length);
				this.playSource.clip = linkedClips[clipIndex];
				this.playSource.Play ();
			}

			// The next slot is scheduled whether or not a clip played, so a busy player simply
			// misses that slot.
			this.currentIdleTimer = Time.time + Random.Range(this.idleTimerMin, this.idleTimerMax);
		}
	}
}
