/*
 * Pulses a tk2dSprite's alpha between minAlpha and maxAlpha by a fixed step every frame. It can
 * also hold at the low point for timer frames before rising again.
 */
using UnityEngine;

class GlowEffect : MonoBehaviour {
    public float minAlpha;

    public float maxAlpha = 1f;

    public float modifyAlphaPerFrame = 0.1f;

    /// <summary>
    /// The pause length is counted in frames, not seconds.
    /// </summary>
    public int timer;

    private bool lowerAlpha = true;

    private tk2dSprite glow;

    private int currentTimer;

    void Start()
    {
        lowerAlpha = true;
        glow = GetComponent<tk2dSprite>();
    }

    void Update()
    {
        // While a pause is running, each frame only counts down and the alpha stays unchanged.
        if (currentTimer > 0)
        {
            currentTimer -= 1;
            return;
        }

        if (glow != null)
        {
            if (lowerAlpha) // Lower
            {
                // The limit is checked before stepping, so alpha can end up to one step past
                // minAlpha before the direction flips, and the same holds at maxAlpha; with min 0,
                // max 1 and step 0.1, each way takes about ten frames.
                if (glow.color.a > minAlpha)
                {
                    glow.color = new Color(
                        glow.color.r, glow.color.g, glow.color.b,
                        glow.color.a - modifyAlphaPerFrame);
                }
                else
                {
                    if (timer > 0)
                    {
                        currentTimer = timer;
                    }
                    lowerAlpha = false;
                }
            }
            else // Raise
            {
                if (glow.color.a < maxAlpha)
                {
                    glow.color = new Color(
                        glow.color.r, glow.color.g, glow.color.b,
                        glow.color.a + modifyAlphaPerFrame);
                }
                else
                {
                    lowerAlpha = true;
                }
            }
        }
    }
}
