/*
 * Draws a cable as a three-vertex line between two endpoints and gives it a box collider spanning
 * their horizontal gap. When something lands on it from above, away from both ends, Update pulls
 * the middle vertex down under the contact point, then eases it back up by a fixed step each
 * frame. Leaving the collider snaps it straight at once.
 */
using UnityEngine;

internal class CableStretcher : MonoBehaviour {
	public Transform startPoint;
	public Transform endPoint;
    public PhysicMaterial colliderMaterial;
	
	public float maxStretchDown = 0.04f;
	public float stretchDownPerFrame = 0.005f;
	public float minDistFromBordersForStretch = 0.1f;
	
	private LineRenderer lineRenderer;
	private float currentStretchDownValue = 0.0f;
	private float stretchdownPositionX;
	
	private void Start() {
		if(startPoint == null || endPoint == null){
			Debug.LogError("Start Point and End Point have to be set!");
			throw new UnityException("Start Point and End Point have to be set!") ;
		}
		
		lineRenderer = GetComponent<LineRenderer>();
		// The middle vertex starts on endPoint, so the line is straight until a hit moves vertex 1
		// into a dip.
		lineRenderer.SetVertexCount(3);
		lineRenderer.SetPosition(0, endPoint.position);
		lineRenderer.SetPosition(1, endPoint.position);
		lineRenderer.SetPosition(2, startPoint.position);
		
		BoxCollider colliderComponent = gameObject.AddComponent("BoxCollider") as BoxCollider;
		if(colliderComponent != null){
			// The collider spans the horizontal gap between the endpoints, centred between them.
			colliderComponent.size = new Vector3(Mathf.Abs(startPoint.position.x - endPoint.position.x),0.1f,1f);
			// The midpoint is a world x; subtracting this object's x turns it into the collider's
			// local centre offset.
			colliderComponent.center = new Vector3((startPoint.position.x + endPoint.position.x) * 0.5f - transform.position.x, 0, 0);
			if(colliderMaterial != null){
				colliderComponent.material = colliderMaterial;
			}
		}
	}

	private void Update () {
		// With maxStretchDown 0.04 and stretchDownPerFrame 0.005, the dip is drawn at 0.04, 0.035
		// and so on for about eight frames before the vertex snaps back.
		if(currentStretchDownValue > 0){
			lineRenderer.SetPosition(1, new Vector3(stretchdownPositionX, startPoint.position.y - currentStretchDownValue, startPoint.position.z));
			
			currentStretchDownValue -= stretchDownPerFrame;
			if(currentStretchDownValue <= 0){
				//get back to position
				lineRenderer.SetPosition(1, endPoint.position);
			}
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		// Only contacts whose pivot is at or above the cable's start height count, and each end
		// keeps a margin of minDistFromBordersForStretch with no dip.
		if(collision.transform.position.y >= startPoint.position.y) {
			if(Mathf.Abs(startPoint.position.x - collision.transform.position.x) > minDistFromBordersForStretch
				&& Mathf.Abs(endPoint.position.x - collision.transform.position.x) > minDistFromBordersForStretch){
				currentStretchDownValue = maxStretchDown;
				stretchdownPositionX = collision.transform.position.x;
			}
		}
	}
	
	private void OnCollisionExit(Collision collision) {
		// Ending the dip here means Update stops touching the line on the next frame.
		currentStretchDownValue = 0.0f;
		lineRenderer.SetPosition(1, endPoint.position);
	}
	
}
