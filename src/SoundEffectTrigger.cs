/*
 * Plays the assigned sound whenever a collider tagged Player enters this trigger, if a sound is
 * set.
 */
using UnityEngine;

public class SoundEffectTrigger : MonoBehaviour 
{
	public AudioSource soundFx;
	
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag == "Player" && soundFx != null)
		{
			soundFx.Play();
		}
	}
}
