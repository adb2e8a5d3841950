/*
 * Turns a press on this object into progress for one of three enemy achievements. A press is
 * raycast against the object's own collider; a hit plays the click sound, advances the achievement
 * picked in the inspector and shrinks the object slightly. Android and iPhone use touches, and
 * other platforms use the left mouse button. The achievement system is looked up once in Start, so
 * with no object tagged GameCenterManager presses still animate but record nothing.
 */
using UnityEngine;

internal class AchievementAddButtonScript : MonoBehaviour 
{
	public enum AchievementToAdd
	{
		Scientist,
		Wife,
		Child
	};
	
	public AchievementToAdd achievementToAdd;
	
	public Camera viewCamera;
		
	private AudioSource clickSound;
	
	private AchievementSystem achievementSystem;

	private bool clicked;

	// Use this for initialization
	void Start () 
	{
		// for click sound
		clickSound = GetComponent<AudioSource>();
		
		// achievements
		GameObject gameCenterManager = GameObject.FindGameObjectWithTag("GameCenterManager");
		if (gameCenterManager != null)
		{
			achievementSystem = gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Platform switch
		if(Application.platform == RuntimePlatform.Android 
			|| Application.platform == RuntimePlatform.IPhonePlayer
			) // touch support
		{
			for(int i = 0; i < Input.touchCount; i++)
			{
				// Touch phase
				Touch touch = Input.GetTouch(i);
				switch (touch.phase)
				{
					case TouchPhase.Began:
						AddAchievement(touch.position);
						break;
					default:
						// Once a hit has been registered, every touch phase other than Began
						// restores full scale, Moved and Stationary included. The shrink therefore
						// lasts only for the frame in which the touch starts.
						if (clicked)
						{
							this.transform.localScale = new Vector3(1f,1f,1f);
						}
						break;
				}
			}
		}
		// for debugging
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				AddAchievement(Input.mousePosition);
			}
			if (Input.GetMouseButtonUp(0))
			{
				if (clicked)
				{
					this.transform.localScale = new Vector3(1f,1f,1f);
				}
			}
		}
	}
	
	private void AddAchievement(Vector3 position)
	{
		Ray ray = GetViewCamera().ScreenPointToRay(position);
		RaycastHit hit;
		
		if (collider.Raycast(ray, out hit, 1e8f))
		{
			// click sound
			if (clickSound != null)
			{
				if (!clickSound.isPlaying)
				{
					clickSound.Play();
				}
			}
		
			if (achievementSystem != null)
			{
				switch (achievementToAdd)
				{
					case AchievementToAdd.Scientist:
						achievementSystem.AddAchievementProgressElement(Achievement.ENEMY_1);
						break;
					case AchievementToAdd.Wife:
						achievementSystem.AddAchievementProgressElement(Achievement.ENEMY_2);
						break;
					case AchievementToAdd.Child:
						achievementSystem.AddAchievementProgressElement(Achievement.ENEMY_3);
						break;
					default:
						// noop
						break;
				}
			}
			
			// Release sets the scale to exactly (1,1,1), not to whatever scale the object had in
			// the editor.
			this.transform.localScale = new Vector3(.99f,.99f,1f);
			clicked = true;
		}
		else
		{
			if (clicked)
			{
				this.transform.localScale = new Vector3(1f,1f,1f);
			}
		}
	}
	
	private Camera GetViewCamera()
	{
		if (viewCamera == null)
		{
			return Camera.main;
		}
		return viewCamera;
	}
}
