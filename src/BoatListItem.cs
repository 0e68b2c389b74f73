/*
 * Shows one boat entry in a purchase list. Populate fills the title, description and icon from a
 * DSO, and then every frame SetOpacity and UpdateVarLbls compare the entry's index with
 * City.boatsUnlocked and Player.coins. Entries below boatsUnlocked are owned. The entry equal to
 * it is the next one to buy, and higher entries are dimmed and locked. HandleUpgradeButton spends
 * the coins, advances boatsUnlocked and saves the player.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoatListItem : MonoBehaviour {
  public TextMeshProUGUI uTitle;
  public TextMeshProUGUI uDesc;
  public TextMeshProUGUI btnText;
  public TextMeshProUGUI btnCost;

  public Image uIcon;
  public Button uBtn;
  public CanvasGroup cGroup;

  DSO def;
  int index;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    SetOpacity();
    UpdateVarLbls();
  }

  public void Populate(DSO uDef, int listIndex) {
    index = listIndex;
    def = uDef;
    // Keys carry the world number as a suffix, so when WorldNum() returns 1 the title is read from
    // "name1".
    uTitle.text = (string)def["name" + City.WorldNum()];
    uDesc.text = def["desc" + City.WorldNum()] as string;
    Debug.Log("Setting sprite for: " + uIcon.name);
    string sprPath = "Sprites/" + def["icon" + City.WorldNum()];
    Debug.Log("sprPath: " + sprPath);
    Sprite newSpr = Resources.Load<Sprite>(sprPath);
    Debug.Log("newSpr: " + newSpr);
    uIcon.overrideSprite = newSpr;
    
    UpdateVarLbls();
    SetOpacity();
  }

  void SetOpacity() {
    // With boatsUnlocked at 2, entries 0 to 2 get full alpha and entry 3 gets 0.25. Only entry 2
    // can still be pressed, because UpdateVarLbls hides the button on 0 and 1.
    if (index <= City.boatsUnlocked) {
      cGroup.alpha = 1f;
      uBtn.interactable = Player.coins >= City.BoatCost(index);
    } else {
      cGroup.alpha = 0.25f;
      uBtn.interactable = false;
    }
  }

  void UpdateVarLbls() {
    if (index < City.boatsUnlocked) {
      btnCost.text = string.Empty;
      // Nothing in this class turns the button back on once it has been hidden.
      uBtn.gameObject.SetActive(false);
    } else {
      double cost = City.BoatCost(index);
      btnCost.text = "<sprite=1>" + Hud.PreSufStr(cost) + (Hud.NumSuffix(cost, false));
    }
  }

  public void HandleUpgradeButton() {
    Debug.Log("Upgrade Button: " + uTitle.text);
    // The cost is checked again at the moment of purchase, so coins are only deducted when they
    // cover the price.
    if (Player.coins >= City.BoatCost(index)) {
      Player.coins -= City.BoatCost(index);
      City.boatsUnlocked++;
      if (City.WorldNum() == 0) {
        NBSoundManager.PlaySound("ship"); // sail
      } else if (City.WorldNum() > 0) {
        NBSoundManager.PlaySound("rover");
      }
      UpdateVarLbls();
      Player.Save();
    }
  }
}
