/*
 * Lets the player turn a ventilator by dragging. Start builds a child trigger sphere as the grab
 * handle. Update feeds mouse input on desktop, or the touch nearest the ventilator on mobile, into
 * a state machine. A press whose raycast hits the handle moves Idle to Activated, and movement
 * sets Dragged and rotates the object. Release or cancel returns to Idle. While it is held, the
 * optional TouchFx marker follows the pointer and the glow is hidden.
 */
using UnityEngine;

public class VentilatorControlScript : MonoBehaviour {

	private enum VentilatorState {
		Idle,
		Activated,
		Dragged,
		Released
	}
	
	public tk2dAnimatedSprite button;
	public float controlColliderRadius = 0.3f;
	
	private GameObject controller;
	private VentilatorState ventilatorState;
	/// <summary>
	/// These are the world points of the press and of the latest pointer position, and their
	/// difference sets the rotation.
	/// </summary>
	private Vector3 dragPosStart;
	private Vector3 dragPosEnd;
	
	private TouchFx touchFx;
	private GlowEffect glow;

	void Start () {
		// The glow is looked up only when a TouchFx object exists; otherwise both stay null and
		// every effect step is skipped.
		GameObject touchFxObject = GameObject.FindGameObjectWithTag("TouchFx");
		if(touchFxObject != null) {
			touchFx = touchFxObject.GetComponentInChildren<TouchFx>();
			glow = GetComponentInChildren<GlowEffect>();
		}
			
		controller = new GameObject("VentilatorController");
		// ActivateVentilator recognises this object by reference, so a raycast hit on any other
		// collider is ignored.
		controller.gameObject.tag = "Controller";
		controller.transform.parent = transform;
		controller.transform.position = new Vector3(0, 0, -2);		
		var collider = controller.AddComponent("SphereCollider") as SphereCollider;
		if (collider != null)
		{
			collider.isTrigger = true;
			collider.radius = controlColliderRadius;
			collider.center = transform.position;
		}
	}
	
	void Update () {
		
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{	// mouse controls
			if(Input.GetMouseButtonDown(0) && ventilatorState == VentilatorState.Idle) {
				ActivateVentilator(Input.mousePosition);
			}
			// This runs every frame while held, not only when the mouse moves, and
			// RotateVentilator ignores tiny drags.
			if((ventilatorState == VentilatorState.Activated || ventilatorState == VentilatorState.Dragged)) {
				DragVentilator(Input.mousePosition);
			}
			if(Input.GetMouseButtonUp(0)) {
				if((ventilatorState == VentilatorState.Activated || ventilatorState == VentilatorState.Dragged)) {
					ReleaseVentilator();
				}
			}
		} else 
		{	// mobile controls
			if(Input.touchCount > 0) {
				// Only one touch drives the ventilator each frame, and Stationary touches change
				// nothing.
				Touch touch = GetBestTouch();
				switch (touch.phase) {
	    			case TouchPhase.Stationary:
	        			break;
					case TouchPhase.Began:
						if(ventilatorState == VentilatorState.Idle) {
							ActivateVentilator(touch.position);	
						}
						break;
					case TouchPhase.Moved:
						if(ventilatorState == VentilatorState.Activated || ventilatorState == VentilatorState.Dragged) {
							DragVentilator(touch.position);	
						}
						break;
	    			case TouchPhase.Ended:
						if(ventilatorState == VentilatorState.Activated || ventilatorState == VentilatorState.Dragged) {
							ReleaseVentilator();	
						}
	        			break;
					case TouchPhase.Canceled:
						if(ventilatorState == VentilatorState.Activated || ventilatorState == VentilatorState.Dragged) {
							ReleaseVentilator();	
						}
	        			break;
				}
			}	
		}
	}
	
	/// return the touch closest to the ventilator
	private Touch GetBestTouch() {
		// Starts from touch 0 and switches only to a touch that is strictly closer in world space,
		// so ties go to the lower index.
		Touch bestTouch = Input.GetTouch(0);
		if(Input.touchCount > 1) {
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(bestTouch.position);
			float dist = Vector3.Distance(transform.position, worldPos);
			for(int i=1; i<Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				worldPos = Camera.main.ScreenToWorldPoint(touch.position);
				float newDist = Vector3.Distance(transform.position, worldPos);
				if(newDist < dist) {
					bestTouch = touch;
					dist = newDist;
				}
			}
		}
		return bestTouch;
	}
	
	private void ActivateVentilator(Vector3 position) {
        // Presses are ignored while time is nearly stopped, for example at a timeScale of 0.1 or
        // less.
        if (Time.timeScale > 0.1f)
        {
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(position);	
		if(Physics.Raycast(ray, out hit)) {
			if(hit.collider.gameObject == controller) {
				// Start and end begin equal, so rotation waits until the pointer has really moved.
				dragPosStart = Camera.main.ScreenToWorldPoint(position);
				dragPosEnd = Camera.main.ScreenToWorldPoint(position);
				ventilatorState = VentilatorState.Activated;
				if(button != null) {
					if(ventilatorState == VentilatorState.Activated)
						button.Play("ButtonOn");
				}

				if(touchFx != null) {
					if(touchFx.UseTouchFx()) {
						touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
						touchFx.SetActivated(true);
						if(glow != null) {
							glow.GetComponent<MeshRenderer>().enabled = false;
						}
					}
				}
			}
		}
        }
	}
	
	private void DragVentilator(Vector3 position) {
		dragPosEnd = Camera.main.ScreenToWorldPoint(position);
		ventilatorState = VentilatorState.Dragged;
		RotateVentilator();
		
		if(touchFx != null) {
			if(touchFx.UseTouchFx()) {
				touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
			}
		}
	}
	
	private void ReleaseVentilator() {
		if(button != null) {
			if(ventilatorState != VentilatorState.Idle)
				button.Play("ButtonOff");
		}
		if(touchFx != null) {
			if(touchFx.UseTouchFx()) {
				touchFx.SetActivated(false);							
				if(glow != null) {
					glow.GetComponent<MeshRenderer>().enabled = true;
				}
			}
		}
		
		ventilatorState = VentilatorState.Idle;
	}

	private void RotateVentilator() {
		// The vector points from the current pointer back to the press point, and converting it to
		// Vector2 drops z.
		Vector2 dragVector = dragPosStart - dragPosEnd;
		if(dragVector.magnitude > 0.1f) {
			// Angle returns 0 to 180 degrees from up, so the x test picks the side. For example, a
			// drag of 1 unit left gives (1,0) and 90 degrees, which flips to 270 and turns the
			// object's up axis toward +x, matching the vector.
			float angle = Vector3.Angle(Vector3.up, new Vector2(dragVector.x, dragVector.y));
			if(dragPosStart.x > dragPosEnd.x) angle = 360 - angle;
			transform.eulerAngles = new Vector3(0, 0, angle);
		}
	}
}
