/*
 * Pushes the player and GravBox-tagged bodies along direction while they touch this collider.
 * Entering zeroes the body's velocity and arms a force vector for that kind of body. Staying adds
 * a constant force, or moves the body kinematically at slideSpeed units per second. Exiting
 * disarms the vector and, for the player, clears sliding.
 */
using UnityEngine;

public class SlideColliderrScript : MonoBehaviour
{
	public float slideSpeed = 18f;
	public bool usePhysics = true;
	public Vector3 direction = Vector3.left;

	/// <summary>
	/// Zero means disarmed. There is one vector per kind because a player and a box can touch at
	/// the same time.
	/// </summary>
	private Vector3 forceVectorPlayer;
	private Vector3 forceVectorBox;
	
	/// <summary>
	/// Only the last player that entered is kept, and it receives SetSliding(false) on exit.
	/// </summary>
	private PlayerControlScript playerControl;
	
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "GravBox" && collision.rigidbody != null && !collision.collider.isTrigger)
		{
			collision.rigidbody.velocity = Vector3.zero;
			forceVectorBox = this.direction;
		}
		if (collision.gameObject.tag == "Player" && collision.rigidbody != null && !collision.collider.isTrigger)
		{
			this.playerControl = collision.transform.GetComponent<PlayerControlScript>();
			if (this.playerControl != null)
			{
				this.playerControl.SetSliding(true);
			}
			collision.rigidbody.velocity = Vector3.zero;
			forceVectorPlayer = this.direction;
		}
	}
	
	private void OnCollisionStay(Collision collision)
	{
		if (forceVectorPlayer != Vector3.zero && collision.gameObject.tag == "Player" && collision.rigidbody != null && !collision.collider.isTrigger)
		{
			if (!this.usePhysics)
			{
				// Scaling by deltaTime gives a fixed speed: slideSpeed 18 along Vector3.left with
				// a 0.02 s step moves 0.36 units per step.
				collision.rigidbody.MovePosition(collision.transform.position + forceVectorPlayer * Time.deltaTime * this.slideSpeed);
			}
			else
			{
				// AddForce uses the default force mode, so heavier bodies accelerate less.
				collision.rigidbody.AddForce(forceVectorPlayer * this.slideSpeed);
			}
		}
		if (forceVectorBox != Vector3.zero && collision.gameObject.tag == "GravBox" && collision.rigidbody != null && !collision.collider.isTrigger)
		{
			if (!this.usePhysics)
			{
				collision.rigidbody.MovePosition(collision.transform.position + forceVectorBox * Time.deltaTime * this.slideSpeed);
			}
			else
			{
				collision.rigidbody.AddForce(forceVectorBox * this.slideSpeed);
			}
		}
	}
	
	private void OnCollisionExit(Collision collision)
	{
		if (forceVectorPlayer != Vector3.zero && collision.gameObject.tag == "Player")
		{
			forceVectorPlayer = Vector3.zero;
			if (this.playerControl != null)
			{
				this.playerControl.SetSliding(false);
			}
		}
		if (forceVectorBox != Vector3.zero && collision.gameObject.tag == "GravBox")
		{
			forceVectorBox = Vector3.zero;
		}
	}
}
