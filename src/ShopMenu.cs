/*
 * Runs a shop panel that shows the player's piggy-bank total and the prices of three currency
 * packs, and starts in-app purchases when its buttons are tapped. Awake keeps the title text with
 * its "[amt]" placeholder, and Update rebuilds the title from that copy every frame so it follows
 * Player.pig. The pig purchase only starts once the bank holds 2000, while each pack purchase
 * passes a callback that refreshes its own price label. Closing hands control back to the HUD and
 * destroys the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SocialPlatforms;

public class ShopMenu : MonoBehaviour {

	string	origPigTitle;
	public TextMeshProUGUI	pensionPigTitle;
	public TextMeshProUGUI	pigPriceLbl;
	public TextMeshProUGUI	smallBuxPriceLbl;
	public TextMeshProUGUI	medBuxPriceLbl;
	public TextMeshProUGUI	largeBuxPriceLbl;

	void Awake() {

		// Must be read before the next line overwrites the label, because afterwards the live text
		// no longer holds "[amt]" and Update could not substitute into it.
		origPigTitle = pensionPigTitle.text;
		pensionPigTitle.text = origPigTitle.Replace("[amt]", Player.pig.ToString("n0"));
		pigPriceLbl.text = "打开储蓄罐";
		smallBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXSMALL);
		medBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXMED);
		largeBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXLARGE);

	}

    void Start()
    {
        NBSoundManager.PlaySound("Bux");

    }

    void Update() {

		pensionPigTitle.text = origPigTitle.Replace("[amt]", Player.pig.ToString("n0"));

		if (Input.GetKeyDown(KeyCode.Escape)) {
			CloseTapped();	
		}
	}

	public void PigTapped() {

		Debug.Log("PigTapped!");

		// The limit is inclusive: at 2000 or more the purchase starts, below it only a dialog
		// appears and nothing is bought.
		if (Player.pig < 2000) {
			NavController.ShowDialog("小猪储蓄罐", "在你的储蓄罐达到2000钱币之前不能打开！", string.Empty, "继续");
		} else {
			NBUnityIAPManager.BeginPurchase(NBUnityIAPManager.PROD_PIG, null);
        }

	}

	public void SmallBuxTapped() {

		Debug.Log("SmallBuxTapped!");

        // The callback puts the price label back to its product's price string from the IAP
        // manager.
        NBUnityIAPManager.BeginPurchase(NBUnityIAPManager.PROD_BUXSMALL, () => {
            smallBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXSMALL);
        });

	}

    public void MedBuxTapped()
    {

        Debug.Log("MedBuxTapped!");

        NBUnityIAPManager.BeginPurchase(NBUnityIAPManager.PROD_BUXMED, () => {
            medBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXMED);
        });

    }

    public void LargeBuxTapped()
    {

        Debug.Log("LargeBuxTapped!");

        NBUnityIAPManager.BeginPurchase(NBUnityIAPManager.PROD_BUXLARGE, () => {
            largeBuxPriceLbl.text = NBUnityIAPManager.PriceStrForProd(NBUnityIAPManager.PROD_BUXLARGE);
        });

    }

    public void CloseTapped() {
		Debug.Log("CloseTapped()");
		// Clearing showingMenu lets TouchCamera.Update handle touches again, since it returns
		// early while any menu is set.
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		Destroy(gameObject);
	}


}
