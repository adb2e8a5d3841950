/*
 * Kills the player, and for any death type other than Hole also kills objects named "Enemy_Rat",
 * when they enter or stay in this trigger.
 */
using UnityEngine;

public class DeathTriggerScript : MonoBehaviour
{
	public DeathTypes deathType = DeathTypes.Hole;
	public bool canKillStretchingPlayer = false;

	private void OnTriggerEnter ( Collider other )
	{
		if (other.gameObject.tag == "Player")
		{
			// A player collider that is itself a trigger is killed only when
			// canKillStretchingPlayer is set.
			if (this.canKillStretchingPlayer || other.collider.isTrigger == false)
			{
				other.GetComponent<PlayerControlScript>().Death(deathType);
			}
		}

		if (other.gameObject.tag == "Enemy" && this.deathType != DeathTypes.Hole && other.gameObject.name == "Enemy_Rat")
		{
			RatScript rat = other.GetComponent<RatScript>();
			rat.DeathRat();
		}
	}
	
	/// <summary>
	/// Repeats the enter checks on every physics step, so a body that becomes killable while
	/// already inside is still caught.
	/// </summary>
	void OnTriggerStay ( Collider other )
	{
		if (other.gameObject.tag == "Player")
		{
			if (this.canKillStretchingPlayer || other.collider.isTrigger == false)
			{
				other.GetComponent<PlayerControlScript>().Death(deathType);
			}
		}
		
		if (other.gameObject.tag == "Enemy" && this.deathType != DeathTypes.Hole && other.gameObject.name == "Enemy_Rat")
		{
			RatScript rat = other.GetComponent<RatScript>();
			rat.DeathRat();
		}
	}
}
