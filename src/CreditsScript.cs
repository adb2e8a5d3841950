/*
 * Scrolls the object upward at about moveVelocity units per second with a per-frame lerp.
 */
using UnityEngine;

class CreditsScript : MonoBehaviour
{
	private readonly Vector3 direction = Vector3.up;
	public float moveVelocity = 0.02f;
	
	void Update()
	{
		transform.position = Vector3.Lerp(transform.position, transform.position + direction, Time.deltaTime * moveVelocity);
	}
}
