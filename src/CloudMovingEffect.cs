/*
 * Scrolls the object left at speed units per second and jumps it back to respawnX when it reaches
 * despawnX.
 */
using UnityEngine;

class CloudMovingEffect : MonoBehaviour {
	
	public float respawnX = 6;
	public float despawnX = -3;
	public float speed = 0.1f;
	
	void Update () {
		transform.Translate(Vector3.left * Time.deltaTime * speed);
		if(transform.position.x <= despawnX) {
			transform.position = new Vector3(respawnX, transform.position.y, transform.position.z);
		}
	}

}
