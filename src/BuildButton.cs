using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildButton : MonoBehaviour {

  public Button btn;
  public TMPro.TextMeshProUGUI priceLbl;

  /// <summary>
  /// Hold-to-repeat delays: half a second at first, a tenth of a second at minimum, in DateTime
  /// ticks.
  /// </summary>
  long startRepeatDelay = TimeSpan.TicksPerSecond / 2;
  long minRepeatDelay = TimeSpan.TicksPerSecond / 10;

  bool isPressing;
  long lastTriggerTicks; // keep track of the last build action here so we can add some delay
  long curRepeatDelay;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
    priceLbl.alpha = btn.IsInteractable() ? 1f : 0.5f;
  }
	
  public void OnButtonDown() {
    Debug.Log("BuildButton.OnButtonDown()");
    isPressing = true;
    curRepeatDelay = startRepeatDelay;
    // Set even when the button is disabled so the tooltip delay restarts on every press.
    Hud.instance.lastToggleTicks = DateTime.Now.Ticks; // always increment this timer so we can delay the tooltip
    if (btn.IsInteractable()) {
      Hud.instance.BuildButtonTapped();
      // Only a successful first build stamps the time the repeat delay is measured from.
      lastTriggerTicks = DateTime.Now.Ticks; // take a breath after the first one
    }
  }

  public void OnButtonUp() {
    Debug.Log("BuildButton.OnButtonUp()");
    isPressing = false;
  }
}
