/*
 * Slides an object toward the edge of a circle of radius maxRadius around its starting position,
 * on the side facing a target, and eases it there a little more each frame.
 */
using UnityEngine;

class EyesFollowingEffect : MonoBehaviour {
    public float maxRadius;

    public float followSpeed = 2f;

    public Transform objectToFollow;

    private Vector3 startPos;

    void Start()
    {
        // With no target assigned, falls back to an object named Body, but only if it is tagged
        // Player.
        if (objectToFollow == null)
        {
            GameObject obj = GameObject.Find("Body");
            if (obj != null && obj.tag == "Player")
            {
                objectToFollow = obj.transform;
            }
        }

        startPos = transform.position;
    }

    // Update is called once per frame
    void Update () {
	    if (objectToFollow != null)
        {
            // The direction is measured from the fixed start rather than the current position and
            // flattened to the XY plane; if the target sits on the start, the direction is zero
            // and the object eases back to start.
            Vector3 dir = objectToFollow.position - startPos;
            dir = new Vector3(dir.x, dir.y, 0f);
            dir.Normalize();

            // The Lerp factor closes that fraction of the remaining gap per frame, for example
            // 0.016 * 2 gives about 3%.
            transform.position = Vector3.Lerp(transform.position, startPos + dir * maxRadius, Time.deltaTime * followSpeed);
        }
	}
}
