using UnityEngine;

/// <summary>
/// Component whose Start is empty, so adding it has no effect of its own.
/// </summary>
public class RemoveRestore : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}
