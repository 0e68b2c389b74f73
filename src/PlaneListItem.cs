using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One row in the plane/satellite shop list, shaped like BoatListItem; index is its slot, compared
/// against City.planesUnlocked to decide owned, next-to-buy or locked.
/// </summary>
public class PlaneListItem : MonoBehaviour {
	public TextMeshProUGUI uTitle;
	public TextMeshProUGUI uDesc;
	public TextMeshProUGUI btnText;
	public TextMeshProUGUI btnCost;

	public Image uIcon;
	public Button uBtn;
	public CanvasGroup cGroup;

	DSO def;
	int index;

	// Update is called once per frame
	void Update () {
		SetOpacity();
		UpdateVarLbls();
	}

	public void Populate(DSO uDef, int listIndex) {
		index = listIndex;
		def = uDef;
		// Keys carry the world number as a suffix, so world 0 reads "name0", "desc0", "icon0".
		uTitle.text = (string)def["name" + City.WorldNum()];
		uDesc.text = def["desc" + City.WorldNum()] as string;
		uIcon.overrideSprite = Resources.Load<Sprite>("Sprites/" + def["icon" + City.WorldNum()]);

		UpdateVarLbls();
		SetOpacity();
	}

	void SetOpacity() {
		// Index equal to planesUnlocked is the next purchasable slot, so it stays fully visible;
		// anything beyond is dimmed and disabled.
		if (index <= City.planesUnlocked) {
			cGroup.alpha = 1f;
			uBtn.interactable = Player.coins >= City.PlaneCost(index);
		} else {
			cGroup.alpha = 0.25f;
			uBtn.interactable = false;
		}
	}

	void UpdateVarLbls() {
		// Already owned: the buy button is hidden rather than priced.
		if (index < City.planesUnlocked) {
			btnCost.text = string.Empty;
			uBtn.gameObject.SetActive(false);
		} else {
			double cost = City.PlaneCost(index);
			btnCost.text = "<sprite=1>" + Hud.PreSufStr(cost) + (Hud.NumSuffix(cost, false));
		}
	}

	public void HandleUpgradeButton() {
		Debug.Log("Upgrade Button: " + uTitle.text);
		// Re-checks coins at tap time because interactable is only refreshed once per frame.
		if (Player.coins >= City.PlaneCost(index)) {
			Player.coins -= City.PlaneCost(index);
			City.planesUnlocked++;
			if (City.WorldNum() == 0) {
				NBSoundManager.PlaySound("airport");
			} else if (City.WorldNum() > 0) {
				NBSoundManager.PlaySound("satellite");
			}
			UpdateVarLbls();
			Player.Save();
		}
	}
}
