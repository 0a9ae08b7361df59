using UnityEngine;

public class ShopManager
{
	public static void Prepare()
	{
		AndroidInAppPurchaseManager.Client.AddProduct("gun_platinum");
		AndroidInAppPurchaseManager.Client.AddProduct("gun_gold");
		AndroidInAppPurchaseManager.Client.Connect();
	}
}
