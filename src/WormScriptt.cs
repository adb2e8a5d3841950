/*
 * Makes worms pop out at random intervals while the player is idle. When the timer runs out,
 * Update picks a worm sprite, plays the come-out sound at its position and starts its animation.
 * The animation's event then plays the go-back sound at the same sprite.
 */
using UnityEngine;

class WormScriptt : MonoBehaviour 
{
    public tk2dAnimatedSprite[] wormSprites;
	public float idleMinSeconds = 4f;
	public float idleMaxSeconds = 8f;
    public AudioSource wormComesOut; 
    public AudioSource wormGoesbackIn;

	private PlayerControlScript playerControlScript;
	private float currentIdleTimer = 0f;

    void Start()
    {
		GameObject body = GameObject.Find ("Body");
		if(body != null && body.tag == "Player")
		{
			playerControlScript = body.GetComponent<PlayerControlScript>();
		}

		// The first appearance comes a random idleMinSeconds to idleMaxSeconds after start, and
		// each appearance reschedules the same way.
		currentIdleTimer = Time.time + Random.Range (idleMinSeconds, idleMaxSeconds);
	}

    void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        if (wormGoesbackIn != null)
        {
            wormGoesbackIn.transform.position = sprite.transform.position;
            wormGoesbackIn.Play();
        }
    }

    void Update () 
    {
		if (wormSprites != null && wormSprites.Length > 0 && currentIdleTimer < Time.time) 
		{
			// Without a player script, worms appear regardless of the player. With one, an expired
			// timer is checked every frame until the player is idle.
			if (playerControlScript == null || playerControlScript.IsIdle()) 
			{
				tk2dAnimatedSprite worm;
				if (wormSprites.Length > 1) 
				{
					worm = wormSprites [Random.Range (0, wormSprites.Length)];
				}
				else 
				{
					worm = wormSprites [0];
				}

                if (wormComesOut != null)
                {
                    wormComesOut.transform.position = worm.transform.position;
                    wormComesOut.Play();
                }

                // Assigned before Play, so the go-back sound follows whichever worm was chosen.
                worm.animationEventDelegate = AnimationEventDelegate;
                worm.Play("Worm_Animation");
				currentIdleTimer = Time.time + Random.Range (idleMinSeconds, idleMaxSeconds);
			}
		}
	}
}
