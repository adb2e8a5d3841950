/*
 * Plays a sound with slightly varied pitch when the body hits something fast enough. The source
 * stays muted for the first 30 frames, so collisions while the scene settles at start are silent.
 */
using UnityEngine;

public class CollisionSoundEffect : MonoBehaviour
{
	public float magnitudeToleranceForSound = 0.1f;
	public AudioSource soundFx;	
	public bool soundOnUntagged = true;
	
	const int SOUND_MUTE_FRAMES = 30;
	int soundMuteFrameCounter;
	
	
	void Start()
	{
		if(soundFx == null)
		{
			soundFx = GetComponent<AudioSource>();
		}
		soundFx.mute = true;
		soundMuteFrameCounter = SOUND_MUTE_FRAMES;
	}
	
	void Update()
	{
		if(soundMuteFrameCounter > 0)
		{
			--soundMuteFrameCounter;
			if(soundMuteFrameCounter == 0)
				soundFx.mute = false;
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if((soundFx != null) && (rigidbody != null))
		{	
			// Collisions with "SpecialObject" never sound; "Untagged" objects sound only when
			// soundOnUntagged is set.
			if(rigidbody.velocity.magnitude > magnitudeToleranceForSound && 
				collision.gameObject.tag != "SpecialObject")
			{
				if(soundOnUntagged || 
					(collision.gameObject.tag != "Untagged"))
				{
					float pitch = soundFx.pitch;
					
					// The pitch is restored after Play so repeated random offsets of up to 0.1 do
					// not build up.
					soundFx.pitch += Random.Range(-0.1f, 0.1f);
					
					soundFx.Play();
					
					soundFx.pitch = pitch;
				}
			}
		}
	}
}
