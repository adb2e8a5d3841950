/*
 * Fan that, each physics step while on, casts a ray from startPoint directed away from endPoint
 * for windDistance and pushes the body it hits along that direction, with optional side rays
 * offset in x. intervalFramesOn and intervalFramesOff set the mode: on 0 keeps it always off, on 1
 * with off 0 keeps it always on, and any other pair alternates between on and off phases,
 * switching the wheel and wind animations and the loop sound. With noGravityOnPlayer the pushed
 * body loses gravity until the rays miss or the fan stops, after which a 12-step timeout blocks
 * further pushes.
 */
using System;
using UnityEngine;

public class VentilatorWindForceScript : MonoBehaviour
{
    /// <summary>
    /// Tracks the loop sound's state; starting true makes the always-off mode stop the sound on its
    /// first step.
    /// </summary>
    private bool ventilatorFanLoopIsPlaying = true;

    public tk2dAnimatedSprite windAnimation;
    public tk2dAnimatedSprite wheelAnimation;
    public Transform startPoint;
    public Transform endPoint;
    public AudioSource ventilatorFanLoop;
    public AudioSource ventilatoFrogFan;
    public bool loosePowerWithDistance;
    public int intervalFramesOn;
    public int intervalFramesOff;
    public bool resetPlayerVelocity;
    public bool noGravityOnPlayer;
    public float windForce = 60f;
    public float windDistance = 2f;
    private readonly Color ventilatorWindDirectionColor = new Color(0f, 1f, 1f, 1f);

    // Strong wind
    public float startPosLeftRightMod;
    public float leftRightWindforce;
    public tk2dAnimatedSprite[] strongWindAnimationList;

    private bool isOn;
    /// <summary>
    /// Counts the physics steps left in the current on or off phase.
    /// </summary>
    private int frameCounter;

    /// <summary>
    /// Physics steps during which no wind is applied after a captured body is released.
    /// </summary>
    private const int TIME_OUT_LAST_BODY_HIT_FRAMES = 12; //FPS for collision reset
    private Rigidbody lastHitBody;
    private int timeOutHitFrames;

    public void OnDrawGizmos()
    {
        Gizmos.color = ventilatorWindDirectionColor;
        Vector3 windDirection = startPoint.position - endPoint.position;
        windDirection.Normalize();
        Gizmos.DrawLine(startPoint.position, startPoint.position + windDirection * windDistance);

        // Strong wind
        if (startPosLeftRightMod > 0)
        {
            // Side lines match the offsets FanRayCast uses for its extra rays.
            Vector3 startPointTmp = new Vector3(startPoint.position.x + startPosLeftRightMod, startPoint.position.y, startPoint.position.z);
            Vector3 endPointTmp = new Vector3(endPoint.position.x + startPosLeftRightMod, endPoint.position.y, endPoint.position.z);
            windDirection = startPointTmp - endPointTmp;
            windDirection.Normalize();
            Gizmos.DrawLine(startPointTmp, startPointTmp + windDirection * windDistance);

            startPointTmp = new Vector3(startPoint.position.x - startPosLeftRightMod, startPoint.position.y, startPoint.position.z);
            endPointTmp = new Vector3(endPoint.position.x - startPosLeftRightMod, endPoint.position.y, endPoint.position.z);
            windDirection = startPointTmp - endPointTmp;
            windDirection.Normalize();
            Gizmos.DrawLine(startPointTmp, startPointTmp + windDirection * windDistance);
        }
    }

    private void FixedUpdate()
    {
        // Ventialtor is always off
        if (intervalFramesOn == 0)
        {
            // This branch runs every step, so the stop calls repeat while the fan is off.
            wheelAnimation.Stop();
            if (strongWindAnimationList != null && strongWindAnimationList.Length > 0)
            {
                foreach (tk2dAnimatedSprite animatedSprite in strongWindAnimationList)
                {
                    animatedSprite.Play("VentilatorStopWind");
                }
            }
            else
            {
                windAnimation.Play("VentilatorStopWind");
            }

            if (ventilatorFanLoop != null && ventilatorFanLoopIsPlaying)
            {
                ventilatorFanLoop.Stop();
                ventilatorFanLoopIsPlaying = false;
            }
            ResetLastHitBody();
        }
        else if (intervalFramesOn == 1 && intervalFramesOff == 0)
        {
            // Animations and sound start only if not already running, so they are not restarted
            // each step.
            if (!wheelAnimation.isPlaying())
            {
                wheelAnimation.Play("VentilatorWheel");
            }

            if (strongWindAnimationList != null && strongWindAnimationList.Length > 0)
            {
                foreach (tk2dAnimatedSprite animatedSprite in strongWindAnimationList)
                {
                    if (!animatedSprite.isPlaying())
                    {
                        animatedSprite.Play("VentialtorStrongWind");
                    }
                }
            }
            else if (!windAnimation.isPlaying())
            {
                windAnimation.Play("VentilatorWind");
            }

            if (ventilatorFanLoop != null && !ventilatorFanLoopIsPlaying)
            {
                ventilatorFanLoop.Play();
                ventilatorFanLoopIsPlaying = true;
            }

            FanRayCast();
        }
        else
        {
            // Example with 3 on and 2 off: step 1 switches on, steps 2 to 4 push, step 5 switches
            // off, steps 6 and 7 wait, and step 8 switches on again, a cycle of 7 steps; the
            // switching steps apply no wind.
            if (isOn)
            {
                if (frameCounter > 0)
                {
                    FanRayCast();
                    frameCounter--;
                }
                else
                {
                    isOn = false;
                    frameCounter = intervalFramesOff;
                    wheelAnimation.Pause();
                    if (strongWindAnimationList != null && strongWindAnimationList.Length > 0)
                    {
                        foreach (tk2dAnimatedSprite animatedSprite in strongWindAnimationList)
                        {
                            animatedSprite.Play("VentilatorStopWind");
                        }
                    }
                    else
                    {
                        windAnimation.Play("VentilatorStopWind");
                    }
                    if (ventilatorFanLoop != null && ventilatorFanLoopIsPlaying)
                    {
                        ventilatorFanLoop.Pause();
                        ventilatorFanLoopIsPlaying = false;
                    }
                    // Ending the on phase releases any captured body and starts the hit timeout.
                    ResetLastHitBody();
                }
            }
            else
            {
                if (frameCounter > 0)
                {
                    frameCounter--;
                }
                else
                {
                    isOn = true;
                    frameCounter = intervalFramesOn;
                    wheelAnimation.Resume();
                    if (strongWindAnimationList != null && strongWindAnimationList.Length > 0)
                    {
                        foreach (tk2dAnimatedSprite animatedSprite in strongWindAnimationList)
                        {
                            animatedSprite.Play("VentialtorStrongWind");
                        }
                    }
                    else
                    {
                        windAnimation.Play("VentilatorWind");
                    }
                    if (ventilatorFanLoop != null && !ventilatorFanLoopIsPlaying)
                    {
                        ventilatorFanLoop.Play();
                        ventilatorFanLoopIsPlaying = true;
                    }
                }
            }
        }
    }

    private bool CheckLastHitBody()
    {
        // If something else turned gravity back on for the captured body, it is dropped without
        // changes and the timeout restarts.
        if (noGravityOnPlayer && lastHitBody != null && lastHitBody.useGravity)
        {
            timeOutHitFrames = TIME_OUT_LAST_BODY_HIT_FRAMES;
            lastHitBody = null;
            return false;
        }
        return true;
    }

    private void ResetLastHitBody()
    {
        if (lastHitBody != null)
        {
            timeOutHitFrames = TIME_OUT_LAST_BODY_HIT_FRAMES;
            // Gives the captured body its gravity back before forgetting it.
            lastHitBody.useGravity = true;
        }
        lastHitBody = null;
    }

    private void FanRayCast()
    {
        // Skipped while the timeout runs or when the captured body was just dropped; either way
        // the counter goes down by one.
        if (timeOutHitFrames <= 0 && CheckLastHitBody())
        {
            // The centre ray uses windForce; the side rays at plus and minus startPosLeftRightMod
            // use leftRightWindforce and are tried only if the rays before them miss, so at most
            // one body is pushed per step.
            if (!FanRayCast(0f, windForce))
            {
                if (!FanRayCast(startPosLeftRightMod, leftRightWindforce))
                {
                    if (!FanRayCast(startPosLeftRightMod * -1, leftRightWindforce))
                    {
                        // When every ray misses, any captured body gets gravity back and the
                        // timeout starts.
                        ResetLastHitBody();
                    }
                }
            }
        }
        else
        {
            timeOutHitFrames--;
        }
    }

    private bool FanRayCast(float xModifier, float force)
    {
        Vector3 startPointTmp = new Vector3(startPoint.position.x + xModifier, startPoint.position.y, startPoint.position.z);
        Vector3 endPointTmp = new Vector3(endPoint.position.x + xModifier, endPoint.position.y, endPoint.position.z);
        Vector3 windDirection = startPointTmp - endPointTmp;
        windDirection.Normalize();
        RaycastHit hit;
        Ray r = new Ray(startPointTmp, windDirection);
        // The nearest hit within windDistance on the three named layers decides; if it is
        // kinematic, a trigger or has no rigidbody, the ray counts as a miss.
        if (Physics.Raycast(r, out hit, windDistance, 1 << LayerMask.NameToLayer("Game_Player") | 1 << LayerMask.NameToLayer("Game_Objects_Back") | 1 << LayerMask.NameToLayer("Platform_Objects_Back")))
        {
            if (hit.rigidbody != null && !hit.rigidbody.isKinematic && !hit.collider.isTrigger)
            {
                if (resetPlayerVelocity)
                {
                    // With noGravityOnPlayer, velocity is zeroed only on the first catch, so the
                    // body then keeps what the wind builds up.
                    if (!noGravityOnPlayer || lastHitBody == null)
                    {
                        hit.rigidbody.velocity = Vector3.zero;
                    }
                }

                // Only one body is captured at a time, and it loses gravity until released.
                if (noGravityOnPlayer && lastHitBody == null)
                {
                    hit.rigidbody.useGravity = false;
                    this.lastHitBody = hit.rigidbody;
                }

                float newForce = 0f;
                // Without loosePowerWithDistance, the full force applies anywhere along the ray.
                if (loosePowerWithDistance)
                {
                    float distance = Vector3.Distance(startPointTmp, hit.transform.position);
                    // Force drops linearly with distance to the hit object's pivot. Example: force
                    // 60, windDistance 2, distance 0.5 gives 45. The measurement is to the pivot,
                    // so it can exceed windDistance; the force then stays at zero.
                    newForce = force * Mathf.Max(1 - (distance / this.windDistance), 0f);
                }
                else
                {
                    newForce = force;
                }

                if (ventilatoFrogFan != null && !ventilatoFrogFan.isPlaying)
                {
                    ventilatoFrogFan.Play();
                }

                // Players get the force through their control script; other bodies get it as a
                // plain force on each physics step while hit.
                PlayerControlScript controlScript = hit.rigidbody.GetComponent("PlayerControlScript") as PlayerControlScript;
                if (controlScript != null)
                {
                    // use custom function
                    controlScript.PlayerForceJump(windDirection, newForce, false, PlayerControlScript.ForceJumpObject.Ventilator);
                }
                else
                {
                    hit.rigidbody.AddForce(windDirection * newForce);
                }
                return true;
            }
        }
        return false;
    }
}
