/*
 * Makes the spider a bounce pad while it is alive: a player or box touching it by collision or
 * trigger kills the spider and drops its chain. The toucher is then pushed along
 * bounceOffDirection, with x mirrored by the spider's facing.
 */
using UnityEngine;

public class SpiderTrampolinTriggerScript : MonoBehaviour
{
    public Vector3 bounceOffDirection = Vector3.up;
    public float bounceOffForce = 500f;
    public bool resetBouncerVelocity = true;
    private SpiderScript spiderScript;

    private void Start()
    {
        // This script must sit on a child of the object holding SpiderScript.
        this.spiderScript = this.transform.parent.GetComponent<SpiderScript>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Dont check collisions which are looser active
        if (!this.spiderScript.IsSpiderDead())
        {
            if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "GravBox")
            {
                if (collision.rigidbody != null && !collision.collider.isTrigger)
                {
                    this.BounceOffCollision(collision.transform);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Dont check collisions which are looser active
        if (!this.spiderScript.IsSpiderDead())
        {
            if (other.gameObject.tag == "Player" || other.gameObject.tag == "GravBox")
            {
                if (other.rigidbody != null && !other.collider.isTrigger)
                {
                    this.BounceOffCollision(other.transform);
                }
            }
        }
    }

    private void BounceOffCollision(Transform bouncer)
    {
        Vector3 direction = this.bounceOffDirection;
        if (this.spiderScript != null)
        {
            // Example: direction (1, 1, 0) with facing -1 becomes (-1, 1, 0); only x is mirrored.
            direction = new Vector3(this.bounceOffDirection.x * this.spiderScript.GetFacingDirection(), this.bounceOffDirection.y, this.bounceOffDirection.z);
            this.spiderScript.LooseChain();
            this.spiderScript.DeathSpider();
        }

        if (this.resetBouncerVelocity)
        {
            // Clearing velocity first makes the push independent of the incoming motion.
            bouncer.rigidbody.velocity = Vector3.zero;
        }

        PlayerControlScript controlScript = bouncer.GetComponent("PlayerControlScript") as PlayerControlScript;
        // Players jump through their own control script; other bodies get a plain force, scaled by
        // the direction's length since it is not normalized.
        if (controlScript != null)
        {
            // use custom function
            controlScript.PlayerForceJump(direction, bounceOffForce, true, PlayerControlScript.ForceJumpObject.Trampolin);
        }
        else
        {
            bouncer.rigidbody.AddForce(direction * bounceOffForce);
        }
    }
}
