/*
 * Drives the boost popup. Awake writes the fixed labels and hides the restore and infinite
 * buttons. Update then refreshes the fast-forward labels with projected earnings and enables each
 * button from the current Player state. Double time is granted only once an ad reports that it
 * finished, through the videoFinished callback. Fast-forward deducts bux and hands the minutes to
 * City.ApplyFastForward. CloseTapped restores the HUD and destroys this menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostMenu : MonoBehaviour {

  public Button doubleTimeButton;
  public Button infiniteButton;
  public Button restoreButton;
  public Button ff1Button;
  public Button ff2Button;
  public Button dtButton;

  public static int dtDuration = 10;
  int ff1Duration = 10;
  int ff1Cost = 50;
  int ff2Duration = 60;
  int ff2Cost = 250;
  string doubleTimeStr;
  
  // Use this for initialization
  void Awake () {
    restoreButton.gameObject.SetActive(false);
    // Computed once here and reused in the videoFinished dialog. If GetVar returns 5, the label
    // and the dialog both read "15".
    doubleTimeStr = (dtDuration + UpgradeDefs.GetVar (UpgradeVar.EpicDTAmt)).ToString ("n0");
    doubleTimeButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "双倍加速\n<size=-8><color=#666666>" + doubleTimeStr + "分钟持续\n（视频广告）";
    ff1Button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "快进\n<size=-8><color=#666666>" + ff1Duration.ToString ("n0") + "分钟</color>\n<sprite=2> " + ff1Cost.ToString ("n0");
    ff2Button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "快进\n<size=-8><color=#666666>" + ff2Duration.ToString ("n0") + "分钟</color>\n<sprite=2> " + ff2Cost.ToString ("n0");
    NBSoundManager.PlaySound("关闭");
    infiniteButton.gameObject.SetActive(false);
    // center this button vertically, keeping its height
    RectTransform rt = ff1Button.GetComponent<RectTransform>();
    // Recentres vertically: anchors at 0.1 to 0.3 give a height of 0.2 and a pad of 0.4, so the
    // new anchors are 0.4 to 0.6.
    float curHeight = rt.anchorMax.y - rt.anchorMin.y;
    float heightPad = (1f - curHeight) / 2f;
    rt.anchorMin = new Vector2(rt.anchorMin.x, heightPad);
    // Reads the anchorMin that was just assigned, so this line must come after the line above it.
    rt.anchorMax = new Vector2(rt.anchorMax.x, rt.anchorMin.y + curHeight);
  }
	
	// Update is called once per frame
	void Update () {
    // Blocks a new ad while a boost is still running, so the timer is never overwritten.
    doubleTimeButton.interactable = !Player.infinite && Player.boostLeft <= 0;
    // Earnings are earnRate times seconds. An earnRate of 2 over 10 minutes gives 2 × 10 × 60 =
    // 1200.
    double earnings = Player.earnRate * ff1Duration * 60d;
    ff1Button.GetComponentInChildren<TMPro.TextMeshProUGUI> ().text = "快进\n<size=-8><color=#666666>" + ff1Duration.ToString ("n0") + "分钟: + <sprite=1>" + Hud.PreSufStr(earnings) + Hud.NumSuffix(earnings, false) + "</color>\n<sprite=2> " + ff1Cost.ToString ("n0");
    earnings = Player.earnRate * ff2Duration * 60d;
    ff2Button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "快进\n<size=-8><color=#666666>" + ff2Duration.ToString ("n0") + "分钟: + <sprite=1>" + Hud.PreSufStr(earnings) + Hud.NumSuffix(earnings, false) + "</color>\n<sprite=2> " + ff2Cost.ToString ("n0");
    // bux is rounded first, so 49.6 rounds to 50 and still enables the 50-cost button.
    ff1Button.interactable = Mathf.Round((float)Player.bux) >= ff1Cost;
    ff2Button.interactable = Mathf.Round((float)Player.bux) >= ff2Cost;
    if (Input.GetKeyDown (KeyCode.Escape)) {
      CloseTapped ();
    }
    // Touching the screen with exactly four fingers clears any running double time.
    if (Input.touchCount == 4) {
      Player.boostLeft = 0; // KILLSWITCH FOR DOUBLE TIME!
    }

    NBAdManager.Update ();
  }

  public void InfiniteTapped() {
    Debug.Log("开启永久加速");
  }

  public void DoubleTimeTapped() {
    Debug.Log("开启加速");
    NBAdManager.PlayAd(videoFinished); 
  }

  void videoFinished() {
    // Stored in seconds: 10 minutes becomes 600.
    Player.boostLeft = (dtDuration + UpgradeDefs.GetVar(UpgradeVar.EpicDTAmt)) * 60;
    NBSocial.IncrementEvent(NBSocial.Evt_DoubleTimesStarted, 1);
    CloseTapped();
    NavController.ShowDialog("恭喜", "获得了" + doubleTimeStr + "分钟双倍加速!", string.Empty, "继续", null, null, null);
  }

  public void FF1Tapped() {
    Player.bux -= ff1Cost;
    DoFF (ff1Duration);
  }

  public void FF2Tapped() {
    Player.bux -= ff2Cost;
    DoFF (ff2Duration);
  }

  void DoFF(int mins) {
    // play sound
    NBSoundManager.PlaySound("bank");
    City.instance.ApplyFastForward(mins);
  }

  
  public void RestoreTapped() {
    Debug.Log("RestoreTapped()");
    NBUnityIAPManager.RestorePurchases();
  }

  public void CloseTapped() {
    Debug.Log("CloseTapped()");
    // Clears the HUD's reference to this menu and shows the HUD buttons again before the object is
    // destroyed.
    Hud.instance.showingMenu = null;
    Hud.instance.HideButtons(false);
    GameObject.Destroy(this.gameObject);
  }
}
