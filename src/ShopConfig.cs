/*
 * Builds a comma-separated string of three store product identifiers in a fixed order, exposed
 * through Identifiers.
 */
using UnityEngine;

public class ShopConfig
{
	public string Identifiers
	{
		get
		{
			return identifiers;
		}
	}

	private string productSeparator = ",";
	private string identifiers = "";

	public ShopConfig()
	{
		AddProduct(ProductIdentifiers.LEVELUNLOCKER);
		AddProduct(ProductIdentifiers.UNLIMITEDJUMPS);
		AddProduct(ProductIdentifiers.SEASON4);
	}

	private void AddProduct(string s)
	{
		// Adding the separator only after the first product avoids a leading comma.
		if (identifiers.Length > 0)
		{
			identifiers += productSeparator;
		}

		identifiers += s;
	}
}
