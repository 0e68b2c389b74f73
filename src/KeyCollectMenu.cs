/*
 * Runs the menu for cashing in keys. On creation it fills the description's placeholders with the
 * player's total keys (spent plus held) and labels the collect button with the keys this city has
 * earned. Collecting asks for confirmation, and confirming adds the keys, reports them and resets
 * the run to city level 1. Closing, by button or Escape, clears the Hud's menu reference and
 * destroys the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyCollectMenu : MonoBehaviour
{
	public TextMeshProUGUI description;
	
	public TextMeshProUGUI collectBtnLbl;
	
	void Start() {
		NBSoundManager.PlaySound("关闭");

		Hud.instance.SetKeysAttract(false);
	}
		   
	
	void Awake() {
		// Awake runs before Start, and the placeholders are replaced only once. If the totals
		// change while the menu is open, the text is not refreshed.
		string desc = description.text;
		desc = desc.Replace("[kspent]", (Player.keysSpent + Player.keys).ToString("n0"));
		desc = desc.Replace("[TEB]", (Player.keysSpent + Player.keys).ToString("n0"));
		description.text = desc;
		collectBtnLbl.text = "<sprite=5>+" + City.instance.KeysEarned().ToString("n0");
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			CloseTapped();
		}
	}
	
	public void CollectTapped() {
		NavController.ShowDialog("声望", "你确定想要 \n<b>回到城市1</b>\n收集" + City.instance.KeysEarned().ToString() + " 钥匙吗？", "取消", "确定", HandleCollectDialog);
	}
	
	private void HandleCollectDialog(int btnIndex, DlgStub dlg) {
		// Index 1 is the second button given to ShowDialog. Any other index leaves the player's
		// state untouched.
		if (btnIndex == 1)
		{			
			// The keys are added before SubmitScore, so the submitted spent-plus-held total
			// already includes this collection.
			Player.keys += City.instance.KeysEarned();
			NBSocial.IncrementEvent(NBSocial.Evt_KeysCollected, (uint)City.instance.KeysEarned());
			NBSocial.SubmitScore((long)(Player.keysSpent + Player.keys), NBSocial.BoardIdKeys);
			Player.coins = Player.StartCoins[0];
			Player.cityLvl = 1;
			Player.earnRate = 0;
			City.totalEarn = 0;
			Player.completions++;
            NBSoundManager.PlaySound("cheer");
			UpgradeDefs.ClearCounts();
            Player.pastEarnRates.Clear();
			City.instance.Advance();
            Player.pastEarnRates.Clear();
		}
    }
	
	public void CloseTapped() {
		Debug.Log("CloseTapped()");
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		Destroy(this.gameObject);
	}
}
