/*
 * Does nothing except log, at start, a request to remove this component, with the object's name
 * and tag.
 */
using System;

[Obsolete("Use New Version CameraMoveOnColliderScriptNew")]
public class CameraMoveOnColliderScript: UnityEngine.MonoBehaviour {

	void Start () {
		UnityEngine.Debug.Log ("Please Remove me from: " + transform.name + " ,tag: " + transform.tag);
	}
}
