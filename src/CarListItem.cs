/*
 * Drives one row of the car menu. Populate stores the definition and list index and fills the
 * labels and icon. Update then reapplies the opacity and cost label every frame.
 * HandleUpgradeButton performs the purchase.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CarListItem : MonoBehaviour
{
	public TextMeshProUGUI uTitle;

	public TextMeshProUGUI uDesc;

	public TextMeshProUGUI btnText;

	public TextMeshProUGUI btnCost;

	public Image uIcon;

	public Button uBtn;

	public CanvasGroup cGroup;

	private DSO def;

	private int index;

	private void Start()
	{
	}

	private void Update()
	{
		SetOpacity();
		UpdateVarLbls();
	}

	public void Populate(DSO uDef, int listIndex)
	{
		index = listIndex;
		def = uDef;
		uTitle.text = (string)def["name"];
		uDesc.text = (def["desc"] as string);
		uIcon.overrideSprite = Resources.Load<Sprite>("Sprites/" + (string)def["icon"]);
		UpdateVarLbls();
		SetOpacity();
	}

	private void SetOpacity()
	{
		// Owned rows and the next purchasable row are opaque. For example, with carsUnlocked 3,
		// rows 0–3 are full and rows 4 and later are faded to 0.25.
		if (index <= City.carsUnlocked)
		{
			cGroup.alpha = 1f;
			uBtn.interactable = (Player.coins >= City.CarCost(index));
		}
		else
		{
			cGroup.alpha = 0.25f;
			uBtn.interactable = false;
		}
	}

	private void UpdateVarLbls()
	{
		// A strict comparison marks owned rows. The next row (index == carsUnlocked) keeps its
		// button and shows its cost.
		if (index < City.carsUnlocked)
		{
			btnCost.text = string.Empty;
			uBtn.gameObject.SetActive(value: false);
		}
		else
		{
			double cost = City.CarCost(index);
			btnCost.text = "<sprite=1>" + Hud.PreSufStr(cost) + Hud.NumSuffix(cost);
		}
	}

	public void HandleUpgradeButton()
	{
		Debug.Log("Upgrade Button: " + uTitle.text);
		// CarCost is evaluated before carsUnlocked is incremented, so the check and the deduction
		// use the same price.
		if (Player.coins >= City.CarCost(index))
		{
			Player.coins -= City.CarCost(index);
			City.carsUnlocked++;
			NBSoundManager.PlaySound("鸣笛");
			UpdateVarLbls();
			Player.Save();
			CarList.carUnlocked = true;
		}
	}
}
