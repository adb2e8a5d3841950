/*
 * Keeps one music player alive across scene loads and switches between a main theme and a menu
 * theme. The first instance sets a static flag and survives loads, and any later copy destroys
 * itself in Awake. Starting either theme stops the other, and nothing starts while the stored
 * music option is off. A menu fade-out is a counter that FixedUpdate runs down, lowering the
 * volume on each physics step.
 */
using UnityEngine;

public class AudioThemeScript : MonoBehaviour {

	private const int FADE_OUT_FRAMES = 90;

	public AudioSource mainTheme;
	public AudioSource menuTheme;
	
	private static bool loaded = false;
	
	private int fadeoutFrameCounter = 0;
	
	private float savedMenuThemeVolume;
	
	private PlayerPrefsScript playerPrefsScript;
	
	// Use this for initialization
	void Awake () 
	{
		if (loaded)
		{
			Destroy(gameObject);					// Destroy duplicate Object
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			loaded = true;
			
			GameObject playerPrefsObject = GameObject.FindGameObjectWithTag("PlayerPrefs");
			if (playerPrefsObject != null)
			{
				playerPrefsScript = playerPrefsObject.GetComponent<PlayerPrefsScript>();
			}
			
			// save savedMenuThemeVolume for fadeout
			savedMenuThemeVolume = menuTheme.volume;
			
			
			// set initial audio theme
			PlayMainTheme();
		}
	}
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () 
	{
		// fadeout menu theme
		if (fadeoutFrameCounter > 0)
		{
			fadeoutFrameCounter--;
			
			if (menuTheme != null && menuTheme.isPlaying)
			{
				// Each step removes an equal share of the saved volume, so it nears zero after 90
				// steps; a saved volume of 0.9 drops by 0.01 per step. At the last step the theme
				// stops and the saved volume is put back for the next play.
				menuTheme.volume -= savedMenuThemeVolume / FADE_OUT_FRAMES;
				
				if (fadeoutFrameCounter == 0)
				{
					menuTheme.Stop();
					menuTheme.volume = savedMenuThemeVolume;
				}
			}
		}
		
		// swirl main theme
		if (mainTheme.isPlaying)
		{
			// Past 32 seconds into the clip, the main theme loses 0.003 volume per physics step,
			// which takes about 233 steps to go from 0.7 to silence. Before that point the volume
			// is held at 0.7.
			if (mainTheme.time > 32f)
			{
				mainTheme.volume -= 0.003f;
			}
			else
			{
				mainTheme.volume = 0.7f;
			}
		}
	}
	
	public void PlayMainTheme()
	{
		// stop menu theme
		if (menuTheme != null && menuTheme.isPlaying)
		{
			menuTheme.Stop();
		}
		
		// play main theme
		if (mainTheme != null && !mainTheme.isPlaying)
		{
			// check options
			if (playerPrefsScript == null || playerPrefsScript.GetOptionData().Music == true)
			{
				mainTheme.Play();
			}
		}
	}
	
	public void PlayMenuTheme(bool force)
	{
		// stop main theme
		if (mainTheme != null && mainTheme.isPlaying)
		{
			mainTheme.Stop();
		}
		
		// play menu theme
		if (menuTheme != null)
		{
			if (force || !menuTheme.isPlaying)
			{
				// check options
				if (playerPrefsScript == null || playerPrefsScript.GetOptionData().Music == true)
				{
					fadeoutFrameCounter = 0;
					menuTheme.volume = savedMenuThemeVolume;
					
					menuTheme.Play();
				}
			}
		}
	}
	
	public void StopThemes()
	{
		if (mainTheme != null && mainTheme.isPlaying)
		{
			mainTheme.Stop();
		}
		if (menuTheme != null && menuTheme.isPlaying)
		{
			menuTheme.Stop();
		}
	}
	
	public void MenuThemeFadeOut()
	{
		if (menuTheme != null && menuTheme.isPlaying)
		{
				fadeoutFrameCounter = FADE_OUT_FRAMES;
		}
	}
}
