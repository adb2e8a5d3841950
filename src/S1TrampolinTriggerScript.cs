/*
 * Squashes a trampoline object when a player, box or enemy enters this trigger, then springs it
 * back and launches that object along the line from the trampoline toward this trigger.
 * OnTriggerEnter records the object as the bouncer and saves the trampoline's rest position if no
 * squash is running. FixedUpdate then shrinks the trampoline in y, widens it in x and lowers it
 * each physics step until y reaches minScaleDown, restores scale and position, launches the
 * bouncer and starts a short cooldown. Only one bouncer is tracked; a new entry mid-squash
 * replaces it and the squash continues from the current scale.
 */
using System;
using UnityEngine;

public class S1TrampolinTriggerScript : MonoBehaviour
{
    private const int FRAMES_FOR_COLLISION_TIME_OUT = 2;
    public Transform trampolin;
    public Transform fixedShootObjectPosition;
    public float scaleDownPerFrame = 0.03f;
    public float minScaleDown = 0.6f;
    public float trampolinForce = 60f;
    public bool resetBouncerVelocity = false;
    public bool useLocalPosition = false;
    private readonly Color trampolinJumpDirectionColor = new Color(0f, 1f, 1f, 1f);
    private float currentBounceScaleDown;
    private Vector3 savedPosition;
    private Transform bouncer;
    /// <summary>
    /// Cooldown in physics steps, counted down in FixedUpdate; entries are ignored while it is
    /// above zero.
    /// </summary>
    private int waitFramesTillNextCollision;
    private AudioSource trampolinAudio;

    private void Start()
    {
        // Use Position instead of localPosition to support animation (co-routine) of parents (engine part who change the trampolin)
        this.savedPosition = this.trampolin.position;
        this.trampolinAudio = this.GetComponent<AudioSource>();

        // Zero means no squash is running; OnTriggerEnter sets it to 1 to start one.
        this.currentBounceScaleDown = 0f;
        this.bouncer = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (this.waitFramesTillNextCollision <= 0)
        {
            if (other.gameObject.tag == "Player" || other.gameObject.tag == "GravBox" || other.gameObject.tag == "Enemy")
            {
                // Needs a rigidbody and a solid collider, since FixedUpdate later reads the
                // bouncer's rigidbody.
                if (other.rigidbody != null && !other.collider.isTrigger)
                {
                    this.bouncer = other.transform;
                    // On collision we get the current position of the trampolin (which can be changed by animation). So we do not reset the postion to an old one.
                    // Mid-squash the trampolin is lowered, so the rest position saved by the first entry is kept.
                    if (this.currentBounceScaleDown <= 0f)
                    {
                        if (useLocalPosition)
                        {
                            // These coordinates must match the restore at the launch step, which
                            // uses the same flag.
                            this.savedPosition = this.trampolin.localPosition;
                        }
                        else
                        {
                            this.savedPosition = this.trampolin.position;
                        }
                    }
                    this.currentBounceScaleDown = 1f;

                    // Send player to falling state. This fixed a bug where the player was able to do a second jump from one point
                    PlayerControlScript playerCtrlTmp = bouncer.GetComponent<PlayerControlScript>();
                    if (playerCtrlTmp != null)
                    {
                        playerCtrlTmp.PlayerForceLand();
                    }
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = this.trampolinJumpDirectionColor;
        Vector3 direction = this.transform.position - this.trampolin.position;
        direction.Normalize();
        // Line length shows the force: 60 gives 0.15 units.
        Gizmos.DrawLine(this.trampolin.position, this.trampolin.position + direction * (this.trampolinForce / 400));
    }

    private void FixedUpdate()
    {
        if (this.waitFramesTillNextCollision <= 0 && this.currentBounceScaleDown > 0f && this.bouncer != null)
        {
            // Started once per bounce; a sound already playing is not restarted.
            if (this.trampolinAudio != null && !this.trampolinAudio.isPlaying)
            {
                this.trampolinAudio.Play();
            }

            // Still scaling down?
            if (this.currentBounceScaleDown > this.minScaleDown)
            {
                // Each step y shrinks and x widens by half as much: with 0.03 from scale 1, y goes
                // 0.97, 0.9409 and so on, reaching 0.5958 after 17 steps, below 0.6, so the launch
                // comes on step 18.
                this.trampolin.localScale = new Vector3(this.trampolin.localScale.x * (1 + (this.scaleDownPerFrame / 2)), this.trampolin.localScale.y * (1 - this.scaleDownPerFrame), this.trampolin.localScale.z);
                // Want to move down as well to make effect better
                if (this.useLocalPosition)
                {
                    // Drops by a tenth of the scale step, 0.003 per step with the default.
                    this.trampolin.localPosition = new Vector3(this.trampolin.localPosition.x, this.trampolin.localPosition.y - (this.scaleDownPerFrame / 10), this.trampolin.localPosition.z);
                }
                else
                {
                    this.trampolin.position = new Vector3(this.trampolin.position.x, this.trampolin.position.y - (this.scaleDownPerFrame / 10), this.trampolin.position.z);
                }
                this.currentBounceScaleDown = this.trampolin.localScale.y;
            }
            else
            {
                if (this.currentBounceScaleDown <= this.minScaleDown)
                {
                    // Two physics steps of cooldown follow each launch.
                    this.waitFramesTillNextCollision = FRAMES_FOR_COLLISION_TIME_OUT;
                    this.currentBounceScaleDown = 0f;
                    // Scale is set to exactly 1 on each axis, not to any earlier scale.
                    this.trampolin.localScale = new Vector3(1f, 1f, 1f);
                    if (this.useLocalPosition)
                    {
                        this.trampolin.localPosition = this.savedPosition;
                    }
                    else
                    {
                        this.trampolin.position = this.savedPosition;
                    }

                    // Fire player into direction
                    Vector3 launchDirection = this.transform.position - trampolin.position;
                    // Launch points from the restored trampoline toward this trigger object,
                    // normalized so trampolinForce alone sets the strength.
                    launchDirection.Normalize();
                    // A kinematic body would ignore the force, so it is made dynamic first.
                    if (bouncer.rigidbody.isKinematic)
                    {
                        bouncer.rigidbody.isKinematic = false;
                    }
                    if (this.fixedShootObjectPosition != null)
                    {
                        // Snaps the bouncer's x and y to the fixed point, keeping its z.
                        this.bouncer.position = new Vector3(this.fixedShootObjectPosition.position.x, this.fixedShootObjectPosition.position.y, this.bouncer.position.z);
                    }
                    if (this.resetBouncerVelocity)
                    {
                        this.bouncer.rigidbody.velocity = Vector3.zero;
                    }

                    PlayerControlScript controlScript = this.bouncer.GetComponent<PlayerControlScript>();
                    // Player objects jump through their own control script; other bodies get a
                    // plain force.
                    if (controlScript != null)
                    {
                        // use custom function
                        controlScript.PlayerForceJump(launchDirection, this.trampolinForce, true, PlayerControlScript.ForceJumpObject.Trampolin);
                    }
                    else
                    {
                        if (this.bouncer.rigidbody != null)
                        {
                            this.bouncer.rigidbody.AddForce(launchDirection * this.trampolinForce);
                        }
                    }

                    // Clearing the bouncer ends this bounce; later steps only count the cooldown
                    // down.
                    this.bouncer = null;
                }
            }
        }
        else if (this.waitFramesTillNextCollision > 0)
        {
            this.waitFramesTillNextCollision--;
        }
    }
}
