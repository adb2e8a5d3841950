/*
 * Keeps the first instance's object alive across scene loads. The static flag means later
 * instances stay tied to their own scene.
 */
using UnityEngine;

class PauseScreenScript : MonoBehaviour 
{
	private static bool loaded = false;

	void Awake ()
	{
		if (! loaded)
		{
			DontDestroyOnLoad (this.transform.gameObject);
			loaded = true;
		}
	}
}
