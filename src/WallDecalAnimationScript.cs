/*
 * Plays the decal animation once, the first time a collider tagged Player enters this trigger;
 * later entries are ignored.
 */
using UnityEngine;

public class WallDecalAnimationScript : MonoBehaviour 
{
    public tk2dAnimatedSprite animDecal;
    public string animationName;

    private bool isFinshed;

    private void OnTriggerEnter(Collider other)
    {
        if (!isFinshed && animDecal != null)
        {
            if (other.tag == "Player")
            {
                animDecal.Play(animationName);
                isFinshed = true;
            }
        }
    }
}
