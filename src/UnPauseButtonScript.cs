/*
 * Resume button paired with the pause button: a press on its collider shrinks it to 0.9. A release
 * on it plays its sound, stops the audio themes, moves the pause screen to (-20, 0, -15) and sets
 * Time.timeScale back to 1. Unlike the pause button, Update has no time-scale check, so it
 * responds while the game is paused.
 */
using UnityEngine;

class UnPauseButtonScript : MonoBehaviour
{
	public Camera viewCamera;
	
	readonly Vector3 pauseScreenPosition = new Vector3(-20.0f, 0.0f, -15.0f);
	
	Transform pauseScreen;
	bool wasDown;
	
	AudioSource buttonSound;
	AudioThemeScript audioThemeScript;
	
	void Start()
	{
		if(viewCamera == null)
			viewCamera = Camera.main;
		
		// Unlike the pause button, the sound comes from this object itself.
		buttonSound = GetComponent<AudioSource>();
		
		GameObject pauseScreenObject = GameObject.FindGameObjectWithTag("PauseScreen");
		if(pauseScreenObject != null)
		{
			pauseScreen = pauseScreenObject.transform;
		}
		
		GameObject audioTheme = GameObject.FindGameObjectWithTag("AudioTheme");
		if(audioTheme != null)
		{
			audioThemeScript = audioTheme.GetComponent<AudioThemeScript>();
		}
	}
	
	void Update()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android)
		{
			for(int i=0;i<Input.touchCount;++i)
			{
				Touch touch = Input.GetTouch(i);
				switch(touch.phase)
				{
				case TouchPhase.Began:
					ScaleButton(touch.position);					
					break;
				case TouchPhase.Ended:
					// UnPauseLevel must see wasDown before ReScaleButton clears it.
					UnPauseLevel(touch.position);
					ReScaleButton();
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
			{
				ScaleButton(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0))
			{	
				UnPauseLevel(Input.mousePosition);
				ReScaleButton();				
			}
		}
	}
	
	void ScaleButton(Vector3 position)
	{
		Ray ray = viewCamera.ScreenPointToRay(position);
		RaycastHit raycastHit;
		if(this.collider.Raycast(ray, out raycastHit, 100000000.0f))
		{
			transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
			wasDown = true;			
		}
	}
	
	void UnPauseLevel(Vector3 position)
	{
		// Only a release that follows a press on the button can resume the game.
		if(wasDown)
		{
			Ray ray = viewCamera.ScreenPointToRay(position);
			RaycastHit raycastHit;
			if(this.collider.Raycast(ray, out raycastHit, 100000000.0f))
			{
				if(buttonSound != null)
				{
					buttonSound.Play();
				}
				
				if(audioThemeScript != null)
				{
					audioThemeScript.StopThemes();
				}
				
				pauseScreen.position = pauseScreenPosition;
				// Restoring a scale of 1 also lets the pause button accept input again.
				Time.timeScale = 1.0f;
			}
		}
	}
	
	void ReScaleButton()
	{
		if(wasDown)
		{
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);	
		}
		wasDown = false;
	}
}
