/*
 * Quit button for Android: on other platforms it removes itself in Start. A press that lands on
 * the collider arms the button and shows the pressed sprite at 0.9 scale. A release that also
 * lands on it plays the click and quits the application. A release elsewhere, or a cancelled
 * touch, restores the normal look. The shared wasDown flag links press and release.
 */
using UnityEngine;

public class ExitButtonScript : MonoBehaviour
{
	public Camera viewCamera;
	
	const string NORMAL_BUTTON_ON = "UI_Menu_Button_Default_ON_01";
	const string NORMAL_BUTTON_OFF = "UI_Menu_Button_Default_OFF_01";
	
	
	bool wasDown;
	tk2dSprite sprite;
	AudioSource clickSound;
	
	void Start()
	{
		if(Application.platform != RuntimePlatform.Android)
		{
			// Destroy takes effect at the end of the frame, so the component lookups below still
			// run.
			Destroy(gameObject);
		}
		
		clickSound = GetComponent<AudioSource>();		
		sprite = GetComponent<tk2dSprite>();
	}
	
	void Update()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// Began only arms the button. Ended counts as a click, but only while it is armed;
			// Canceled resets the button.
			for(int i=0;i<Input.touchCount;++i)
			{
				Touch touch = Input.GetTouch(i);
				switch(touch.phase)
				{
				case TouchPhase.Began:					
					SafeHitInfo(touch.position);
					break;
				case TouchPhase.Ended:
					OnExitButtonClicked(touch.position);					
					break;
				case TouchPhase.Canceled:
					ResetButton();
					break;
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				SafeHitInfo(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0))
			{	
				OnExitButtonClicked(Input.mousePosition);
			}
		}
	}
	
	void OnExitButtonClicked(Vector3 position)
	{
		// Releases that did not start with a press on the button are ignored.
		if(wasDown)
		{
			Ray ray = GetViewCamera().ScreenPointToRay(position);
			RaycastHit raycastHit;
			// Raycasting only against this collider tests the button alone, even if other
			// colliders lie in front of it.
			if(this.collider.Raycast(ray, out raycastHit, 100000000.0f))
			{
				if(clickSound != null)
				{
					if(!clickSound.isPlaying)
						clickSound.Play();
				}
				
				Application.Quit();
			}
			else
			{
				ResetButton();
			}
		}
	}
	
	void ResetButton()
	{
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);	
		sprite.spriteId = sprite.GetSpriteIdByName(NORMAL_BUTTON_OFF);	
		wasDown = false;
	}
	
	/// <summary>
	/// Arms the button only when the press point hits this collider; misses leave the state
	/// unchanged.
	/// </summary>
	void SafeHitInfo(Vector3 position)
	{
		Ray ray = GetViewCamera().ScreenPointToRay(position);
		RaycastHit raycastHit;
		if(this.collider.Raycast(ray, out raycastHit, 100000000.0f))
		{
			transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);	
			sprite.spriteId = sprite.GetSpriteIdByName(NORMAL_BUTTON_ON);			
			wasDown = true;
		}
	}
	
	/// <summary>
	/// Falls back to the main camera on every call while no camera is assigned.
	/// </summary>
	Camera GetViewCamera()
	{
		if(viewCamera == null)
			return Camera.main;
		return viewCamera;
	}
}
