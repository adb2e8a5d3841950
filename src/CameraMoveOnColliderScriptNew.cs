/*
 * Acts as a one-shot camera trigger. A collision with the player arms it. On the next frame when
 * the player is idle, it may force the player's look direction and shifts the camera target by
 * addToCameraPosition. It then disables itself for good.
 */
using UnityEngine;

public class CameraMoveOnColliderScriptNew : MonoBehaviour {
   
	public enum ChangeLookDirection {DontChange, Left, Right};
	
	public ChangeLookDirection changeLookDirection = ChangeLookDirection.DontChange;
	
	public Vector2 addToCameraPosition = Vector2.zero;
	
	private CameraMoveScript cameraMoveScript = null;
	private PlayerControlScript playerControlScript = null;
	
	/// <summary>
	/// send is set by a player collision; isActive is cleared after the trigger fires, so it acts
	/// at most once per object.
	/// </summary>
	private bool send = false;
	private bool isActive = false;
	
	// Use this for initialization
	void Start () {
		GameObject cameraGameObject = GameObject.FindGameObjectWithTag("MainCamera");
		
		if(cameraGameObject != null) {
			cameraMoveScript = cameraGameObject.GetComponent<CameraMoveScript>();			
		}
		
		GameObject playerGameObject = GameObject.Find("Body");
		
		// The player script is only taken from an object named "Body" that is also tagged
		// "Player".
		if(playerGameObject != null && playerGameObject.tag == "Player") {
			playerControlScript = playerGameObject.GetComponent<PlayerControlScript>();			
		}
		
		isActive = true;
	}
	
	// Update is called once per frame
	void Update () {
		// The effect waits until the player is idle, so a collision during movement is applied
		// later.
		if(send && isActive && playerControlScript != null && playerControlScript.IsIdle()) {
			switch(changeLookDirection) {
				case ChangeLookDirection.Left:					
					// Left maps to true and Right to false for ForceLookDirection.
					playerControlScript.ForceLookDirection(true);
					break;
				
				case ChangeLookDirection.Right:					
					playerControlScript.ForceLookDirection(false);
					break;
				
				case ChangeLookDirection.DontChange:										
					break;
			}
			
			// cameraMoveScript cannot be null here, because send is only set when it was found.
			cameraMoveScript.SetAddToTarget(addToCameraPosition);
			
			send = false;
			isActive = false;
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if(cameraMoveScript != null && collision.collider.tag == "Player") {			
			send = true;
		}
	}
}
