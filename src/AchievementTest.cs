/*
 * Provides handler methods that pass test actions to the shop, achievement and Flurry systems held
 * by three manager objects in the scene. OnEnable looks up those objects by name once. Update then
 * reads each system reference from its behavior on every frame until it is non-null. Every handler
 * checks its reference first, so calls made before a reference is obtained do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementTest : MonoBehaviour
{
	private AchievementSystem achievementSystem;
	private ShopSystem shopSystem;
	private FlurryUpdater flurryUpdater;

	private GameObject storeKitManager;
	private GameObject gameCenterManager;
	private GameObject flurryManager;

	private void OnEnable()
	{
		this.storeKitManager = GameObject.Find ("StoreKitManager");
		this.gameCenterManager = GameObject.Find ("GameCenterManager");
		this.flurryManager = GameObject.Find ("FlurryManager");
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
		if (this.shopSystem == null && this.storeKitManager != null)
		{
			// The manager objects are looked up only in OnEnable, so if one was absent then, its
			// reference stays null until the component is enabled again.
			this.shopSystem = this.storeKitManager.GetComponent<ShopSystemBehavior>().shopSystem;
		}
		if (this.achievementSystem == null && this.gameCenterManager != null)
		{
			this.achievementSystem = this.gameCenterManager.GetComponent<AchievementBehavior>().achievementSystem;
		}
		if (this.flurryUpdater == null && this.flurryManager != null)
		{
			this.flurryUpdater = this.flurryManager.GetComponent<FlurryBehavior>().updater;
		}
	}

	private void OnEndEvents()
	{
		if (this.flurryUpdater != null)
		{
			// Restarts the updater by deinitializing it and then initializing it, in that order.
			this.flurryUpdater.Deinitialize();
			this.flurryUpdater.Initialize();
		}
	}

	private void OnLogEvent()
	{
		if (this.flurryUpdater != null)
		{
			this.flurryUpdater.LogEvent("testevent");
		}
	}

	private void OnLogEventDic()
	{
		if (this.flurryUpdater != null)
		{
			Dictionary<string, string> events = new Dictionary<string, string>();
			// Event parameters are strings, so the numbers are appended to "" to convert them.
			events.Add("time", "" + Time.timeSinceLevelLoad);

			// Next(100) excludes its bound, so "user" is a value from 0 to 99.
			int random = new System.Random().Next(100);
			events.Add("user", "" + random);		
			// DateTime.Now is read twice, so the logged time and the sent "currentTime" can differ
			// slightly.
			Debug.Log("send time " + System.DateTime.Now.ToString());
			events.Add("currentTime", "" + System.DateTime.Now.ToString());
			
			this.flurryUpdater.LogEvent("testeventparameter", events);
		}
	}

	private void OnEarnJumps()
	{
		if (this.achievementSystem != null)
		{
			Debug.Log("deprecated!");
		}
	}
	
	private void OnResetAchievements()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.ResetAchievements();
		}
	}

	private void OnSendAchievements()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.UpdateAchievementsToGameCenterWithoutWaiting();
		}
	}
	
	private void OnGetShopItems()
	{
		if (this.shopSystem != null)
		{
			this.shopSystem.GetProductListFromShop();
		}
	}
	
	
	private void OnForceAuthenticate()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.ForceAuthenticate();
		}
	}

	private void OnShowLeaderboard()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.ShowLeaderboard();
		}
	}

	private void OnBuyFirstItem()
	{
		if (this.shopSystem != null)
		{
			// Each buy handler requests a quantity of one for a fixed product identifier.
			this.shopSystem.PurchaseProduct(ProductIdentifiers.LEVELUNLOCKER, 1);
		}
	}

	private void OnBuySecondItem()
	{
		if (this.shopSystem != null)
		{
			this.shopSystem.PurchaseProduct(ProductIdentifiers.UNLIMITEDJUMPS, 1);
		}
	}

	private void OnBuyThirdItem()
	{
		if (this.shopSystem != null)
		{
			this.shopSystem.PurchaseProduct(ProductIdentifiers.SEASON4, 1);
		}
	}

	private void OnRestoreItems()
	{
		if (this.shopSystem != null)
		{
			this.shopSystem.RestoreItems();
		}
	}

	private void OnGiftThisApp()
	{
		if (this.shopSystem != null)
		{
			this.shopSystem.GiftThisApp();
		}
	}

	private void OnReportScore()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.ReportScore (1002);
		}
	}
}
