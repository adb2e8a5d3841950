/*
 * Records the start position. After Respawn is called, it waits idleFrames updates, then clears
 * any rigidbody motion and moves the object back to that position.
 */
using UnityEngine;

class RespawnObject : MonoBehaviour
{
	public int idleFrames = 30;
	
	private Vector3 respawnPoint;
	private int currentIdleTimer = 0;
	
	void Start()
	{
		respawnPoint = transform.position;
	}
	
	void Update()
	{
		if (currentIdleTimer > 0)
		{
			currentIdleTimer--;
			
			if (currentIdleTimer == 0)
			{
				if (rigidbody != null)
				{
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
				}
				transform.position = respawnPoint;
			}
		}
	}
	
	public void Respawn()
	{
		// Calling again during a countdown restarts it; with idleFrames at zero, nothing happens.
		currentIdleTimer = idleFrames;
	}
}
