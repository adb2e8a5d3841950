/*
 * Keeps the set of purchased products in memory and in PlayerPrefs, and forwards purchase,
 * restore, update and deinit calls to an Android shop. The constructor first rebuilds the set from
 * the comma-separated identifiers in ShopConfig. It then creates ShopAndroid with
 * SavePurchasedProduct as its save callback, so completed purchases flow back into the dictionary
 * and PlayerPrefs. HasPurchasedProduct answers from the dictionary alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopSystem
{

    public delegate void OnProductPurchase(bool purchased, string productIdentifier);

    public delegate void OnProductSave(string productIdentifier, string receipt, int quantity);

    private Shop shop;
    /// <summary>
    /// PlayerPrefs key prefix; each stored value has the form identifier,quantity.
    /// </summary>
    private string purchasedPreString = "PURCHASED_JJ_";
    /// <summary>
    /// Only true entries are ever added; a missing key means not purchased.
    /// </summary>
    private Dictionary<string, bool> purchasedProducts = new Dictionary<string, bool>();
    private string productIdentifiers = "";

    public ShopSystem()
    {
        LoadConfigProducts(new ShopConfig());
        shop = new ShopAndroid(new OnProductSave(this.SavePurchasedProduct));
    }

    public void Deinitialize()
    {
        shop.Deinitialize();
    }

    public void Update()
    {
        shop.Update();
    }

    void LoadConfigProducts(ShopConfig shopConfig)
    {
        purchasedProducts.Clear();
        productIdentifiers = shopConfig.Identifiers;

        if (productIdentifiers != null && productIdentifiers.Length > 0)
        {
            try
            {
                // Identifiers are used exactly as split, so "a, b" looks up " b" with its leading
                // space.
                foreach (string p in productIdentifiers.Split(new char[] { ',' }))
                {
                    ReadPurchasedProduct(p);
                }
            }
            catch (Exception e)
            {
                Debug.Log("parse config products error: " + e);
            }
        }
    }

    void ReadPurchasedProduct(String a)
    {
        String r = PlayerPrefs.GetString(purchasedPreString + a);
        if (r != null && r.Length > 0)
        {
            try
            {
                string[] p = r.Split(new char[] { ',' });
                string productIdentifier = p[0];
                // A stored value without a comma makes p[1] throw, and a quantity of 0 or less is
                // ignored; in both cases the product stays unpurchased. A product listed twice in
                // the config makes Add throw, which is logged.
                int quantity = int.Parse(p[1]);
                if (productIdentifier != null && quantity > 0)
                {
                    purchasedProducts.Add(productIdentifier, true);
                    Debug.Log("product already purchased : " + a);
                }
            }
            catch (Exception e)
            {
                Debug.Log("parse purchased products error: " + e);
            }
        }
    }

    public bool HasPurchasedProduct(String s)
    {
        // Null, empty or unknown identifiers count as not purchased.
        return s != null && s.Length > 0 && purchasedProducts.ContainsKey(s) && purchasedProducts[s];
    }

    public void GetProductListFromShop()
    {
        Debug.Log("try to get product list " + productIdentifiers);
    }

    public void GiftThisApp()
    {
        Application.OpenURL(ProductIdentifiers.GIFT_THIS_APP);
    }

    public void PurchaseProduct(String identifier, int quantity, OnProductPurchase buttonEnableCallback, OnProductPurchase buyResultCallback)
    {
        shop.Purchase(identifier, quantity, buttonEnableCallback, buyResultCallback);
    }

    public void PurchaseProduct(String identifier, int quantity, OnProductPurchase buttonEnableCallback)
    {
        // The shop receives null for any callback that is not given.
        shop.Purchase(identifier, quantity, buttonEnableCallback, null);
    }

    public void PurchaseProduct(String identifier, int quantity)
    {
        PurchaseProduct(identifier, quantity, null);
    }

    public void RequestProductList(String productIdentifiers)
    {
    }

    public void RestoreItems()
    {
        shop.RestoreItems();
    }

    public void SavePurchasedProduct(String productIdentifier, String receipt, int quantity)
    {
        // Only the first save for an identifier writes PlayerPrefs; later saves are logged, so the
        // stored quantity stays the first one.
        if (!purchasedProducts.ContainsKey(productIdentifier))
        {
            purchasedProducts.Add(productIdentifier, true);
            PlayerPrefs.SetString(purchasedPreString + productIdentifier, productIdentifier + "," + quantity);
        }
        else
        {
            Debug.Log("product " + productIdentifier + " was already in internal purchased product list");
        }
    }

}
