/*
 * Checks the shop buttons and ShopSystem's saved purchases. A "Dialog" button slides a shared
 * dialog into view, and a "Buy" button inside it buys that button's product. A purchase is saved
 * only when IABAndroid has the product marked paid. Purchases live in PlayerPrefs under
 * "PURCHASED_JJ_" plus the product id, as "id,quantity", and a new ShopSystem reads them back. The
 * console is captured to check the Flurry and OpenURL lines the scripts write.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests {
	// The shop's buttons are internal to the game: added by class name, fields set as a scene sets them.
	static GameObject ShopButton(string name, Vector3 position, string type, string product = "None", Transform dialog = null, Transform parent = null) {
		// The dialog is handed to each button; a Buy button parented under it moves with it, so it
		// sits where the taps expect it once the dialog opens.
		return Scenes.Button(name, parent, position, Vector3.one, "ShopButtonScript", "shopButtonType", type, "productType", product, "dialog", dialog);
	}

	[Fact]
	public void ShopDialogBuysOnlyAPaidProductAndKeepsIt() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		Transform dialog = null;
		MeshRenderer confirm = null, buyable = null;
		Camera camera = Scene.Build(() => {
			// The dialog starts at x = -10, out of the camera's view. When it opens it moves to 0,
			// putting the child Buy button at (0, -1).
			dialog = Scenes.Object("Dialog", null, null, new Vector3(-10f, 0f, 0f)).transform;
			ShopButton("Buy", new Vector3(-10f, -1f, 0f), "Buy", "None", dialog, dialog);
			GameObject season = ShopButton("Season4", new Vector3(3f, 0f, 0f), "Dialog", "Season", dialog);
			confirm = Scenes.Object("Confirm", null, season.transform).AddComponent<MeshRenderer>();
			confirm.enabled = false;
			buyable = Scenes.Object("Buyable", null, season.transform).AddComponent<MeshRenderer>();
			return Scene.MainCamera();
		});
		Host.Step();

		// Without payment the dialog opens and Buy closes it again. Nothing is saved, and
		// ClickBuyItem is logged while BoughtItem is not.
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Equal(0f, dialog.localPosition.x);
		Scene.Tap(camera, new Vector3(0f, -1f, 0f));
		Assert.Equal(-10f, dialog.localPosition.x);
		Assert.False(PlayerPrefs.HasKey("PURCHASED_JJ_season4"));
		Assert.Contains("Flurry event: ClickBuyItem", console.ToString());
		Assert.DoesNotContain("BoughtItem", console.ToString());

		// Once paid, the same taps save "season4,1", log BoughtItem with the item id, show the
		// confirm renderer and hide the buyable one. A fresh ShopSystem sees the purchase from
		// PlayerPrefs.
		IABAndroid.MarkPaid(ProductIdentifiers.SEASON4);
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Scene.Tap(camera, new Vector3(0f, -1f, 0f));
		Host.Step();
		Assert.Equal("season4,1", PlayerPrefs.GetString("PURCHASED_JJ_season4"));
		Assert.Contains("Flurry event: BoughtItem {userId=", console.ToString());
		Assert.Contains("itemId=season4}", console.ToString());
		Assert.True(confirm.enabled);
		Assert.False(buyable.enabled);
		Assert.True(new ShopSystem().HasPurchasedProduct(ProductIdentifiers.SEASON4));
	}

	[Fact]
	public void SavedPurchasesCountOnlyWithAProductAndAPositiveQuantity() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// A record counts only with an id and a positive quantity. A quantity of 0 fails, and a
		// missing quantity logs a parse error; empty and null ids are never purchased.
		PlayerPrefs.SetString("PURCHASED_JJ_levelunlocker", "levelunlocker,1");
		PlayerPrefs.SetString("PURCHASED_JJ_unlimitedjumps", "unlimitedjumps,0");
		PlayerPrefs.SetString("PURCHASED_JJ_season4", "season4");
		ShopSystem shop = new ShopSystem();
		Assert.True(shop.HasPurchasedProduct(ProductIdentifiers.LEVELUNLOCKER));
		Assert.False(shop.HasPurchasedProduct(ProductIdentifiers.UNLIMITEDJUMPS));
		Assert.False(shop.HasPurchasedProduct(ProductIdentifiers.SEASON4));
		Assert.Contains("parse purchased products error", console.ToString());
		Assert.False(shop.HasPurchasedProduct(""));
		Assert.False(shop.HasPurchasedProduct(null));

		// The second save does not replace the first: the record stays at quantity 2.
		shop.SavePurchasedProduct(ProductIdentifiers.SEASON4, "", 2);
		shop.SavePurchasedProduct(ProductIdentifiers.SEASON4, "", 5);
		Assert.Equal("season4,2", PlayerPrefs.GetString("PURCHASED_JJ_season4"));
		Assert.True(new ShopSystem().HasPurchasedProduct(ProductIdentifiers.SEASON4));
	}

	[Fact]
	public void RestoreButtonKeepsThePaidProductsOnly() {
		Scene.Reset();
		Host.Build(Scenes.Kept);
		IABAndroid.MarkPaid(ProductIdentifiers.LEVELUNLOCKER);
		Camera camera = Scene.Build(() => {
			ShopButton("Restore", Vector3.zero, "Restore");
			return Scene.MainCamera();
		});
		Host.Step();
		// Restore writes only the product marked paid, and none for the others.
		Scene.Tap(camera, Vector3.zero);
		Assert.Equal("levelunlocker,1", PlayerPrefs.GetString("PURCHASED_JJ_levelunlocker"));
		Assert.False(PlayerPrefs.HasKey("PURCHASED_JJ_unlimitedjumps"));
		Assert.False(PlayerPrefs.HasKey("PURCHASED_JJ_season4"));
	}

	[Fact]
	public void CancelClosesTheShopDialogAndRestoresTime() {
		Scene.Reset();
		Host.Build(Scenes.Kept);
		Transform dialog = null;
		Camera camera = Scene.Build(() => {
			dialog = Scenes.Object("Dialog", null, null, new Vector3(-10f, 0f, 0f)).transform;
			ShopButton("Cancel", new Vector3(-10f, -1f, 0f), "DialogCancel", "None", dialog, dialog);
			ShopButton("Jumps", new Vector3(3f, 0f, 0f), "Dialog", "UnlimitedJumps", dialog);
			return Scene.MainCamera();
		});
		Host.Step();
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Equal(0f, dialog.localPosition.x);
		// A timeScale of 0 is set as a paused game would have it; Cancel closes the dialog and
		// sets it back to 1.
		Time.timeScale = 0f;
		Scene.Tap(camera, new Vector3(0f, -1f, 0f));
		Assert.Equal(-10f, dialog.localPosition.x);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GiftButtonOpensTheGiftLinkOnIPhoneAndIsRemovedOnAndroid() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		// Under the platform left by Reset the gift button removes itself within a frame. On
		// IPhonePlayer a tap opens ProductIdentifiers.GIFT_THIS_APP.
		GameObject android = Scene.Build(() => GiftButton(new Vector3(3f, 0f, 0f)));
		Host.Step();
		Assert.True(android == null);

		Host.Platform = RuntimePlatform.IPhonePlayer;
		Camera camera = Scene.Build(() => {
			GiftButton(Vector3.zero);
			return Scene.MainCamera();
		});
		Host.Step();
		Scene.Tap(camera, Vector3.zero);
		Assert.Contains("Application.OpenURL: " + ProductIdentifiers.GIFT_THIS_APP, console.ToString());
	}

	static GameObject GiftButton(Vector3 position) {
		return Scenes.Button("GiftApp", null, position, Vector3.one, "GiftAppButtonScript");
	}
}
