using UnityEngine;

/// <summary>
/// Moves the platform back and forth between maxLeft and maxRight (world y when upDownMovement is
/// set, otherwise x) and turns at each end. SetStopped(true) holds it still.
/// </summary>
public class AutoMovingPlatformScript : MonoBehaviour {

	public bool upDownMovement = false;
	public float maxRight = 1f;
	public float maxLeft = -1f;
	public float speed = 1f;
	
	private float direction = 1f;
	private bool stopped = false;
	
	void FixedUpdate () {
		if(stopped){
			return;
		}
		Vector3 position = transform.position;
		float next = (upDownMovement ? position.y : position.x) + direction * speed * Time.deltaTime;
		if(next >= maxRight){
			next = maxRight;
			direction = -1f;
		}
		else if(next <= maxLeft){
			next = maxLeft;
			direction = 1f;
		}
		if(upDownMovement){
			rigidbody.MovePosition(new Vector3(position.x, next, position.z));
		} else {
			rigidbody.MovePosition(new Vector3(next, position.y, position.z));
		}
	}
	
	public void SetStopped(bool stopped) {
		this.stopped = stopped;
	}
}
