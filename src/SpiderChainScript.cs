/*
 * When the player or a GravBox touches this chain, it calls LooseChain on the linked spider's
 * SpiderScript. A solid collision also disables the chain's collider and lets its rigidbody fall
 * under gravity.
 */
using UnityEngine;

public class SpiderChainScript : MonoBehaviour 
{
	public Transform spider;
	
	void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.tag == "Player" || other.gameObject.tag == "GravBox")
		{
			SpiderScript spiderScript = spider.GetComponent<SpiderScript>();
			if (spiderScript != null)
			{
				spiderScript.LooseChain();
			}
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "GravBox")
		{
			collider.enabled = false;
			
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			
			SpiderScript spiderScript = spider.GetComponent<SpiderScript>();
			if (spiderScript != null)
			{
				spiderScript.LooseChain();
			}
		}
	}
}
