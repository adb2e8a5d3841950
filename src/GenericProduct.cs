/*
 * Holds one store product's identifier, title, description, price and currency symbol as strings
 * that start empty, and formats them as multi-line text through ToString.
 */
using UnityEngine;

public class GenericProduct {

	static public GenericProduct convertFromStoreKit( object storeKitProduct ) {
		GenericProduct product = new GenericProduct();
		return product;
	}
	
	
	public override string ToString() {
		return string.Format( "<GenericProduct>\nID: {0}\nTitle: {1}\nDescription: {2}\nPrice: {3}\nCurrency Symbol: {4}", productIdentifier, title, description, price, currencySymbol );
	}
	
	public string productIdentifier = "";
	public string title = "";
	public string description = "";
	public string price = "";
	public string currencySymbol = "";
}
