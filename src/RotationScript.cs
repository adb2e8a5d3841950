/*
 * Orbits this object around rotateAround about rotationDirection, turning rotationSpeed degrees
 * every frame.
 */
using UnityEngine;

internal class RotationScript : MonoBehaviour
{
	public float rotationSpeed = 1.0f;
	public Vector3 rotationDirection = Vector3.forward;
	public Transform rotateAround;
	
	private void Update()
	{
		transform.RotateAround(rotateAround.position, rotationDirection, rotationSpeed);
	}
}
