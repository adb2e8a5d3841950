/*
 * Plays a one-off intro for an animated sprite that starts at introStartPos. About a second after
 * SetActive it glides to introMovePos and plays the intro clip. When that clip stops, it plays a
 * random sound and the BlingBling child's spikes clip. idleTimer and moveUp form a small state
 * machine, and each expiry of the timer flips moveUp.
 */
using System;
using UnityEngine;

class ImprovedAnimationScript : MonoBehaviour
{
    tk2dAnimatedSprite playerIntroAnimation;
    public Camera viewCamera;

    public Vector3 introMovePos = new Vector3(-1f, 0.5f, -3f);
    public Vector3 introStartPos = new Vector3(-1.4f, 0.9f, -3f);
    public float speed = 1f;

    public AudioSource[] soundFxList;

    float idleTimer;
    bool moveUp;
    bool animationActive = false;
    bool blingBling;

    void Start()
    {
        playerIntroAnimation = GetComponent<tk2dAnimatedSprite>();
        if(viewCamera == null)
        {
            viewCamera = Camera.main;
        }

        float aspect = (float)Screen.width / (float)Screen.height;
        if (Math.Abs(aspect - 1.5f) > 0.01)
        {
            introMovePos = ButtonAdjustScript.AdjustPosition(aspect, introMovePos, viewCamera);
            introStartPos = ButtonAdjustScript.AdjustPosition(aspect, introStartPos, viewCamera);
        }
        transform.position = introStartPos;
    }

    public void SetActive()
    {
        // moveUp starts false, so this timer only delays the start. When it expires, Update flips
        // moveUp to true and the glide begins on the next frame.
        idleTimer = Time.time + 1f;
        animationActive = true;
    }

    void Update()
    {
        if (!animationActive)
        {
            return;
        }

        if (idleTimer <= 0f && moveUp)
        {
            Vector3 endposition = introMovePos;
            transform.position = Vector3.Lerp(transform.position, endposition, Time.deltaTime * speed);

            if (Vector3.Distance(transform.position, endposition) < 0.02f)
            {
                playerIntroAnimation.Play("IntroPlayerShortAnimation");

                // When this three-second timer expires, moveUp flips back to false and the timer
                // clears. The sprite then stays at introMovePos with no branch running.
                idleTimer = Time.time + 3f;

                blingBling = true;
            }
        }

        if (!playerIntroAnimation.isPlaying() && blingBling)
        {
            if (soundFxList != null && soundFxList.Length > 0)
            {
                int index = UnityEngine.Random.Range(0, soundFxList.Length);

                soundFxList[index].Play();
            }
            
            Transform childSpikes = transform.Find("BlingBling");
            // A child named BlingBling carrying a tk2dAnimatedSprite must exist here.
            childSpikes.GetComponent<tk2dAnimatedSprite>().Play("SpikesBlingBling");

            blingBling = false;
        }

        if (idleTimer > 0f && idleTimer < Time.time)
        {
            moveUp = !moveUp;
            idleTimer = 0f;
        }
    }
}
