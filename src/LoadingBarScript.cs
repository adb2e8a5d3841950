/*
 * Keeps a loading bar only on single-core Android devices and destroys it everywhere else. The
 * surviving bar persists across scene loads and shows itself at the main camera on wake. Show
 * disables the camera tagged GuiCamera_UI and moves the bar. Reset returns the bar to where it
 * started.
 */
using UnityEngine;

class LoadingBarScript : MonoBehaviour
{
	Vector3 startPosition;
	
	void Awake ()
	{
		if (Application.platform != RuntimePlatform.Android || SystemInfo.processorCount > 1)
		{
			Destroy(gameObject);
			// The return stops the setup below from running on an object that is being destroyed.
			return;
		}

		DontDestroyOnLoad(gameObject);
				
		startPosition = transform.position;
		
		Show(Camera.main.transform.position);
	}
	
	public void Show (Vector3 newPosition)
	{
		GameObject go = GameObject.FindGameObjectWithTag("GuiCamera_UI");

		if(go != null)
		{
			Camera guiCamera = go.camera;
			guiCamera.enabled = false;
		}

		transform.position = newPosition;
	}
	
	public void Reset()
	{
		transform.position = startPosition;
	}
}
