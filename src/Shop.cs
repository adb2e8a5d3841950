/*
 * Base type for store backends. It holds purchase callbacks, wait flags and a request start time
 * next to a 180-second timeout constant, and declares empty virtual operations. Both constructors
 * do nothing, so the onProductSave argument is not stored here.
 */
using UnityEngine;

public class Shop
{
	protected float startRequest;

	protected const float TIMEOUT_SHOP = 180.0f;

	//a check if there is awaiting a buy response!
	protected bool waitingForBuyResponse;
	protected bool waitingForStoreProductList;

	protected ShopSystem.OnProductPurchase onProductPurchase;
	protected ShopSystem.OnProductPurchase onBuyResult;
	protected ShopSystem.OnProductSave onProductSave;

	protected string onProductPurchaseName;

	public Shop ()
	{

	}

	public Shop (ShopSystem.OnProductSave onProductSave)
	{

	}

	public virtual void Initialize()
	{

	}

	public virtual void Deinitialize()
	{

	}

	public virtual void Update()
	{

	}

	public virtual void Purchase (string identifier, int quantity, ShopSystem.OnProductPurchase buttonEnableCallback, ShopSystem.OnProductPurchase buyResultCallback)
	{

	}

	public virtual void RestoreItems()
	{

	}

	public virtual void AddPurchaseListener()
	{

	}

	public virtual void RemovePurchaseListener()
	{

	}

	public virtual void AddRestoreListener()
	{

	}

	public virtual void RemoveRestoreListener()
	{

	}
}
