/*
 * Shows a localized label for whatever lies straight ahead of the main camera. Start replaces the
 * English defaults with dictionary values when an object tagged PlayerPrefs exists. Every frame,
 * Update casts a ray from the camera along world +Z and picks a text by the name of the object
 * hit. It commits that text to the tk2d text mesh and shows the mesh. Hitting an unknown object
 * clears and hides the label; hitting nothing only hides it.
 */
using System;

public class SeasonTitleScript: UnityEngine.MonoBehaviour {

	/// <summary>
	/// These English strings stay in use when no object tagged PlayerPrefs is found.
	/// </summary>
	private string season1 = "Season 1";
	
	private string season2 = "Season 2";
	
	private string season3 = "Season 3";

	private string season4 = "Season 4";
	
	private string shop = "Shop";

	private string giftApp = "Gift app to friend";

	void Start ()
	{
		UnityEngine.GameObject go = UnityEngine.GameObject.FindGameObjectWithTag ("PlayerPrefs");
		
		if (go != null)
		{
			LanguageDictionaryScript dictionary = go.GetComponent<LanguageDictionaryScript>();
			
			this.season1 = dictionary.GetValueForKey("SEASON_1");
			
			// Dictionary values store a line break as the two characters backslash and n. Replace
			// turns them into a real newline so the label can span two lines.
			this.season1 = this.season1.Replace("\\n", "\n");
			
			this.season2 = dictionary.GetValueForKey("SEASON_2");
			
			this.season2 = this.season2.Replace("\\n", "\n");
			
			this.season3 = dictionary.GetValueForKey("SEASON_3");
			
			this.season3 = this.season3.Replace("\\n", "\n");

			this.season4 = dictionary.GetValueForKey("SEASON_4");
			
			this.season4 = this.season4.Replace("\\n", "\n");

			this.shop = dictionary.GetValueForKey("SHOP");
			
			this.shop = this.shop.Replace("\\n", "\n");

			this.giftApp = dictionary.GetValueForKey("GIFT_APP");

			this.giftApp = this.giftApp.Replace("\\n", "\n");
		}
	}

	void Update ()
	{
		// The ray uses world forward, not the camera's facing, so turning the camera does not
		// change what is hit.
		UnityEngine.Ray ray = new UnityEngine.Ray (UnityEngine.Camera.main.transform.position, UnityEngine.Vector3.forward);
		UnityEngine.RaycastHit hit;
		if (UnityEngine.Physics.Raycast (ray, out hit, 100000000.0f))
		{			
			if (hit.transform.name == "Season_1_Trigger")
			{
				GetComponent<tk2dTextMesh>().text = this.season1;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else if (hit.transform.name == "Season_2_Trigger")
			{
				GetComponent<tk2dTextMesh>().text = this.season2;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else if (hit.transform.name == "Season_3_Trigger")
			{
				GetComponent<tk2dTextMesh>().text = this.season3;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else if (hit.transform.name == "Season_4_Trigger")
			{
				GetComponent<tk2dTextMesh>().text = this.season4;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else if (hit.transform.name == "Gift_App_Trigger" && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
			{
				GetComponent<tk2dTextMesh>().text = this.giftApp;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else if (hit.transform.name == "Shop_Button_Trigger")
			{
				GetComponent<tk2dTextMesh>().text = this.shop;
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = true;
			}
			else
			{
				// An unrecognised object clears the text as well as hiding it.
				GetComponent<tk2dTextMesh>().text = "";
				GetComponent<tk2dTextMesh>().Commit();
				GetComponent<UnityEngine.MeshRenderer>().enabled = false;
			}
		}
		else
		{
			// With no hit the mesh is hidden, but the last text stays in place.
			GetComponent<UnityEngine.MeshRenderer>().enabled = false;
		}
	}
}
