/*
 * Serves as the settings menu: on wake it hides the version label and social button and sets which
 * extra buttons show, and on start it fills each toggle label from the current state. Each Handle
 * method flips one setting, either a static flag on a sound, ad or notification manager or a
 * PlayerPrefs key stored as 1 or 0, then redraws that setting's label. Closing, by button or
 * Escape, resets the Hud's menu state and destroys this menu object.
 */
using System.Linq;
using UnityEngine;
using TongjinSdk;

using TMPro;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	public TextMeshProUGUI musicLbl, sfxLbl, videoLbl, noteLbl, immersiveLbl, shadowLbl, verLbl;
	public Button socialButton;
	public Image gpgsImage;

	void Awake() {
		Debug.Log("Swapping icon: " + gpgsImage.sprite);
		// Activates the immersive label's parent so that toggle row is visible.
		immersiveLbl.gameObject.transform.parent.gameObject.SetActive( true );

		verLbl.gameObject.SetActive(false);
		socialButton.gameObject.SetActive(false);

		// The contact button shows only when the platform manager reports it should.
		transform.activateObject("CloudButton", PlatformManager.Instance.showContactButton());
		transform.activateObject("GamesButton", false);
		transform.activateObject("ShopButton", false);


		var cloudLbl = transform.Find("CloudButton/CloudButtonLbl");
		if ( cloudLbl != null ) {
			var cloudLblText = cloudLbl.GetComponent<TextMeshProUGUI>();
			if(cloudLblText != null) {
				// The label is cleared only when both the child and its text component are found;
				// if either is missing it is skipped.
				cloudLblText.text = "";
			}
		}
	}

	// Use this for initialization
	void Start() {
		// Labels are filled from the current state so they are correct as soon as the menu opens.
		RefreshSFXLbl();
		RefreshMusicLbl();
		RefreshNotesLbl();
		RefreshVideoLbl();
		RefreshImmersiveLbl();
		RefreshShadowsLbl();
	}

	void Update() {
		// Android back-button support
		if(Input.GetKeyDown(KeyCode.Escape)) {
			CloseTapped();
		}
	}

	public void HandleThanksBtn() {
		NavController.ShowDialog(
			"VelreBex 致谢",
			"Alan Reed, Beth Moss, Carl Hunt, Dana Fox, Evan Lowe, Fiona Park, Gary Stone, Helen Ward, Ivan Cole, Jill Frost, the Something Awful Forums and all testers!<size=-6>\n\nAdditional art by Laura Finch\nIcons made by Freepik from www.flaticon.com",
			string.Empty,
			"继续");
	}

	public void HandleResBtn() {
		Debug.Log("RESOLUTION");
		// Forces 720x1280 fullscreen at 30 Hz, then turns the main camera off and on again.
		Screen.SetResolution(720, 1280, true, 30);
		GameObject cam = Camera.main.gameObject;
		cam.SetActive(false);
		cam.SetActive(true);
	}

	public void HandleShadowsBtn() {
		var disabled = false;
		// A missing key counts as enabled, so the first tap stores 1 (disabled).
		if(PlayerPrefs.HasKey("shadowsDisabled")) {
			disabled = PlayerPrefs.GetInt("shadowsDisabled") == 1;
		}

		disabled = !disabled;
		PlayerPrefs.SetInt("shadowsDisabled", disabled ? 1 : 0);
		RefreshShadowsLbl();
		// The saved value is also pushed to City so it applies at once.
		City.shadowsDisabled = disabled;
	}
	public void HandleVideoBtn() {
		// These toggles flip static fields only; nothing is written to PlayerPrefs here.
		NBAdManager.adsDisabled = !NBAdManager.adsDisabled;
		RefreshVideoLbl();
	}

	public void HandleNoteBtn() {
		NBNotificationManager.notesDisabled = !NBNotificationManager.notesDisabled;
		RefreshNotesLbl();
	}

	public void HandleMusicBtn() {
		NBSoundManager.isMusicMuted = !NBSoundManager.isMusicMuted;
		RefreshMusicLbl();
	}

	public void HandleSFXBtn() {
		NBSoundManager.isSFXMuted = !NBSoundManager.isSFXMuted;
		RefreshSFXLbl();
	}

	public void HandleImmersiveBtn() {
		var disabled = false;
		if(PlayerPrefs.HasKey("immersiveDisabled")) {
			disabled = PlayerPrefs.GetInt("immersiveDisabled") == 1;
		}

		disabled = !disabled;
		PlayerPrefs.SetInt("immersiveDisabled", disabled ? 1 : 0);
		RefreshImmersiveLbl();

		// Fullscreen is on exactly when immersive mode is not disabled.
		Screen.fullScreen = !disabled;
	}

	void RefreshMusicLbl() {
		// Sprite index 3 marks muted or disabled, and 4 marks on; every label uses this pattern.
		this.musicLbl.text = " <sprite=" + (NBSoundManager.isMusicMuted ? 3 : 4) + ">音乐";
	}

	void RefreshSFXLbl() {
		this.sfxLbl.text = " <sprite=" + (NBSoundManager.isSFXMuted ? 3 : 4) + ">音效";
	}

	void RefreshVideoLbl() {
		this.videoLbl.text = " <sprite=" + (NBAdManager.adsDisabled ? 3 : 4) + ">视频请求";
	}

	void RefreshNotesLbl() {
		this.noteLbl.text = " <sprite=" + (NBNotificationManager.notesDisabled ? 3 : 4) + ">提示";
	}

	void RefreshImmersiveLbl() {
		var disabled = false;
		// Uses the same default as the handler: a missing key reads as not disabled.
		if(PlayerPrefs.HasKey("immersiveDisabled")) {
			disabled = PlayerPrefs.GetInt("immersiveDisabled") == 1;
		}
		this.immersiveLbl.text = " <sprite=" + (disabled ? 3 : 4) + ">拟真";
	}

	void RefreshShadowsLbl() {
		var disabled = false;
		if(PlayerPrefs.HasKey("shadowsDisabled")) {
			disabled = PlayerPrefs.GetInt("shadowsDisabled") == 1;
		}
		this.shadowLbl.text = " <sprite=" + (disabled ? 3 : 4) + ">阴影";
	}

	public void BuildingsTapped() {
		// The menu is closed before the shop opens; ShopTapped follows the same order.
		CloseTapped();
		Hud.ShowBuildingShop(true, false);
	}

	public void CloudTapped() {
		SdkManager.Instance.showContact();
	}

	public void GamesTapped() {
	}

	public void ShopTapped() {
		CloseTapped();
		Hud.ShowIAPShop();
	}

	public void SocialTapped() {
		NBSocial.ShowNativeAchievementsUI();
	}

	public void CloseTapped() {
		Debug.Log("CloseTapped()");
		// The Hud state is reset first, and then the object is destroyed.
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		Destroy(gameObject);
	}

	///////////////////////
	///	Unused/Stubbed Out
	///////////////////////

	public void AdvanceTapped() {

	}
}
