using UnityEngine;

class HorizontalCableStretcher : MonoBehaviour {
	
	public Transform startPoint;
	public Transform endPoint;
	public bool createCollider = false;
	
	private LineRenderer lineRenderer;
	
	/// <summary>
	/// The line is set once at Start, so moving the points later does not redraw it.
	/// </summary>
	void Start() {
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetPosition(0, startPoint.position);
		lineRenderer.SetPosition(1, endPoint.position);
		
		if(createCollider) {
			var blockingCollider = gameObject.AddComponent("BoxCollider") as BoxCollider;
			if(blockingCollider != null) {
				// The collider is 0.1 wide and as tall as the vertical gap, centred between the ends.
				// For example, start y=1, end y=3 and object y=0 give height 2 and centre 2.
				blockingCollider.size = new Vector3(0.1f, Mathf.Abs(startPoint.position.y - endPoint.position.y), 1.0f);
				blockingCollider.center = new Vector3(0, (startPoint.position.y + endPoint.position.y) * 0.5f 
					- transform.position.y, 0);
			}
		}
	}
	

}
