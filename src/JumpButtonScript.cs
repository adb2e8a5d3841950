/*
 * Drives one on-screen jump button. It reads the allowed count for its jump type from the level
 * attributes and shows one foreground and background pip per jump, up to eight, or an infinite
 * ring when the count is negative. It activates when tapped or clicked while the player is idle.
 * ResetButton hides the button and shrinks it to the initial scale; SetPosition, SetInitPosition
 * and FadeIn place and fade it in from outside. FinishInitButton then restores full scale and
 * alpha and draws the pips. PlayerJump and PlayerLanded track usage, and Update runs frame-counted
 * pulse and removal animations.
 */
using UnityEngine;

public class JumpButtonScript : MonoBehaviour
{
	private const int SCALE_BUTTON_FRAMES = 12;
	private const int REMOVE_BUTTON_FRAMES = 20;
	
	public Camera viewCamera;
	public GuiCameraScript.JumpType jumpType = GuiCameraScript.JumpType.BULL;
	public tk2dSprite jumpTypeSprite;
	
	/// <summary>
	/// True from ResetButton until FinishInitButton; while it is set, PlayerLanded does not start a
	/// pulse.
	/// </summary>
	private bool isInitializing = false;
	private bool jumpEnabled = false;
	/// <summary>
	/// Allowed jumps for this type; a negative value means unlimited, and zero removes the button
	/// during reset.
	/// </summary>
	private int numberOfJumps = 0;
	private int usedJumps = 0;
	private tk2dSprite sprite;
	private GuiCameraScript guiCameraScript;
	private PlayerControlScript playerControlScript;
	private JumpButtonArrangeScript jumpButtonArrange;
	/// <summary>
	/// Frame countdowns for the count-change pulse and the removal animation; -1 or 0 means the
	/// animation is idle.
	/// </summary>
	private int scaleButtonFrameCounter = -1;
	private int removeButtonFrameCounter = -1;
	private bool isRemoved = false;
	/// <summary>
	/// Remaining count last shown, so a landing pulses the button only when that count has changed.
	/// </summary>
	private int savedNumberOfJumps = -1;

	private AudioSource buttonSound;
	/// <summary>
	/// Layout position from SetPosition, restored by FinishInitButton after the fade-in offsets.
	/// </summary>
	private Vector3 savedPosition;
	
	// Use this for initialization
	void Start ()
	{
		if (viewCamera == null)
		{
			viewCamera = Camera.main;
		}
		sprite = GetComponent<tk2dSprite>();
		guiCameraScript = viewCamera.GetComponent<GuiCameraScript>();
		buttonSound = transform.parent.GetComponent<AudioSource>();
		jumpButtonArrange = transform.parent.GetComponent<JumpButtonArrangeScript>();
		ResetButton();
	}

	public void ResetButton()
	{
		isInitializing = true;

		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}

		usedJumps = 0;
		scaleButtonFrameCounter = -1;
		removeButtonFrameCounter = -1;
		isRemoved = false;
		
		Deactivate();
		ResetJumpDisplay();
		
		// The player is found by the object name Body and used only if it is tagged Player;
		// without it, Update never blocks input while the player moves.
		GameObject playerBody = GameObject.Find("Body");
		if (playerBody != null && playerBody.tag == "Player")
		{
			playerControlScript = playerBody.GetComponent<PlayerControlScript>();
		}
		
		GameObject levelAttributes = GameObject.FindGameObjectWithTag("LevelAttributes");
		if (levelAttributes != null)
		{
			LevelAttributes attributes = levelAttributes.GetComponent<LevelAttributes>();
			numberOfJumps = attributes.GetNumberOfJumps(jumpType);
		}
		// A zero count moves the button out of view at once instead of preparing the fade-in.
		if (numberOfJumps == 0)
		{
			FinalRemoveButton();
			return;
		}
		
		// Starts fully transparent at the initial scale; FadeIn then adds alpha and removes scale
		// step by step.
		jumpTypeSprite.color = new Color(jumpTypeSprite.color.r, jumpTypeSprite.color.g, jumpTypeSprite.color.b, 0f);
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		transform.localScale = new Vector3(JumpButtonArrangeScript.INIT_SCALE_BUTTON, JumpButtonArrangeScript.INIT_SCALE_BUTTON, transform.localScale.z);
	}
	
	public void FinishInitButton()
	{
		transform.localScale = Vector3.one;
		jumpTypeSprite.color = new Color(jumpTypeSprite.color.r, jumpTypeSprite.color.g, jumpTypeSprite.color.b, 1f);
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
		transform.localPosition = savedPosition;

		if (numberOfJumps < 0)
		{
			InitInfiniteDisplay();
		}
		else
		{
			InitJumpDisplay(numberOfJumps);
		}

		// Records the starting count so the first landing does not pulse; unlimited buttons report
		// 8 here.
		savedNumberOfJumps = GetRemainingNumberOfJumps();
		isInitializing = false;
	}

	public void SetPosition(float x, float y)
	{
		savedPosition = new Vector3(x, y, transform.localPosition.z);
		transform.localPosition = savedPosition;
	}

	public void SetInitPosition()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - JumpButtonArrangeScript.INIT_Y_OFFSET, transform.localPosition.z);
	}

	/// <summary>
	/// Each call adds to the current alpha and y position and subtracts from the current scale, so
	/// repeated calls accumulate.
	/// </summary>
	public void FadeIn(float alpha, float minusScale, float yOffset)
	{
		jumpTypeSprite.color = new Color(jumpTypeSprite.color.r, jumpTypeSprite.color.g, jumpTypeSprite.color.b, jumpTypeSprite.color.a + alpha);
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a + alpha);
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + yOffset, transform.localPosition.z);
		transform.localScale = new Vector3(transform.localScale.x - minusScale, transform.localScale.y - minusScale, transform.localScale.z);
	}
	
	private void ResetJumpDisplay()
	{
		GameObject infinite = transform.Find("InfiniteRing").gameObject;
		infinite.GetComponent<MeshRenderer>().enabled = false;
		// Expects children named InfiniteRing, JumpFG1 to JumpFG8 and JumpBG1 to JumpBG8; a
		// missing child makes Find return null, and reading gameObject then throws.
		for (int i = 1; i <= 8; i++)
		{
			GameObject foreground = transform.Find("JumpFG" + i).gameObject;
			foreground.GetComponent<MeshRenderer>().enabled = false;
			GameObject background = transform.Find("JumpBG" + i).gameObject;
			background.GetComponent<MeshRenderer>().enabled = false;
		}
	}
	
	private void InitJumpDisplay(int jumps)
	{
		// Shows pips 1 to jumps only, so a count above eight would find no matching child.
		for (int i = 1; i <= jumps; i++)
		{
			GameObject foreground = transform.Find("JumpFG" + i).gameObject;
			foreground.GetComponent<MeshRenderer>().enabled = true;
			GameObject background = transform.Find("JumpBG" + i).gameObject;
			background.GetComponent<MeshRenderer>().enabled = true;
			
			//all jumps start as black
			tk2dSprite sprite = foreground.GetComponent<tk2dSprite>();
			sprite.color = new Color(0f, 0f, 0f);
		}
	}
	
	/// <summary>
	/// Unlimited jumps show the ring over all eight backgrounds with no foreground pips.
	/// </summary>
	private void InitInfiniteDisplay()
	{
		GameObject infinite = transform.Find("InfiniteRing").gameObject;
		infinite.GetComponent<MeshRenderer>().enabled = true;
		for (int i = 1; i <= 8; i++)
		{
			GameObject background = transform.Find("JumpBG" + i).gameObject;
			background.GetComponent<MeshRenderer>().enabled = true;
		}
	}

	private void Update()
	{
		//buttons don't exist anymore, need to remove it
		if (removeButtonFrameCounter > 0)
		{
			// Removal shrinks the button by 0.9 for 15 frames, to about 0.21 of its scale, then
			// grows it by 1.3 for 5 frames, to about 0.76, before FinalRemoveButton snaps the
			// scale back to one.
			if (removeButtonFrameCounter > 5)
			{
				transform.localScale = transform.localScale * 0.9f;
			}
			else
			{
				transform.localScale = transform.localScale * 1.3f;
			}
			removeButtonFrameCounter--;
			
			if (removeButtonFrameCounter == 0)
			{
				FinalRemoveButton();
				if (jumpButtonArrange != null)
				{
					// After removal the parent lays out the remaining buttons again.
					jumpButtonArrange.ArrangeButtons();
				}
			}
		}
		else if (scaleButtonFrameCounter > 0)
		{
			// The pulse runs only when no removal is in progress. It shrinks the button for 9
			// frames (about 0.39) and grows it for 3 (about 0.85), then snaps to scale one and
			// refreshes the pips.
			if (scaleButtonFrameCounter > 3)
			{
				transform.localScale = transform.localScale * 0.9f;
			}
			else
			{
				transform.localScale = transform.localScale * 1.3f;
			}
			scaleButtonFrameCounter--;
			
			if (scaleButtonFrameCounter == 0)
			{
				transform.localScale = Vector3.one;
				SetRemainingJumpsDisplay();
			}
		}

		// Input is ignored while the player is not idle, but the animations above still run.
		if (playerControlScript != null && !playerControlScript.IsIdle())
		{
			return;
		}

		// On phones, each touch that began this frame is tested; on other platforms, a left mouse
		// press is tested.
		if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase != TouchPhase.Began)
					continue;

				UseJumpButton(touch.position);
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				UseJumpButton(Input.mousePosition);
			}
		}
	}
	
	private void UseJumpButton(Vector3 position)
	{
		var ray = viewCamera.ScreenPointToRay(position);
		RaycastHit hit;
		// A press counts only if jumps remain, the ray hits this button's collider within 10
		// units, and the button is not already active.
		if (GetRemainingNumberOfJumps() > 0 && collider.Raycast(ray, out hit, 10.0f) && !jumpEnabled)
		{
			if (guiCameraScript != null)
			{
				guiCameraScript.SetCurrentJumpButton(this);
			}
				
			Activate();
		}
	}
	
	public void Activate()
	{
		sprite.spriteId = sprite.GetSpriteIdByName("UI_Ingame_Dropsbase_ON_01");
		jumpEnabled = true;
	}

	public void Deactivate()
	{
		sprite.spriteId = sprite.GetSpriteIdByName("UI_Ingame_Dropsbase_01");
		jumpEnabled = false;
	}

	/// <summary>
	/// Swaps only the sprite between its on and off looks; jumpEnabled and IsJumpEnabled are left
	/// unchanged.
	/// </summary>
	public void FakeActivate(bool enable)
	{
		if (enable)
		{
			sprite.spriteId = sprite.GetSpriteIdByName("UI_Ingame_Dropsbase_ON_01");
		}
		else
		{
			sprite.spriteId = sprite.GetSpriteIdByName("UI_Ingame_Dropsbase_01");
		}
	}

	public bool IsJumpEnabled()
	{
		return jumpEnabled;
	}
	
	/// <summary>
	/// Refreshes the pips and marks the button removed immediately, so IsRemoved is already true
	/// during the 20-frame removal animation.
	/// </summary>
	public void RemoveButton()
	{
		SetRemainingJumpsDisplay();
		isRemoved = true;

		removeButtonFrameCounter = REMOVE_BUTTON_FRAMES;
	}

	private void FinalRemoveButton()
	{
		transform.localScale = Vector3.one;
		// The button is moved 10 units up rather than destroyed, so FinishInitButton can later
		// return it to savedPosition.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 10f, transform.localPosition.z);
		isRemoved = true;
	}
	
	public bool IsRemoved()
	{
		return isRemoved;
	}
	
	/// <summary>
	/// Unlimited buttons report a fixed 8, matching the pip count; otherwise, for example, 3
	/// allowed minus 1 used gives 2.
	/// </summary>
	public int GetRemainingNumberOfJumps()
	{
		if (numberOfJumps < 0)
		{
			return 8;
		}

		return (numberOfJumps - usedJumps);
	}
	
	public void PlayerJump()
	{
		// Usage is never counted for unlimited buttons.
		if (numberOfJumps < 0)
		{
			return;
		}
		
		usedJumps++;
	}
	
	public void PlayerLanded()
	{
		if (!isInitializing)
		{
			int remainingJumps = GetRemainingNumberOfJumps();

			// For example, 3 shown and one jump used leaves 2, which starts a pulse and saves 2. A
			// result of 0 starts no pulse and leaves the saved count unchanged.
			if (remainingJumps > 0 && remainingJumps != savedNumberOfJumps)
			{
				scaleButtonFrameCounter = SCALE_BUTTON_FRAMES;
				savedNumberOfJumps = remainingJumps;
			}
		}
	}

	/// <summary>
	/// Keeps the remaining pips lit and hides both layers of used ones; for example, 4 allowed and
	/// 1 used keeps pips 1 to 3 and hides pip 4. With unlimited jumps the loop never runs.
	/// </summary>
	private void SetRemainingJumpsDisplay()
	{
		for (int i = 1; i <= numberOfJumps; i++)
		{
			if (i <= (numberOfJumps - usedJumps))
			{
				GameObject foreground = transform.Find("JumpFG" + i).gameObject;
				foreground.GetComponent<MeshRenderer>().enabled = true;
			}
			else
			{
				GameObject foreground = transform.Find("JumpFG" + i).gameObject;
				foreground.GetComponent<MeshRenderer>().enabled = false;
				GameObject background = transform.Find("JumpBG" + i).gameObject;
				background.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
	
	public GuiCameraScript.JumpType GetJumpType()
	{
		return jumpType;
	}
}
