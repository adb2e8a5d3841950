/*
 * Holds a camera tutorial type; when its camera event fires, the optional banner object is
 * destroyed.
 */
using UnityEngine;

public class CameraTutorialScript : MonoBehaviour
{
	public Transform removeBanner = null;
	public CameraTutorialType camTutorialType = CameraTutorialType.None;
	
	public enum CameraTutorialType
	{
		None,
		Move,
		Center,
		Zoom
	}
	
	public void CameraEvent()
	{
		if (removeBanner != null)
		{
			Destroy(removeBanner.gameObject);
		}
	}
}
