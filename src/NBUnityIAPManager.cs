using UnityEngine;
using System;
using System.Collections.Generic;
using Device;

/// <summary>
/// In-app purchases through the app store. Bux are credited only when the store reports the
/// purchase paid; the piggy bank pays out Player.pig as bux and empties it.
/// </summary>
public class NBUnityIAPManager {
	public const string PROD_BUXSMALL = "bux_small";
	public const string PROD_BUXMED = "bux_med";
	public const string PROD_BUXLARGE = "bux_large";
	public const string PROD_PIG = "pig";
	
	static Dictionary<string, double> _buxForProd = new Dictionary<string, double> {
		{ PROD_BUXSMALL, 500 },
		{ PROD_BUXMED, 3000 },
		{ PROD_BUXLARGE, 10000 },
	};
	
	// the store's price strings of the products it sells
	static Dictionary<string, string> _prices = new Dictionary<string, string>();
	
	public NBUnityIAPManager() {
		_prices = AppStore.FetchProducts(new string[] { PROD_BUXSMALL, PROD_BUXMED, PROD_BUXLARGE, PROD_PIG });
	}
	
	public static string PriceStrForProd(string prodId) {
		string price;
		return _prices.TryGetValue(prodId, out price) ? price : string.Empty;
	}
	
	// onDone runs when the store has answered, paid or not.
	public static void BeginPurchase(string prodId, Action onDone) {
		if(_prices.ContainsKey(prodId) && AppStore.Purchase(prodId)) {
			if(prodId == PROD_PIG) {
				Player.bux += Player.pig;
				Player.pig = 0;
			} else {
				Player.bux += _buxForProd[prodId];
			}
			Player.Save();
		} else {
			Debug.Log("NBUnityIAPManager: " + prodId + " not paid");
		}
		if(onDone != null)
			onDone();
	}
	
	// Every product is a consumable, so a restore gives nothing back.
	public static void RestorePurchases() {
		List<string> restored = AppStore.Restore();
		Debug.Log("NBUnityIAPManager: restored " + restored.Count);
	}
}
