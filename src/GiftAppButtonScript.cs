/*
 * An iPhone-only button (it is also kept in the Windows editor) that asks the shop system to gift
 * this app. It uses the same pattern as the Game Center button: a press on the collider shrinks it
 * and sets wasDown, and a release on the collider plays the click and calls GiftThisApp.
 * ResetButton restores the scale. No sprite is swapped; only the scale changes.
 */
using UnityEngine;

class GiftAppButtonScript : MonoBehaviour
{			
	public Camera viewCamera;
		
	private bool wasDown = false;
	
	private tk2dSprite sprite;
	
	private AudioSource clickSound;
	
	private ShopSystem shopSystem;
		
	void Start ()
	{
		// On every other platform the object is removed at the end of the frame.
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.WindowsEditor)
		{
			Destroy(gameObject);
		}
		
		this.clickSound = GetComponent<AudioSource> ();
		
		this.sprite = GetComponent<tk2dSprite>();
		
		GameObject go = GameObject.FindGameObjectWithTag("StoreKitManager");

		if(go != null)
		{
			// When no object is tagged StoreKitManager, shopSystem stays null; presses still click
			// but gift nothing.
			this.shopSystem = go.GetComponent<ShopSystemBehavior>().shopSystem;
		}
	}

	void Update ()
	{
		// Here a finger that moves cancels the press, so dragging across the button never gifts.
		// The editor uses the left mouse button instead.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				UnityEngine.Touch touch = Input.GetTouch (i);
				switch(touch.phase)
				{
					case TouchPhase.Began:
						SafeHitInfo(touch.position);
						break;
					case TouchPhase.Ended:
						GiftApp(touch.position);
						break;
					case TouchPhase.Canceled:
					case TouchPhase.Moved:
						ResetButton();
						break;
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				SafeHitInfo(Input.mousePosition);
			}
			if (Input.GetMouseButtonUp(0))
			{
				GiftApp(Input.mousePosition);
			}
		}
	}
	
	void GiftApp(UnityEngine.Vector3 position)
	{
		if(wasDown)
		{
			UnityEngine.Ray ray = GetViewCamera ().ScreenPointToRay (position);
			UnityEngine.RaycastHit hit;
		
			if (collider.Raycast(ray, out hit, 100000000.0f))
			{
				if(clickSound != null)
				{
					if(! clickSound.isPlaying)
					{
						clickSound.Play ();
					}
				}
			   
				if(shopSystem != null)
				{
			     	shopSystem.GiftThisApp();
				}
			}
			
			// The reset runs after every release that follows a press, hit or not.
			ResetButton();
		}
	}
	
	void ResetButton()
	{
		this.transform.localScale = new UnityEngine.Vector3 (1,1,1);
		this.wasDown = false;
	}
	
	void SafeHitInfo(UnityEngine.Vector3 position)
	{		
		UnityEngine.Ray ray = GetViewCamera().ScreenPointToRay(position);
		UnityEngine.RaycastHit hit;
	
		if (collider.Raycast(ray, out hit, 100000000.0f))
		{
			this.transform.localScale = new UnityEngine.Vector3 (0.9f,0.9f,1);
			this.wasDown = true;
		}
	}
	
	/// <summary>
	/// Uses the assigned camera, or Camera.main when none is set.
	/// </summary>
	UnityEngine.Camera GetViewCamera ()
	{
		if (this.viewCamera == null)
		{
			return Camera.main;
		}

		return this.viewCamera;
	}
}
