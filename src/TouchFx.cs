/*
 * A touch-feedback sprite that persists across scene loads. It moves to touch positions, shows and
 * spins while activated, and can be tinted, but only while the player's Touch option is on. Reset
 * rereads that option from the PlayerPrefs object and defaults to on when the object is absent.
 */
using UnityEngine;

class TouchFx : MonoBehaviour
{
	public float rotationSpeed = 0.1f;
	
	private bool activated = false;
	private bool useTouchFx = true;
	
	private MeshRenderer meshRenderer;
	private PlayerPrefsScript playerPrefsScript;
	
	private void Awake()
	{
		Object.DontDestroyOnLoad(this.transform.gameObject);
		this.meshRenderer = this.transform.GetComponent<MeshRenderer>();
		GameObject playerPrefsGO = GameObject.FindGameObjectWithTag("PlayerPrefs");
		if (playerPrefsGO != null)
		{
			playerPrefsScript = playerPrefsGO.GetComponent<PlayerPrefsScript>();
		}

		// On screens at least 1024 high and 768 wide, x and y scale are halved once, in Awake.
		if (Screen.height >= 1024 && Screen.width >= 768)
		{
			this.transform.localScale = new Vector3(this.transform.localScale.x / 2.0f, this.transform.localScale.y / 2.0f, this.transform.localScale.z);
		}
		Reset();
	}

	private void Update()
	{
		if (activated)
		{
			// Rotates rotationSpeed degrees per frame, so the spin rate depends on frame rate.
			this.transform.Rotate(Vector3.forward * rotationSpeed);
		}
	}

	public bool UseTouchFx()
	{
		return this.useTouchFx;
	}

	public void Reset()
	{
		if (playerPrefsScript != null)
		{
			this.useTouchFx = playerPrefsScript.GetOptionData().Touch;
		}
		else
		{
			this.useTouchFx = true;
		}
	}

	public void SetPosition(Vector3 position)
	{
		if (useTouchFx)
		{
			// z is fixed at -2 whatever depth the input has.
			this.transform.position = new Vector3 (position.x, position.y, -2.0f);
		}
	}

	public void SetActivated(bool isActivated)
	{
		// With the option off this call is ignored, and the renderer keeps whatever state it had.
		if (useTouchFx)
		{
			this.meshRenderer.enabled = isActivated;
			activated = isActivated;
		}
	}
	
	public void SetColor(Color color)
	{
		if (useTouchFx)
		{
			this.transform.GetComponent<tk2dSprite>().color = color;
		}
	}
}
