using UnityEngine;

/// <summary>
/// Stretches the spider net as a line from startPoint to endPoint. zRotation is the angle of that
/// line in degrees (0 when level); SpiderNetTrampolin launches along its normal.
/// </summary>
public class SpiderNetStretcher : MonoBehaviour {
	public Transform startPoint;
	public Transform endPoint;
	public float zRotation;
	
	private void Awake() {
		// Worked out here so it is ready before the trampolines' Start.
		Vector3 line = endPoint.position - startPoint.position;
		zRotation = (float)System.Math.Atan2(line.y, line.x) / Mathf.Deg2Rad;
	}
	
	private void Start() {
		LineRenderer lineRenderer = GetComponent<LineRenderer>();
		if(lineRenderer != null){
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetPosition(0, startPoint.position);
			lineRenderer.SetPosition(1, endPoint.position);
		}
	}
}
