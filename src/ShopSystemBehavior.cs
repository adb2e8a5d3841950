/*
 * Creates a ShopSystem that survives scene loads, updates it every frame, and deinitializes it
 * when destroyed.
 */
using UnityEngine;

public class ShopSystemBehavior : MonoBehaviour
{
	public ShopSystem shopSystem;
	
	void Awake()
	{
		DontDestroyOnLoad(this.transform.gameObject);
		shopSystem = new ShopSystem();
	}

	void OnDestroy()
	{
		if(shopSystem!=null)
		{
			shopSystem.Deinitialize();
		}
	}

	void Update()
	{
		if(shopSystem!=null)
		{
			shopSystem.Update();
		}
	}
}
