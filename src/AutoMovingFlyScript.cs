/*
 * Moves the object around a closed loop of 2D waypoints, easing toward the current waypoint each
 * frame and mirroring its x scale so it faces the direction of travel. Update only approaches the
 * current waypoint and never advances to the next one. Another caller must check
 * HasReachedPosition and then call SetNextWaypoint. That call snaps the object onto the point,
 * steps the index forward or backward with wrap-around, and resumes flight. StopFlying freezes
 * movement until the next SetNextWaypoint.
 */
using UnityEngine;

public class AutoMovingFlyScript : MonoBehaviour
{	
	#region members
	public float flySpeed = 0.1f;
	public Vector2[] flyPath;
	public bool reverse;
	readonly Color flyPathColor = Color.magenta;
	int currentWayPoint;
	bool isFlying = true;
	#endregion
	
	#region methods
	public void OnDrawGizmos()
	{
		Gizmos.color = flyPathColor;
		// Starting from the last point makes the gizmo also draw the closing segment back to the
		// first point, so the loop is shown.
		Vector2 previous = flyPath[flyPath.Length-1];
		foreach(Vector2 way in flyPath)
		{
			Gizmos.DrawLine(previous, way);
			previous = way;
		}
	}
	
	void Start()
	{
		if(reverse)
			currentWayPoint = flyPath.Length - 1;
		else
			currentWayPoint = 0;
	}
	
	void Update()
	{
		if(!isFlying)
			return;
		
		Vector2 way = flyPath[currentWayPoint];
		Vector3 targetPosition = new Vector3(way.x, way.y, transform.position.z);
		if(Vector3.Distance(transform.position, targetPosition) > 0.02f)
		{
			// Flips when heading right while scale is positive, or left while it is negative, so a
			// positive x scale means facing left.
			if((transform.position.x < targetPosition.x && transform.localScale.x > 0.0f) ||
				(transform.position.x > targetPosition.x && transform.localScale.x < 0.0f))
			{
				transform.localScale = new Vector3(transform.localScale.x*(-1.0f),
					transform.localScale.y, transform.localScale.z);
			}
			
			// Each frame covers a fraction deltaTime*flySpeed of the remaining gap, so the object
			// slows as it nears the point; at 60 fps with flySpeed 0.1 that is about 0.17% per
			// frame.
			transform.position = Vector3.Lerp(transform.position,
				targetPosition, Time.deltaTime * flySpeed);
		}
	}
	
	public void StopFlying()
	{
		isFlying = false;
	}
	
	public bool IsFlying()
	{
		return isFlying;
	}
	
	public bool HasReachedPosition()
	{
		Vector2 way = flyPath[currentWayPoint];
		Vector3 targetPosition = new Vector3(way.x, way.y, transform.position.z);
		if(Vector3.Distance(transform.position, targetPosition) < 0.02f)
		{
			return true;
		}
		return false;
	}
	
	public void SetNextWaypoint()
	{
		Vector2 way = flyPath[currentWayPoint];
		Vector3 targetPosition = new Vector3(way.x, way.y, transform.position.z);
		// Snapping removes the small gap the easing always leaves, so the next leg starts exactly
		// on the waypoint.
		transform.position = targetPosition;
		if(reverse)
		{
			--currentWayPoint;
			if(currentWayPoint < 0)
				currentWayPoint = flyPath.Length - 1;
		}
		else
		{
			++currentWayPoint;
			if(currentWayPoint >= flyPath.Length)
				currentWayPoint = 0;
		}
		
		isFlying = true;	
	}
	#endregion
}
