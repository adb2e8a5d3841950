/*
 * Works as a press-and-release restart button. A press whose ray hits this collider shrinks it to
 * 0.8 and sets wasDown. A release over the same collider plays the parent's click sound, logs a
 * level reset event and reloads the current scene. A release elsewhere or a cancelled touch
 * restores the normal scale, and all input is ignored while time is scaled below 0.1.
 */
using UnityEngine;

class RestartButtonScript : MonoBehaviour
{
	public Camera viewCamera;

	private bool wasDown = false;
	private AudioSource buttonSound;
	private FlurryUpdater flurryUpdater = null;

	// Use this for initialization
	void Start ()
	{
		if(viewCamera == null)
			viewCamera = Camera.main;
		
		// The click sound comes from the parent object, so this button needs a parent.
		GameObject soundObj = transform.parent.gameObject;	
		buttonSound = soundObj.GetComponent<AudioSource>();
		GameObject flurryObj = GameObject.FindGameObjectWithTag("FlurryManager");
		if(flurryObj != null)
		{
			FlurryBehavior flurryBehavior = flurryObj.GetComponent<FlurryBehavior>();
			if(flurryBehavior != null)
			{
				flurryUpdater = flurryBehavior.updater;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Time.timeScale < 0.1f)
			return;

		if (Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.Android)
		{				
			// Every touch is handled, so any finger can press or release the button.
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				switch(touch.phase)
				{
				case TouchPhase.Began:
					ScaleButton(touch.position);
					break;
				case TouchPhase.Ended: 
					RestartLevel(touch.position);
					break;
				case TouchPhase.Canceled:
					ReScaleButton();
					break;
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
				ScaleButton(Input.mousePosition);
			if(Input.GetMouseButtonUp(0))
				RestartLevel(Input.mousePosition);
		}	
	}
	
	private void ScaleButton(Vector3 position)
	{
		Ray ray = viewCamera.ScreenPointToRay(position);
		RaycastHit hit;
		if(collider.Raycast(ray, out hit, 100000000.0f))
		{
			transform.localScale =  new Vector3(0.8f, 0.8f, 1.0f);
			wasDown = true;
		}
	}
	
	private void RestartLevel(Vector3 position)
	{
		if(wasDown)
		{
			Ray ray = viewCamera.ScreenPointToRay(position);
			RaycastHit hit;
			if(collider.Raycast(ray, out hit, 100000000.0f))
			{
				if(buttonSound != null)
					buttonSound.Play();
				if(flurryUpdater != null)
					flurryUpdater.LogLevelEvent(FlurryEvent.LEVEL_RESET, Application.loadedLevelName);
				Application.LoadLevel(Application.loadedLevel);
			}
			// Runs whether or not the release hit, so dragging off the button ends the press
			// without restarting.
			ReScaleButton();
		}	
	}
	
	private void ReScaleButton()
	{
		if(wasDown)
			transform.localScale =  new Vector3(1.0f, 1.0f, 1.0f);
		wasDown = false;
	}


}
