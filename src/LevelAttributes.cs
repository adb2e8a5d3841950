/*
 * Holds the settings for one level. At start it builds four solid box colliders around
 * levelBounds, with the bottom wall moved down by fallOutBuffer, and adds a trigger on this object
 * just above the bottom wall. On first entry it records the level in PlayerPrefsScript. A reload
 * of the same level therefore skips the intro and keeps the counters. Start also resets the GUI,
 * and on a restart it may pause time and show the shop dialog. Reaching the trigger reloads the
 * level for the player, and respawns or kills enemies and RespawnObjects. GetNumberOfJumps returns
 * the count for each jump type, with -1 meaning unlimited.
 */
using UnityEngine;

public class LevelAttributes : MonoBehaviour {
	/// <summary>
	/// Jump counts for each type. A count of 0 or less adds nothing to StartJumps.
	/// </summary>
	public int numberOfNormalJumps = -1;
	public int numberOfPowerJumps = 0;
	public int numberOfDwarfJumps = 0;
	public int numberOfParachuteJumps = 0;
	private bool showIntro = true;
	/// <summary>
	/// Level rectangle in world x and y. The default spans x from -1.5 to 1.5 and y from -1 to 5.
	/// </summary>
	public Rect levelBounds = new Rect(-1.5f, -1.0f, 3.0f, 6.0f);
	public float levelBoundsColliderThickness = 3.0f;
	/// <summary>
	/// Extra depth below levelBounds.yMin before the bottom wall, so falling objects can reach the
	/// trigger.
	/// </summary>
	public float fallOutBuffer = 6.0f;
	/// <summary>
	/// The shop dialog appears only when the stored out-of-jumps counter equals this value exactly.
	/// </summary>
	public int outOfJumpsCounterForShowDialog = 5;

	private bool loadingLevelFinsihed = false;
	private readonly Color levelBoundariesDisplayColor = new Color(0, 0, 1, 0.5f);
	private ShopSystem shopSystem = null;
	private PlayerPrefsScript playerPrefsScript = null;

	void OnDrawGizmos() {
		Gizmos.color = levelBoundariesDisplayColor;
		
		var topLeft = new Vector3(levelBounds.xMin, levelBounds.yMax, 0);
		var topRight = new Vector3(levelBounds.xMax, levelBounds.yMax, 0);
		var bottomLeft = new Vector3(levelBounds.xMin, levelBounds.yMin, 0);
		var bottomRight = new Vector3(levelBounds.xMax, levelBounds.yMin, 0);
		
		Gizmos.DrawLine(topLeft, bottomLeft);
		Gizmos.DrawLine(bottomLeft, bottomRight);
		Gizmos.DrawLine(bottomRight, topRight);
		Gizmos.DrawLine(topRight, topLeft);

		// The skull marks the trigger centre, using the same y that Start computes. With the
		// defaults this is -1 - 1.5 - 6 + 3 = -5.5.
		var pos = new Vector3((float) (levelBounds.x + levelBounds.width*0.5), 
		                      (float) (levelBounds.yMin - levelBoundsColliderThickness*0.5 - fallOutBuffer + levelBoundsColliderThickness), 
		                      0.0f);
		Gizmos.DrawIcon(pos, "SkullIcon.tif");
	}

	// Use this for initialization
	void Start () {
		GameObject storeKitManager = GameObject.FindGameObjectWithTag("StoreKitManager");
		if (storeKitManager != null) {
			shopSystem = storeKitManager.GetComponent<ShopSystemBehavior>().shopSystem;
		}

		GameObject playerPrefsObject = GameObject.FindGameObjectWithTag("PlayerPrefs");
		if (playerPrefsObject != null) {
			playerPrefsScript = playerPrefsObject.GetComponent<PlayerPrefsScript>();
			// If the stored active level has the same name, this is a restart: the counters are
			// kept and the intro is skipped. Otherwise the counters are reset and a new record is
			// stored.
			if (playerPrefsScript.GetActiveLevelData() != null && playerPrefsScript.GetActiveLevelData().Name == Application.loadedLevelName) {
				showIntro = false;
			} else {
				playerPrefsScript.ResetOutOfJumpsCounter();
				playerPrefsScript.ResetEnemyDeathCounter();
				var activeLevelData = new PlayerPrefsScript.ActiveLevelData();
				activeLevelData.Name = Application.loadedLevelName;
				// Only positive counts are added. With the defaults (-1, 0, 0, 0), none of the
				// four adds anything.
				activeLevelData.StartJumps += numberOfNormalJumps > 0 ? numberOfNormalJumps : 0;
				activeLevelData.StartJumps += numberOfPowerJumps > 0 ? numberOfPowerJumps : 0;
				activeLevelData.StartJumps += numberOfDwarfJumps > 0 ? numberOfDwarfJumps : 0;
				activeLevelData.StartJumps += numberOfParachuteJumps > 0 ? numberOfParachuteJumps : 0;
				playerPrefsScript.SetActiveLevelData(activeLevelData);
				showIntro = true;
			}
		}
		
		// All boundaries are children of one container under this object, so they move and are
		// destroyed along with it.
		var boundariesObject = new GameObject("Created Boundaries");
		boundariesObject.transform.parent = transform;
		
		var objLeft = new GameObject("Left Boundary");
		objLeft.transform.parent = boundariesObject.transform;
		var col = objLeft.AddComponent<BoxCollider>();
		if (col != null) {
			// Side walls cover the bounds, a thickness at each end and the fall-out buffer. With
			// the defaults they are 6 + 3*2 + 6 = 18 high and centred at -1 + 3 - 3 = -1, so they
			// span y -10 to 8.
			col.size = new Vector3(levelBoundsColliderThickness,
			                       (float)(levelBounds.height + levelBoundsColliderThickness*2 + fallOutBuffer),
			                       levelBoundsColliderThickness);
			col.center = new Vector3((float)(levelBounds.xMin - levelBoundsColliderThickness*0.5),
			                         (float)(levelBounds.y + levelBounds.height*0.5 - fallOutBuffer*0.5),
			                         0);
		}
		
		var objRight = new GameObject("Right Boundary");
		objRight.transform.parent = boundariesObject.transform;
		col = objRight.AddComponent<BoxCollider>();
		if (col != null) {
			col.size = new Vector3(levelBoundsColliderThickness,
			                       (float)(levelBounds.height + levelBoundsColliderThickness*2 + fallOutBuffer),
			                       levelBoundsColliderThickness);
			col.center = new Vector3((float)(levelBounds.xMax + levelBoundsColliderThickness*0.5),
			                         (float)(levelBounds.y + levelBounds.height*0.5 - fallOutBuffer*0.5),
			                         0);
		}
		
		var objTop = new GameObject("Top Boundary");
		objTop.transform.parent = boundariesObject.transform;
		col = objTop.AddComponent<BoxCollider>();
		if (col != null) {
			// Top and bottom walls are widened by two thicknesses to close the corners. With the
			// defaults they are 3 + 6 = 9 wide. The top wall spans y 5 to 8.
			col.size = new Vector3((float)(levelBounds.width + levelBoundsColliderThickness*2),
			                       levelBoundsColliderThickness,
			                       levelBoundsColliderThickness);
			col.center = new Vector3((float)(levelBounds.x + levelBounds.width*0.5),
			                         (float)(levelBounds.yMax + levelBoundsColliderThickness*0.5),
			                         0);
		}
		
		var objBottom = new GameObject("Bottom Boundary (Including Fallout Buffer)");
		objBottom.transform.parent = boundariesObject.transform;
		col = objBottom.AddComponent<BoxCollider>();
		if (col != null) {
			col.size = new Vector3((float)(levelBounds.width + levelBoundsColliderThickness*2),
			                       levelBoundsColliderThickness,
			                       levelBoundsColliderThickness);
			// The bottom wall sits fallOutBuffer below the bounds. With the defaults its centre is
			// -1 - 1.5 - 6 = -8.5, so it spans y -10 to -7.
			col.center = new Vector3((float)(levelBounds.x + levelBounds.width*0.5), 
			                         (float)(levelBounds.yMin - levelBoundsColliderThickness*0.5 - fallOutBuffer), 0);
		}
		
		// The trigger lies one thickness above the bottom wall, right on top of it. With the
		// defaults its centre is -5.5, so it spans y -7 to -4, and falling objects meet it before
		// the wall.
		col = gameObject.AddComponent<BoxCollider>();
		if (col != null) {
			col.isTrigger = true;
			col.size = new Vector3((float)(levelBounds.width + levelBoundsColliderThickness*2),
			                       levelBoundsColliderThickness,
			                       levelBoundsColliderThickness);
			col.center = new Vector3((float)(levelBounds.x + levelBounds.width*0.5), 
			                         (float)(levelBounds.yMin - levelBoundsColliderThickness*0.5 - fallOutBuffer + levelBoundsColliderThickness), 0);
		}
		
		ResetLoadingScript.Reset();
		
		var guiCameraObject = GameObject.FindGameObjectWithTag("GuiCamera");
		if (guiCameraObject != null) {
			guiCameraObject.GetComponent<GuiCameraScript>().ResetGui(true);
		}
				
		// This runs only on a restart where the intro is skipped and the unlimited-jumps product
		// is not bought. It sets the time scale to 0 and moves the dialog to x and y 0 of its
		// parent.
		if (!showIntro && shopSystem != null && !shopSystem.HasPurchasedProduct(ProductIdentifiers.UNLIMITEDJUMPS)) {
			if (playerPrefsScript != null && playerPrefsScript.GetOutOfJumpsCounter() == outOfJumpsCounterForShowDialog) {
				GameObject shopDialog = GameObject.FindGameObjectWithTag("ShopDialog");
				if (shopDialog != null) {
					Time.timeScale = 0;
					shopDialog.transform.localPosition = new Vector3(0.0f, 
					                                                 0.0f,
					                                                 shopDialog.transform.localPosition.z);
				}
			}
		}
		
		// Set last, so LoadingLevelfinished returns true only after the boundaries, the GUI reset
		// and the dialog check are done.
		loadingLevelFinsihed = true;
	}
	
	public bool LoadingLevelfinished() {
		return loadingLevelFinsihed;
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player" || other.gameObject.tag == "DeadPlayer") {
			// The player or the dead player reloads the current level. The checks below still run
			// within this call.
			Application.LoadLevel(Application.loadedLevel);
		}
		
		if (other.gameObject.tag == "Enemy") {	
			if (other.gameObject.name == "Enemy_Rat" || other.gameObject.name == "Rat") {
				other.GetComponent<RatScript>().RespawnRat();
			}
			else if (other.gameObject.name == "Enemy_Spider" || other.gameObject.name == "Spider") {
				other.GetComponent<SpiderScript>().DeathSpider();
			}
		}
		
		// Any object with a RespawnObject component is respawned, whatever its tag.
		RespawnObject respawnObject = other.transform.GetComponent<RespawnObject>();
		if (respawnObject != null) {
			respawnObject.Respawn();
		}
	}
	
	public bool ShowIntro() {
		return showIntro;
	}

	public int GetNumberOfJumps(GuiCameraScript.JumpType jumpType) {
		int numberOfJumps = 0;
		
		switch (jumpType) {
			case GuiCameraScript.JumpType.Normal:
				numberOfJumps = numberOfNormalJumps;
				break;
			case GuiCameraScript.JumpType.Dwarf:
				numberOfJumps = numberOfDwarfJumps;
				break;
			case GuiCameraScript.JumpType.Power:
				numberOfJumps = numberOfPowerJumps;
				break;
			case GuiCameraScript.JumpType.Parachute:
				numberOfJumps = numberOfParachuteJumps;
				break;
		}

		// A positive count becomes -1 only when unlimited jumps are both bought and turned on in
		// the options. Counts of 0 or less are returned unchanged, and a jump type not listed
		// gives 0.
		if (numberOfJumps > 0 && shopSystem != null && shopSystem.HasPurchasedProduct(ProductIdentifiers.UNLIMITEDJUMPS) && playerPrefsScript != null && playerPrefsScript.GetOptionData().UnimitedJumps) {
			numberOfJumps = -1;
		}

		return numberOfJumps;
	}
}
