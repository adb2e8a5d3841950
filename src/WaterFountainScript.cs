/*
 * A touch-controlled fountain: touching its controller sphere, or holding debugKey off mobile,
 * closes it, while lifting the finger, dragging it off the sphere or pausing the game opens it
 * again. While open, each Update casts a ray from startPoint along the direction set from the
 * parent's z rotation and pushes the first non-trigger rigidbody hit, through PlayerControlScript
 * when that component is found. Closing shifts the fountain, doubles its x scale, swaps animation
 * and sounds, and moves the water collider back or disables its own collider; opening undoes each
 * of these. When a drag asks to open while the player reports released, opening is deferred and
 * retried every Update.
 */
using UnityEngine;

public class WaterFountainScript : MonoBehaviour
{
	public float controlColliderRadius = 0.3f;
	/// <summary>
	/// Added on close and subtracted on open; the isClosed checks keep these paired so the fountain
	/// returns to its place.
	/// </summary>
	public Vector3 changePositionDirection = new Vector3(0.1f, -0.8f, 0f); // Доп. сдвиг фонтана, когда закрывается
	public float waterForce = 100; // Сила воды, которая толкает игрока
	/// <summary>
	/// Reach of the push ray, also the length of the gizmo line.
	/// </summary>
	public float waterLength = 2.2f;
	public KeyCode debugKey = KeyCode.Space;

	private readonly Color waterdDirectionColor = new Color(0f, 1f, 1f, 1f);

    public Transform startPoint; // Для перспективы (фонтан находится не в 0-ом уровне), откуда
    public AudioSource openWaterSound, closedWaterSound; // Для перспективы
    public Transform waterCollider; // Коллайдер тучек (перспектива, т.к. у обычного фонтана, играющего на 0 уровне есть воды коллайдер)

    /// <summary>
    /// Trigger sphere made in Start; a touch closes the fountain only when its ray hits this object
    /// first.
    /// </summary>
    private GameObject controller;
    private tk2dAnimatedSprite fountainSprite; // Спрайтер фонтана
    private bool isClosed;
    private PlayerControlScript playerControlScript;
    private bool openWaterAfterJump;
    private Vector3 waterForceDirection; // Направление текущей силы воды
    private bool pausedOpen; // Флаг, указывающий что в прошлом кадре фонтан был открыт, но игра была поставленна на паузу
    private TouchFx touchFx;
    private bool waterColliderUp; // Флаг, указывающий что нужно подтянуть тучи воды
    private Vector3 waterColliderSavedPosition; // Сохраненная позиция коллайдера

    void Start()
    {
        // The direction is computed once here, so rotating the parent at run time does not change
        // the push in Update; only the gizmo recomputes it.
        SetDirection();

        // Only an object named Body that is tagged Player is used; without it, opening is never
        // deferred.
        var player = GameObject.Find("Body");
        if (player != null && player.tag == "Player")
        {
            playerControlScript = player.GetComponent<PlayerControlScript>();
        }

        fountainSprite = GetComponent<tk2dAnimatedSprite>();
        fountainSprite.Play("WaterSplashing");

		// The controller is a sibling of the fountain under the same parent, placed at world (0,
		// 0, -2).
		controller = new GameObject("WaterController");
		controller.gameObject.tag = "Controller";
        controller.transform.parent = transform.parent;
        controller.transform.position = new Vector3(0f, 0f, -2f);
		var col = controller.AddComponent("SphereCollider") as SphereCollider;
		if (col != null)
		{
			col.isTrigger = true;
			col.radius = controlColliderRadius;
			// The sphere sits at the parent's world position through its center, given in the
			// sphere's own space, while its own transform stays at z = -2.
			col.center = controller.transform.InverseTransformPoint(transform.parent.position + controller.transform.position);
		}

		var touchGo = GameObject.FindGameObjectWithTag("TouchFx");
        if (touchGo != null)
        {
            touchFx = touchGo.GetComponentInChildren<TouchFx>();
        }

        if (waterCollider != null)
        {
            // Saved so the rising collider can be snapped back to exactly this local position.
            waterColliderSavedPosition = waterCollider.localPosition;
        }
    }

    // В какую сторону сейчас направлен фонтан (длина вектора = 1)
    private void SetDirection()
    {
        // Adding 90 degrees makes an unrotated parent point straight up: z 0 gives angle 90 and
        // direction (0, 1, 0); z 90 gives 180 and (-1, 0, 0).
        float angle = transform.parent.eulerAngles.z + 90f;
        float alpha = angle * Mathf.Deg2Rad;   // Угол в радианах
        waterForceDirection = new Vector3(Mathf.Cos(alpha), Mathf.Sin(alpha), 0f);
    }

	public void OnDrawGizmos()
	{
        SetDirection();
		Gizmos.color = waterdDirectionColor;
        Gizmos.DrawLine(startPoint.position, startPoint.position + waterForceDirection * waterLength);
	}

	void Update()
	{   
        if (waterColliderUp)
        {
            // The collider rises one whole direction vector per frame until its local y is above
            // zero, then snaps to its saved position.
            waterCollider.rigidbody.MovePosition(waterCollider.rigidbody.position + waterForceDirection);
            if (waterCollider.localPosition.y > 0)
            {
                waterCollider.localPosition = waterColliderSavedPosition;
                waterColliderUp = false;
            }
        }

        // While paused, a closed fountain is opened; since that starts the open sound, the check
        // below stops it at once and sets pausedOpen, so the sound restarts on unpause.
        if (Time.timeScale <= 0f)
        {
            if (isClosed)
            {
                OpenWater();
            }
            
            if (openWaterSound != null && openWaterSound.isPlaying)
            {
                openWaterSound.Stop();
                pausedOpen = true;
            }

            return;
        }

        if (pausedOpen && Time.timeScale > 0f)
        {
            if (openWaterSound != null)
            {
                openWaterSound.Play();
            }
            pausedOpen = false;
        }

		// On iPhone and Android only one touch is handled per frame, the one nearest the fountain.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{

            if (Input.touchCount > 0)
			{
                Touch touch = GetBestTouch();

				switch(touch.phase)
				{
				// Once closed, repeated Began or Stationary calls do nothing, since CloseWater
				// checks isClosed first.
				case TouchPhase.Began:
				case TouchPhase.Stationary:
					CloseWater(touch.position);
					break;
				case TouchPhase.Moved:
					// Moving the finger keeps the fountain closed while it stays over the
					// controller and opens it once it leaves.
					OnDrag(touch.position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					OpenWater();
					break;
				}
			}
		}
        else
        { 
			// Elsewhere, holding debugKey closes and releasing opens, with no controller hit test
			// and no deferral for a released player.
			if (Input.GetKeyDown(debugKey))
			{
				CloseWater();
			}

			if (Input.GetKeyUp(debugKey))
			{
				OpenWater();
			}
		}

        // Предварительно закрыли воду, когда в воздухе, теперь открываем ее, когда упали на любую из поверхностей
        if (openWaterAfterJump)
        {
            // Retried each frame until OpenWater succeeds and clears the flag.
            TryOpenWater();
        }

        // The push runs only while open, in every Update the beam touches a body.
        if (!isClosed)
        {
            WaterRayCast();
        }
	}

    // Выбираем наиболее близкое нажатие из уже имеющихся в момент текущего кадра
    Touch GetBestTouch()
    {
        Touch touch = Input.GetTouch(0);

        // Only a strictly smaller distance replaces the choice, so on a tie the earlier touch
        // wins.
        if (Input.touchCount > 1)
        {
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
            float dist = Vector3.Distance(transform.position, worldPos);

            for (int i = 1; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                worldPos = Camera.main.ScreenToWorldPoint(t.position);
                float newDist = Vector3.Distance(transform.position, worldPos);

                if (newDist < dist)
                {
                    touch = t;
                    dist = newDist;
                }
            }
        }
        return touch;
    }

	void CloseWater(Vector3 position)
	{
		if (!isClosed)
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(position);
			// The nearest collider on the ray decides; if another one lies in front of the
			// controller, the touch does not close the fountain.
			if (Physics.Raycast (ray, out hit))
			{
				if (hit.collider.gameObject == controller)
				{
                    if (touchFx != null && touchFx.UseTouchFx())
                    {
                        touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
                        touchFx.SetActivated(true);
                    }

					CloseWater();
				}
			}
		}
	}

	void CloseWater()
	{
		if (!isClosed)
		{
			transform.localPosition += changePositionDirection;
            // Doubled here and halved in OpenWater, e.g. x scale 1 becomes 2 and then 1 again.
            transform.localScale = new Vector3(transform.localScale.x * 2, transform.localScale.y, transform.localScale.z);

			fountainSprite.Play("WaterSparkling");
            if (openWaterSound != null)
            {
                openWaterSound.Stop();
            }

            if (closedWaterSound != null)
            {
			    closedWaterSound.Play();
            }

            if (waterCollider != null)
            {
                // The water collider is pushed back two units against the flow and any rise in
                // progress is cancelled; without one, the fountain's own collider is switched off
                // instead.
                waterCollider.position -= waterForceDirection * 2;
                waterColliderUp = false;
            }
            else if (collider != null)
            {
                collider.enabled = false;
            }

			isClosed = true;
		}
	}

	void OnDrag(Vector3 position)
	{
		if (isClosed)
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(position);
			// Opens when the ray misses everything or hits something other than the controller.
			if (!Physics.Raycast (ray, out hit) || hit.collider.gameObject != controller)
			{
				TryOpenWater();

                if (touchFx != null)
                {
                    touchFx.SetPosition(Camera.main.ScreenToWorldPoint(position));
                }
			}
		}
	}

	void TryOpenWater()
	{
		if (isClosed)
		{
            // While the player reports released, opening is put off and Update keeps retrying it.
            if (playerControlScript != null && playerControlScript.IsReleased())
            {
                openWaterAfterJump = true;
                return;
            }

			OpenWater ();
		}
	}

	void OpenWater()
	{
		if (isClosed)
		{
			transform.localPosition -= changePositionDirection;
            transform.localScale = new Vector3(transform.localScale.x / 2, transform.localScale.y, transform.localScale.z);

			fountainSprite.Play("WaterSplashing");
            if (closedWaterSound != null)
            {
                closedWaterSound.Stop();
            }

			if (openWaterSound != null)
			{
				openWaterSound.Play();
			}

            if (touchFx != null && touchFx.UseTouchFx())
            {
                touchFx.SetActivated(false);
            }

            if (waterCollider != null)
            {
                // The collider is not moved back here; Update lifts it over the next frames.
                waterColliderUp = true;
            }
            else if (collider != null)
            {
                collider.enabled = true;
            }

            // Clearing the flag stops the retry in Update.
            openWaterAfterJump = false;
			isClosed = false;
		}
	}

    void WaterRayCast()
    {
        RaycastHit hit;
        Ray ray = new Ray(startPoint.position, waterForceDirection);
        // Only the first hit within waterLength is pushed, so anything in front shields what lies
        // behind.
        if (Physics.Raycast(ray, out hit, waterLength))
        {
            if (hit.rigidbody != null && !hit.collider.isTrigger)
            {
                // The lookup is on the rigidbody's object, which can differ from the collider's
                // when the collider sits on a child.
                var activeController = hit.rigidbody.GetComponent("PlayerControlScript") as PlayerControlScript;
                if (activeController != null)
                {
                    activeController.PlayerForceJump(waterForceDirection, waterForce, false, PlayerControlScript.ForceJumpObject.WaterFountain);
                }
                else
                {
                    // Bodies without a PlayerControlScript get a plain force along the flow.
                    hit.rigidbody.AddForce(waterForceDirection * waterForce);
                }
            }
        }
    }
}
