/*
 * Places the object at a per-platform position from the Inspector when it starts, with one value
 * each for iOS, Android and every other platform.
 */
using UnityEngine;

public class ButtonPositioningScript : MonoBehaviour {
	public Vector3 positionDefault;
	public Vector3 positionAndroid;
	public Vector3 positionIPhone;

	// Use this for initialization
	void Start () {
		switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				transform.position = positionIPhone;
				break;
			case RuntimePlatform.Android:
				transform.position = positionAndroid;
				break;
			default:
				transform.position = positionDefault;
				break;
		}
	}
}
