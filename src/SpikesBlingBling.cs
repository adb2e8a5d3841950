using UnityEngine;

internal class SpikesBlingBling : MonoBehaviour {

	public tk2dAnimatedSprite sprite ;
	public Transform[] points;
	public float idleSecondsStart = 2; // random time between start and end
	public float idleSecondsEnd = 5;
	private int nextPoint;

	private float timer;

	// Use this for initialization
	void Start () {
		// The first sparkle waits a random time between idleSecondsStart and idleSecondsEnd.
		timer = Time.time + Random.Range(idleSecondsStart, idleSecondsEnd);
	}

	// Update is called once per frame
	void Update () {
		if (timer < Time.time && sprite != null && points != null && points.Length > 0) {
			sprite.transform.position = points [nextPoint].position;
			sprite.Play ("SpikesBlingBling");
			nextPoint++;
			// Points are visited in order, wrapping back to the first.
			if (nextPoint >= points.Length) {
				nextPoint = 0;
			}
			timer = Time.time + Random.Range(idleSecondsStart, idleSecondsEnd);
		}
	}
}
