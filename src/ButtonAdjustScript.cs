/*
 * Moves a UI element horizontally when the screen aspect ratio differs from 1.5, so its offset
 * from the camera scales with the screen width. Start runs the adjustment once, using the main
 * camera when none is assigned.
 */
using UnityEngine;

public class ButtonAdjustScript : MonoBehaviour
{
	public const float DEFAULT_RATIO = 1.5f;
	public Camera viewCamera;	
	
	void Start()
	{
		if(viewCamera == null)
			viewCamera = Camera.main;
		
		float currentRatio = (float)Screen.width/(float)Screen.height;
		// Ratios within 0.01 of 1.5 keep the authored position.
		if(System.Math.Abs(currentRatio - DEFAULT_RATIO) > 0.01)
		{
			transform.position = AdjustPosition(
				currentRatio, transform.position, viewCamera);
		}
	}	
	
	/// <summary>
	/// Works out to a new offset of currentRatio*offset/1.5 on the same side of the camera; e.g.
	/// offset 1.2 at ratio 4/3 gives missingRatio 0.3, 20 percent, and a new offset of
	/// 1.333-0.267=1.067.
	/// </summary>
	public static Vector3 AdjustPosition(float currentRatio, Vector3 position, Camera viewCamera)
	{
		float missingRatio = DEFAULT_RATIO - System.Math.Abs(position.x - viewCamera.transform.position.x);
		float missingRatioProcents = missingRatio/0.015f;
		if(position.x > viewCamera.transform.position.x)
		{
			return new Vector3(viewCamera.transform.position.x + currentRatio - missingRatioProcents*(currentRatio/100.0f),
				position.y, position.z);
		}
		
		return new Vector3(viewCamera.transform.position.x - currentRatio + missingRatioProcents*(currentRatio/100.0f),
			position.y, position.z);
	}
	
	/// <summary>
	/// Same scaling as AdjustPosition, but measured from the local origin instead of the camera.
	/// </summary>
	public static Vector3 AdjustPositionLocal(float currentRatio, Vector3 position)
	{
		float missingRatio = DEFAULT_RATIO - System.Math.Abs(position.x);
		float missingRatioProcents = missingRatio/0.015f;
		if(position.x > 0.0f)
		{
			return new Vector3(currentRatio - missingRatioProcents*(currentRatio/100.0f),
				position.y, position.z);
		}
		
		return new Vector3(-currentRatio + missingRatioProcents*(currentRatio/100.0f),
			position.y, position.z);
	}	
}
