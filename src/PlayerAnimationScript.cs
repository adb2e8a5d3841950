/*
 * Drives the player's tk2d body and leg sprites and plays matching sounds through an optional
 * AudioLib. SetCurrentPlayerAnimationMode maps the control script's jump state to one of four
 * modes. Each action method then plays the clip for that mode, with Normal and Dwarf sharing most
 * clips. The idle flag, changed only through SetIdle, gates Update. While idle, Update keeps an
 * idle loop running and plays a longer idle clip whenever idleTimer passes, then schedules the
 * next one. Load, the jumps, gliding, deaths and endings clear the flag. Unload, Land and mode
 * changes set it again.
 */
using UnityEngine;

public class PlayerAnimationScript : MonoBehaviour {
	
	/*********************************************************
	 * 						Constants 						 *
	 *********************************************************/
	private const string START_JUMP_SPRITE = "Player_Jump_01";
	
	/*********************************************************
	 * 			Modifiable members in the inspector 		 *
	 *********************************************************/
	public tk2dAnimatedSprite legSprite;
	public tk2dAnimatedSprite bodySprite;
	/// <summary>
	/// Optional. Start blanks it, and every non-initial mode change plays the costume-change effect
	/// on it.
	/// </summary>
	public tk2dAnimatedSprite changeSprite;
	/// <summary>
	/// Range in seconds for the random delay before a long idle clip. If either bound is zero or
	/// less, none of the schedulers that run first set the timer, so it stays 0 and long idles
	/// never start.
	/// </summary>
	public float longTimeIdleSecondsMin = 6.0f;
	public float longTimeIdleSecondsMax = 12.0f;
	
	/*********************************************************
	 * 						Members 						 *
	 *********************************************************/
	private bool idle = true;
	/// <summary>
	/// Absolute Time.time at which the next long idle is due. A value of 0 means none is scheduled.
	/// </summary>
	private float idleTimer = 0.0f;
	/// <summary>
	/// Follow-up short jumps still to play after long idle clip 1. Update counts it down.
	/// </summary>
	private int returnJumpsTimes = 0;
	
	/*********************************************************
	 * 							Cache 						 *
	 *********************************************************/
	private AudioLib audioLib;
	
	/*********************************************************
	 * 						Enumerations 					 *
	 *********************************************************/
	public enum PlayerAnimationMode
	{
		Normal,
		Glide,
		Power,
		Dwarf
	};
	/// <summary>
	/// Holds Normal, the enum default, until SetCurrentPlayerAnimationMode is first called.
	/// </summary>
	private PlayerAnimationMode currentPlayerAnimationMode;

	/*********************************************************
	 * 						Functions						 *
	 *********************************************************/

	void Start()
	{
		GameObject audio = GameObject.FindGameObjectWithTag("AudioLib");
		if (audio != null)
		{
			audioLib = audio.GetComponent<AudioLib>();
		}
		
		if(changeSprite != null)
		{
			// Sets the effect sprite to the empty-pixel frame so it shows nothing until a mode
			// change plays its effect.
			changeSprite.spriteId = changeSprite.GetSpriteIdByName("Common_Empty_Pixel");
		}
		
		returnJumpsTimes = 0;
		if (longTimeIdleSecondsMin > 0.0f && longTimeIdleSecondsMax > 0.0f)
		{
			// With the defaults, a start at Time.time 3.0 schedules the first long idle between
			// 9.0 and 15.0.
			idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
		}
	}
	
	void Update()
	{
		if (idle)
		{
			// Normal and Dwarf share the idle clips and the chain of follow-up jumps. Glide and
			// Power each have one long clip and reschedule right away.
			switch (currentPlayerAnimationMode)
			{
				case PlayerAnimationMode.Normal:
				case PlayerAnimationMode.Dwarf:
				// Each follow-up jump waits for the current body clip to end, then replays
				// PlayerLongIdle1 with its sound. Only the last one reschedules the timer; with 2
				// pending, two more jumps play. This branch is checked before the timer, so the
				// past-due timer does not re-enter LongTimeIdle.
				if (returnJumpsTimes > 0)
				{
					if (!bodySprite.isPlaying())
					{
		        		bodySprite.Play("PlayerLongIdle1");
						if (audioLib != null)
						{
							AudioSource source = audioLib.GetAudioSource("JJ_sfx_idle_jump_short_01");
							source.Play();
						}
						returnJumpsTimes--;
						if (returnJumpsTimes == 0)
						{
							idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
						}
					}				
				}
				else
				{
					// The timer check comes first, so a due long idle cuts into a running body
					// clip. Otherwise the idle loop restarts each time the body clip has ended.
					if (idleTimer > 0.0f && idleTimer < Time.time)
					{
						LongTimeIdle();
					}
					else if (!bodySprite.isPlaying())
					{
		        		bodySprite.Play("PlayerIdleAnimation");
					}
				}
				break;
				
				case PlayerAnimationMode.Glide:
				if (idleTimer > 0.0f && idleTimer < Time.time)
				{
        			// Hides the legs and reschedules in the same frame, so this clip plays once
        			// per timer period.
        			bodySprite.Play("PlayerIdleLongGlide");
					legSprite.Play("LegInvisible");
					idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
		        }
				else if (!bodySprite.isPlaying())
				{
		        	bodySprite.Play("PlayerIdleGlide");
				}
				break;
				
				case PlayerAnimationMode.Power:
				if (idleTimer > 0.0f && idleTimer < Time.time)
				{
        			bodySprite.Play("PlayerIdleLongPower");
					legSprite.Play("LegInvisible");
					idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
				}
		        else if (!bodySprite.isPlaying())
				{
		        	bodySprite.Play("PlayerIdlePower");
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so this picks clip 1, 2 or 3. Clip 1 gets
	/// the short jump sound. Clips 2 and 3 get one of JJ_sfx_idle_c_01 to _05. Clip 1 is then
	/// followed by 0 to 2 extra jumps. If it draws 0, the timer is rescheduled here; otherwise
	/// Update reschedules after the last jump. This method reschedules without checking that the
	/// bounds are positive.
	/// </summary>
	public void LongTimeIdle()
	{
		int longTimeIdle = Random.Range(1, 4);
        bodySprite.Play("PlayerLongIdle" + longTimeIdle);
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			switch (longTimeIdle)
			{
				case 1:
				{
					AudioSource source = audioLib.GetAudioSource("JJ_sfx_idle_jump_short_01");
					source.Play();
					break;
				}
				case 2:
				case 3:
				{
					int random = Random.Range(1, 6);
					AudioSource source = audioLib.GetAudioSource("JJ_sfx_idle_c_0" + random);
					source.Play();
					break;
				}
			}			
		}
		
		if (longTimeIdle == 1)
		{
			returnJumpsTimes = Random.Range(0, 3);
			if (returnJumpsTimes == 0)
			{
				idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
			}
		}
		else
		{
			idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
		}
	}
	
	/// <summary>
	/// Acts only on a real change. Entering idle drops any pending follow-up jumps and reschedules
	/// the timer, while leaving idle touches nothing else. A call with the current value therefore
	/// does not reset the timer.
	/// </summary>
	private void SetIdle(bool newIdle)
	{
		if (idle != newIdle)
		{
			if (newIdle)
			{
				returnJumpsTimes = 0;
				if (longTimeIdleSecondsMin > 0.0f && longTimeIdleSecondsMax > 0.0f)
				{
					idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
				}
			}
			
			idle = newIdle;
		}
	}

	/// <summary>
	/// Jump states not listed leave the mode unchanged. A true initial skips the change effect and
	/// its sound. Afterwards the method plays the mode's idle clip, forces idle and reschedules the
	/// timer itself, because SetIdle(true) does nothing when already idle.
	/// </summary>
	public void SetCurrentPlayerAnimationMode(PlayerControlScript.JumpState jumpState, bool initial)
	{
		switch (jumpState)
		{
			case PlayerControlScript.JumpState.Normal:
			currentPlayerAnimationMode = PlayerAnimationMode.Normal;
			break;
			
			case PlayerControlScript.JumpState.DwarfReady:
			case PlayerControlScript.JumpState.Dwarfed:
			currentPlayerAnimationMode = PlayerAnimationMode.Dwarf;
			break;
			
			case PlayerControlScript.JumpState.ParachuteReady:
			case PlayerControlScript.JumpState.Parachuted:
			currentPlayerAnimationMode = PlayerAnimationMode.Glide;
			break;
			
			case PlayerControlScript.JumpState.Power:
			currentPlayerAnimationMode = PlayerAnimationMode.Power;
			break;
		}
		
		if (!initial)
		{
			if(changeSprite != null)
			{
				// Places the effect 0.03 right of, 0.18 above and 0.2 lower in z than the body
				// sprite.
				changeSprite.transform.position = new Vector3(bodySprite.transform.position.x + 0.03f, bodySprite.transform.position.y + 0.18f, bodySprite.transform.position.z - 0.2f);
			  	changeSprite.Play("Player_Change_Jump_FX");
				if (audioLib != null)
				{
			  		AudioSource source = audioLib.GetAudioSource("JJ_sfx_costume_change_10");
					source.Play();
				}				
			}
		}
		
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerIdleAnimation");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerIdleGlide");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerIdlePower");
			break;
		}
		
		SetIdle(true);
		
		if (longTimeIdleSecondsMin > 0.0f && longTimeIdleSecondsMax > 0.0f)
		{
			idleTimer = Time.time + Random.Range(longTimeIdleSecondsMin, longTimeIdleSecondsMax);
		}
	}
	
	/// <summary>
	/// Plays the same clips as Land, but leaves idle off and plays no sound.
	/// </summary>
	public void LandOnTrampolin()
	{
		SetIdle(false);
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerLandAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerLandGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerLandPower");
			legSprite.Play("LegInvisible");
			break;
		}
	}

	/// <summary>
	/// Normal and Glide pick JJ_sfx_frog_jump_normal_01 to _03 at random. Dwarf and Power each use
	/// one fixed sound.
	/// </summary>
	public void Jump()
	{
		SetIdle(false);
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			bodySprite.spriteId = bodySprite.GetSpriteIdByName(START_JUMP_SPRITE);
			bodySprite.Play("PlayerJumpAnimation");
			legSprite.Play("LegInvisible");
			if (audioLib != null)
			{
				int random = Random.Range(1, 4);
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_jump_normal_0" + random);
				source.Play();
			}
			break;
			
			case PlayerAnimationMode.Dwarf:
			bodySprite.spriteId = bodySprite.GetSpriteIdByName(START_JUMP_SPRITE);
			bodySprite.Play("PlayerJumpAnimation");
			legSprite.Play("LegInvisible");
			if (audioLib != null)
			{
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_jump_shrink_01");
				source.Play();
			}
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerJumpGlide");
			legSprite.Play("LegInvisible");
			if (audioLib != null)
			{
				int random = Random.Range(1, 4);
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_jump_normal_0" + random);
				source.Play();
			}
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerJumpPower");
			legSprite.Play("LegInvisible");
			if (audioLib != null)
			{
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_jump_power_01");
				source.Play();
			}
			break;
		}
	}
	
	/// <summary>
	/// Eat and EatSitting leave the idle flag as it is. When idle, Update resumes the idle loop
	/// after the eat clip ends, or sooner if a long idle falls due.
	/// </summary>
	public void Eat()
	{
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerEatAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerEatJumpGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerEatJumpPower");
			legSprite.Play("LegInvisible");
			break;
		}
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_fly_catch_01");
			source.Play();
		}
	}
	
	public void EatSitting()
	{
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerEatSittingAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerEatSittingGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerEatSittingPower");
			legSprite.Play("LegInvisible");
			break;
		}
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_fly_catch_01");
			source.Play();
		}
	}
	
	/// <summary>
	/// Uses the same clip whatever the current mode is.
	/// </summary>
	public void EatGliding()
	{
		bodySprite.Play("PlayerEatGlide");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_fly_catch_01");
			source.Play();
		}
	}
	
	/// <summary>
	/// Clears idle so Update cannot replace the loading clips. The stretch sound is
	/// JJ_sfx_frog_stretch_01 to _03, and Unload restores idle afterwards.
	/// </summary>
	public void Load()
	{
		SetIdle(false);
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			legSprite.Play("LegLoadAnimation");
			bodySprite.Play("BodyLoadAnimation");
			break;
			
			case PlayerAnimationMode.Glide:
			legSprite.Play("LegsLoadGlide");
			bodySprite.Play("BodyLoadGlide");
			break;
					
			case PlayerAnimationMode.Power:
			legSprite.Play("LegsLoadPower");
			bodySprite.Play("BodyLoadPower");
			break;
		}
		if (audioLib != null)
		{
			int random = Random.Range(1, 4);
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_stretch_0" + random);
			source.Play();
		}
	}
	
	public void Unload()
	{
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("BodyUnloadAnimation");
			legSprite.Play("LegUnloadAnimation");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("BodyUnloadGlide");
			legSprite.Play("LegsUnloadGlide");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("BodyUnloadPower");
			legSprite.Play("LegsUnloadPower");
			break;
		}
		if (audioLib != null)
		{
			int random = Random.Range(1, 4);
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_stretch_0" + random);
			source.Play();
		}
		SetIdle(true);
	}

	/// <summary>
	/// Setting idle at the end reschedules the long-idle timer only if the player was not already
	/// idle.
	/// </summary>
	public void Land()
	{
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerLandAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerLandGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerLandPower");
			legSprite.Play("LegInvisible");
			break;
		}
		if (audioLib != null)
		{
			int random = Random.Range(1, 4);
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_land_object_0" + random);
			source.Play();
		}
		SetIdle(true);
	}
	
	/// <summary>
	/// Starts only when no body clip is playing, so repeated calls never restart it. It does not
	/// change the legs or the idle flag.
	/// </summary>
	public void Shiver()
	{
		if (!bodySprite.isPlaying())
		{
			switch (currentPlayerAnimationMode)
			{
				case PlayerAnimationMode.Normal:
				case PlayerAnimationMode.Dwarf:
				bodySprite.Play("PlayerShiverAnimation");
				break;
				
				case PlayerAnimationMode.Glide:
				bodySprite.Play("PlayerShiverGlide");
				break;
				
				case PlayerAnimationMode.Power:
				bodySprite.Play("PlayerShiverPower");
				break;
			}
		}
	}

	/// <summary>
	/// Clears idle so the glide clips are not replaced. Neither StopGliding nor the loop restores
	/// it.
	/// </summary>
	public void StartGliding()
	{
		SetIdle(false);
		bodySprite.Play("PlayerStartGlide");
	}

	public void LoopGliding()
	{
		// Restarts the loop and its sound only after the previous clip ends, so repeated calls do
		// not cut the start clip short.
		if (!bodySprite.isPlaying())
		{
			bodySprite.Play("PlayerLoopGlide");
			if (audioLib != null)
			{
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_glide_01");
				source.Play();
			}
		}
	}

	public void StopGliding()
	{
		bodySprite.Play("PlayerEndGlide");
	}
	
	/// <summary>
	/// Each death clears idle so no idle clip replaces the death clip.
	/// </summary>
	public void DeathElectric()
	{
		SetIdle(false);
		bodySprite.Play("PlayerDeathElectricAnimation");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_tesla_01");
			source.Play();
		}
	}
	public void DeathSpikes()
	{
		SetIdle(false);
		bodySprite.Play("PlayerDeathSpikesAnimation");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_glas_01");
			source.Play();
		}
	}	
	public void DeathEnemy()
	{
		SetIdle(false);
		// Reuses the spikes death clip, paired with its own sound.
		bodySprite.Play("PlayerDeathSpikesAnimation");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_enemy_01");
			source.Play();
		}
	}
	
	public void DeathHoles()
	{
		SetIdle(false);
		bodySprite.Play("PlayerDeathHolesAnimation");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_fall_01");
			source.Play();
		}
	}
	
	public void DeathAcid()
	{
		SetIdle(false);
		bodySprite.Play("PlayerDeathAcidAnimation");
		legSprite.Play("LegInvisible");
		if (audioLib != null)
		{
			// Picks 0 or 1, choosing the poison or the acid sound with equal odds.
			int random = Random.Range(0, 2);
			if (random == 0)
			{
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_poison_01");
				source.Play();
			}
			else
			{
				AudioSource source = audioLib.GetAudioSource("JJ_sfx_frog_die_acid_01");
				source.Play();
			}
		}
	}
	
	public void Win()
	{
		SetIdle(false);
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerWinAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerWinGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerWinPower");
			legSprite.Play("LegInvisible");
			break;
		}
		if (audioLib != null)
		{
			// Plays through PlayAudioSource instead of fetching the source as the other methods
			// do.
			audioLib.PlayAudioSource("JJ_ui_level_win_01");
		}
	}
	
	public void Loose()
	{
		SetIdle(false);
		switch (currentPlayerAnimationMode)
		{
			case PlayerAnimationMode.Normal:
			case PlayerAnimationMode.Dwarf:
			bodySprite.Play("PlayerLooseAnimation");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Glide:
			bodySprite.Play("PlayerLooseGlide");
			legSprite.Play("LegInvisible");
			break;
			
			case PlayerAnimationMode.Power:
			bodySprite.Play("PlayerLoosePower");
			legSprite.Play("LegInvisible");
			break;
		}
		if (audioLib != null)
		{
			audioLib.PlayAudioSource("JJ_ui_level_lost_01");
		}
	}
	
	/*********************************************************
	 * 							Getter 						 *
	 *********************************************************/

	public bool IsPlayingAnimation()
	{
		// Reports only the body sprite; the leg sprite is not checked.
		return bodySprite.isPlaying();
	}
}
