/*
 * Stores the save callback, then calls Initialize on construction and keeps an empty product list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopIOS : Shop {
    private List<GenericProduct> genericProducts = new List<GenericProduct>();

    public ShopIOS(ShopSystem.OnProductSave onProductSave) {
        this.onProductSave = onProductSave;
        Initialize();
    }
}
