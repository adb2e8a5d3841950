/*
 * Pause button: a press on its collider shrinks it to 0.8. A release on it plays the click,
 * switches to the menu theme, moves the tagged pause screen to (-10, 0, -15) and sets
 * Time.timeScale to 0. Update ignores input while timeScale is below 0.1, so the button does
 * nothing while paused; UnPauseButtonScript restores the time scale.
 */
using UnityEngine;

class PauseButtonScript : MonoBehaviour
{
	public Camera viewCamera;
	
	readonly Vector3 pauseScreenPosition = new Vector3(-10.0f, 0.0f, -15.0f);
	
	Transform pauseScreen;
	bool wasDown;
	AudioSource buttonSound;
	AudioThemeScript audioThemeScript;
	
	void Start()
	{
		if(viewCamera == null)
			viewCamera = Camera.main;
		
		// The click sound is read from the parent object, not from this one.
		buttonSound = transform.parent.GetComponent<AudioSource>();
		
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
		// This also blocks input during any slow motion below 0.1.
		if(Time.timeScale < 0.1f)
			return;
		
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
					// PauseLevel runs before ReScaleButton because ReScaleButton clears the
					// wasDown flag that PauseLevel checks.
					PauseLevel(touch.position);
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
				PauseLevel(Input.mousePosition);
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
			transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
			wasDown = true;			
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
	
	void PauseLevel(Vector3 position)
	{
		// Without a tagged pause screen, the button only animates and never pauses.
		if(wasDown && pauseScreen != null)
		{
			Ray ray = viewCamera.ScreenPointToRay(position);
			RaycastHit raycastHit;
			if(this.collider.Raycast(ray, out raycastHit, 100000000.0f))
			{
				if(buttonSound != null)
				{
					if(Time.timeScale > 0.0f)
						buttonSound.Play();
				}
				
				if(audioThemeScript != null)
				{
					audioThemeScript.PlayMenuTheme(true);
				}
				
				pauseScreen.position = pauseScreenPosition;
				// A time scale of 0 stops scaled time and physics, and the check at the top of
				// Update then disables this button.
				Time.timeScale = 0.0f;
			}
		}
	}
}
