using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using TongjinSdk;

[ExecuteInEditMode]
public class Hud : MonoBehaviour {
	public TextMeshProUGUI cnameText,
							popText,
                            coinText,
						 	buxText,
						 	earnText,
						 	buildText,
						 	floatText,
						 	lvlText,
						 	fpsText,
							keyText;
    public GameObject boostTimeBG,
        pigCountBG;
    public TextMeshProUGUI boostTimeText,
        pigCountText;
	public RectTransform lvlBarFill,
						 autoBarFill;
	public GameObject autoBarBGGO;
	private Color origLvlFillColor;
	private Sprite origLevelButtonSprite,
		           origMissionButtonSprite;
	public Image	competedLevelButtonImage,
					completedMissionButtonImage;
	public Button 	levelButton,
					keyButton,
					buxButton,
					upgradesButton,
					boostsButton,
					missionButton,
					menuButton,
					buildButton,
                    pigButton,
					tutorialButton;
	private RectTransform canvasRT,
						  floatRT;
	public long lastToggleTicks = 0;
	public GameObject showingMenu = null;
	private Dictionary<string,GameObject> menuCache = new Dictionary<string,GameObject>();

	private bool attractMission = false;
	private bool attractLvl = false;
	private bool attractBuild = false;
	private bool attractUpgrades = false;
	private bool attractKeys = false;

	public static Hud instance = null;

	private static string suf = "";
	private static int numCommas = 0;
	public static float avgFPS = 30f;
	private int fCount = 0;
	private long lastFrameCalc = 0;
	public static float BotHudHeight = 0;

	void Awake() {
		instance = this;
	}

	void Start() {
		Canvas c = this.gameObject.GetComponent<Canvas>();
		canvasRT = c.gameObject.GetComponent<RectTransform>();
		floatRT = floatText.GetComponent<RectTransform>();

		ScaleCanvas();
		instance = this;

		coinText.text 	= CoinStr();
		buxText.text 	= BuxStr();
		earnText.text 	= RateStr();

		origLvlFillColor = lvlBarFill.gameObject.GetComponent<Image>().color;
		origLevelButtonSprite = levelButton.image.sprite;
		origMissionButtonSprite = missionButton.image.sprite;

		lastFrameCalc = DateTime.Now.Ticks;

		Rect sr = NBUtils.RectTransformToScreenSpace(canvasRT);
		Debug.Log("ScreenPixelRect: " + sr);
		Rect br = NBUtils.RectTransformToScreenSpace(buildButton.GetComponent<RectTransform>());
		Debug.Log("BtnPixelRect: " + br);
        BotHudHeight = br.height * Screen.height / sr.height;
        Debug.Log ("BotHudHeight: " + BotHudHeight);
        Debug.Log("Screen: " + Screen.width +"," + Screen.height);

        // In edit mode the scene's own positions stay as they are.
        if(!Application.isPlaying) {
            return;
        }
        // 调整到 Test 刘海屏分辨率能完整展示：
        var offset = new Vector3(0, -150, 0);
        if (TongjinSdk.ScreenManager.Instance.IsExtendedNotchScreen)
        {
            offset.y -= 70;
            Debug.Log("Hud: Notch screen detected!");
        }
        foreach(string name in new string[] {
            "Main Camera/HUD Canvas/TopBar",
            "Main Camera/HUD Canvas/TopBarShadow",
            "Main Camera/HUD Canvas/Bokeh Button",
            "Main Camera/HUD Canvas/CityName",
            "Main Camera/HUD Canvas/CityNameBump",
            "Main Camera/HUD Canvas/EarnBar",
            "Main Camera/HUD Canvas/EarnBarShadow",
            "Main Camera/HUD Canvas/Float Text",
            "Main Camera/HUD Canvas/Key Button",
            "Main Camera/HUD Canvas/Level Button",
            "Main Camera/HUD Canvas/Missions Button"})
        {
            MoveObject(name, offset);
        }
	}

    void MoveObject(string name, Vector3 offset)
    {
        var go = GameObject.Find(name);
        if (go == null)
        {
            Debug.LogWarning("Hud.MoveObject: " + name + " not exists!");
            return;
        }
        go.transform.localPosition += offset;
    }

    void OnDestroy()
    {
        ScreenManager.Instance.removeNode("Main Camera/HUD Canvas/CityName");
    }

	public static void ClearMenuCaches() {
		instance.menuCache.Clear();
	}

	public void OnPointerClick(PointerEventData eventData) {
	}

	public static bool IsPointerOverUI() {
		#if UNITY_STANDALONE
        return EventSystem.current.IsPointerOverGameObject();
        #else
		if(Input.touchCount>0) {
			if(Input.GetTouch(0).phase==TouchPhase.Began) {
				if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
					Debug.Log("Touched the UI");
					return true;
				}
				else return false;
			}
		}
		return EventSystem.current.IsPointerOverGameObject();
		#endif
	}

	public void BuxButtonTapped() {
		ShowIAPShop();
	}

	public void SetKeysAttract(bool attract) {
		attractKeys = attract;
		if(!attract) {
			NBUtils.UnAttract(keyButton.gameObject);
		}
	}

	public void SetMissionAttract(bool attract) {
		missionButton.image.overrideSprite = (!attract) ? origMissionButtonSprite :
																completedMissionButtonImage.sprite;

		attractMission = attract;
		if(!attract)
		{
			NBUtils.UnAttract(missionButton.gameObject);
		}
	}

	public void SetLvlAttract(bool attract) {
		attractLvl = attract;
		if(!attract)
		{
			NBUtils.UnAttract(levelButton.gameObject);
		}
	}

	public void SetBuildAttract(bool attract) {
		attractBuild = attract;
		if(!attract)
		{
			NBUtils.UnAttract(buildButton.gameObject);
		}
	}

	public void SetUpgradesAttract(bool attract) {
		attractUpgrades = attract;
		if(!attract)
		{
			NBUtils.UnAttract(upgradesButton.gameObject);
		}
	}

	private void ScaleCanvas() {
		float cWidth = Camera.main.orthographicSize * Screen.width/Screen.height;		
		canvasRT.sizeDelta = new Vector2(800f,800 * Screen.height/Screen.width);
		float scale = cWidth*2f/800f;
		canvasRT.transform.localScale = new Vector3(scale,scale,scale);
	}

	public static void FloatText(string text, Vector3 pos) {
		instance.floatText.text = text;
		Vector3 screenPos = Camera.main.WorldToViewportPoint(pos);
		Vector3 proportionalPos = new Vector3((screenPos.x*instance.canvasRT.sizeDelta.x),
			                                  (screenPos.y*instance.canvasRT.sizeDelta.y),0f);
		instance.floatRT.anchoredPosition = new Vector2(proportionalPos.x,proportionalPos.y);
		instance.floatText.alpha = 1f;
		instance.floatRT.gameObject.SetActive(true);
	}

    public static bool IsBuildEnabled()
    {
        return instance.buildButton.interactable;
    }

	void Update() {
		if(!Application.isPlaying) {
			return;
		}

		cnameText.text  = City.cityNames[Player.cityLvl-1];

		coinText.text 	= CoinStr();
		buxText.text 	= BuxStr();
		earnText.text 	= RateStr();

		keyText.text	= KeyStr();
		UpdatePop();
		buildText.text 	= BuildStr();

		if(City.instance!=null && City.instance.constructionCount()<((Player.cityLvl-1)%8)+1) {
			buildButton.interactable = true;
		}
		else {
			buildButton.interactable = false;
		}

		if(floatText.IsActive()) {
			floatText.alpha-=1f * Time.deltaTime/Time.timeScale;
			floatRT.Translate(0f,30f*Time.deltaTime/Time.timeScale,0f);
			if(floatText.alpha<=0f) {
				floatText.gameObject.SetActive(false);
			}
		}

		fCount++;
		if(Player.tutStep==2) {
			attractBuild = true;
		}
		else if(Player.tutStep==3) {
			SetBuildAttract(false);
		}

		if((DateTime.Now.Ticks - lastFrameCalc)>=TimeSpan.TicksPerSecond) {
			avgFPS = (fCount * 10000000f / (DateTime.Now.Ticks - lastFrameCalc));
			fpsText.text = Mathf.RoundToInt(avgFPS).ToString() + " FPS";
			lastFrameCalc = DateTime.Now.Ticks;
			fCount = 0;
		}

		if(attractKeys) {
			NBUtils.Attract(keyButton.gameObject);
		}
		if(attractMission) {
			NBUtils.Attract(missionButton.gameObject);
		}
		if(attractLvl) {
			NBUtils.Attract(levelButton.gameObject);
		}
		if(attractBuild) {
			NBUtils.Attract(buildButton.gameObject);
		}
		if(attractUpgrades) {
			NBUtils.Attract(upgradesButton.gameObject);
		}

        if (Player.boostLeft > 0 || Player.infinite)
        {
            boostTimeText.gameObject.SetActive(true);
            boostTimeText.text = !Player.infinite ? NBUtils.secondsToString((long)Player.boostLeft) :
                "2x";
        }
        else
        {
            boostTimeText.gameObject.SetActive(false);
        }
        boostTimeBG.SetActive(boostTimeText.gameObject.activeSelf);

        // pig currency
        pigCountText.text = PreSufStr(Player.pig) + NumSuffix(Player.pig);

        // 处理 Android 返回键
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // 如果没有任何对话面板在显示：保存并退出游戏
            if (showingMenu == null && NavController.CurrentDialog() == null)
            {
                Player.Save();
                SdkManager.Instance.exitGame();
            }
        }
	}

	public void UpdatePop() {
		if(!Application.isPlaying) {
			return;
		}

		popText.text = PopStr();

		lvlText.text = Player.cityLvl.ToString();
		lvlBarFill.anchorMax = new Vector2(Mathf.Min(1f,Convert.ToSingle(City.instance.GetPopulation()/(City.popLimits[Player.cityLvl-1]))),1f);

		if(City.instance.GetPopulation()>=City.popLimits[Player.cityLvl-1]) {
			lvlBarFill.gameObject.GetComponent<Image>().color = Color.green;
			levelButton.image.overrideSprite = competedLevelButtonImage.sprite;
			if (Player.keys == 0 && Player.keysSpent == 0 && Player.cityLvl==1) {
				SetLvlAttract(true);
			}
		}
		else {
			SetLvlAttract(false);
			lvlBarFill.gameObject.GetComponent<Image>().color = origLvlFillColor;
			levelButton.image.overrideSprite = origLevelButtonSprite;
		}
    }

	public void UpdateAutoBar(float percent) {
		if(percent==0f) {
			autoBarBGGO.SetActive(false);
			autoBarFill.anchorMax = new Vector2(0f,autoBarFill.anchorMax.y);
			return;
		}
		autoBarBGGO.SetActive(true);
		autoBarFill.anchorMax = new Vector2(Mathf.Min(1f,percent),autoBarFill.anchorMax.y);
	}

	public void SetCityLvl(int lvl) {
		lvlText.text = lvl.ToString();
	}

	void LateUpdate() {
		ScaleCanvas();
	}

	string PopStr() {
		if(City.instance==null)
			return "<sprite=0>0";
		
		return "<sprite=0>" + PreSufStr(City.instance.GetPopulation()) + 
						"<size=-10><color=#6282a3>" + NumSuffix(City.instance.GetPopulation());
	}

	string CoinStr() {
		return "<sprite=1>" + PreSufStr(Player.coins) + 
					"<size=-10><color=#6282a3>" + NumSuffix(Player.coins,true);
	}

	string BuxStr() {
		return "<b><color=#999999>+</color></b>  <sprite=2>" + PreSufStr(Player.bux) + NumSuffix(Player.bux);
	}

	string RateStr() {
        int keyBonusPercent = Mathf.RoundToInt((float)(Player.keys + Player.keysSpent));
        return PreSufStr(Player.earnRate * Time.timeScale)
                + "<color=#6282a3>" + NumSuffix(Player.earnRate * Time.timeScale) + "<size=-6>/秒"
                    + ((keyBonusPercent > 0) ? "<color=#008331FF> <cspace=-1>(+" + keyBonusPercent.ToString("n0") + "%)" : string.Empty);
    }

	string KeyStr() {
		if(City.instance==null) {
			return "+0";
		}
		return "+" + City.instance.KeysEarned();
	}

	string BuildStr() {
		if(City.instance==null) {
			return "<sprite=1>1,000";
		}
		if(City.instance.totalLotLvls==0) {
			return "<color=#ff3a2b>购买土地！";
		}
		return "建造：" + Mathf.Max(0,(((Player.cityLvl-1)%8)+1)-City.instance.constructionCount());
	}

	public void HideButtons(bool hide=true) {
		lastToggleTicks = DateTime.Now.Ticks;
		if(hide) {
			if(TouchCamera.instance!=null) {
				TouchCamera.instance.ClearTouches();
			}
		}

		levelButton.gameObject.SetActive		(!hide);
		keyButton.gameObject.SetActive			(!hide);
		buxButton.gameObject.SetActive			(!hide);
		upgradesButton.gameObject.SetActive		(!hide);
		boostsButton.gameObject.SetActive		(!hide);
		missionButton.gameObject.SetActive		(!hide);
		menuButton.gameObject.SetActive			(!hide);
		buildButton.gameObject.SetActive		(!hide);
        pigButton.gameObject.SetActive          (!hide);
		tutorialButton.gameObject.SetActive		(Player.tutStep>=0 && Player.tutStep<=TutorialFocus.LastTutStep && !hide);
		if(!hide) {
			if(MissionDefs.CurrentMission()==null) {
				missionButton.gameObject.SetActive(false);
			}
            NBSoundManager.PlaySound("关闭");
		}
	}

	public static void ShowBuildingFocus(Lot lot) { 
		Debug.Log ("Hud.ShowBuildingFocus()");
		if(instance.showingMenu==null) {
			instance.buildButton.gameObject.GetComponent<BuildButton>().OnButtonUp();
			if(lot.IsEmpty()) {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/EmptyFocus")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				EmptyFocus focus = go.GetComponent<EmptyFocus>();
				focus.SetLot(lot);
			}
			else if(lot.IsSpecial()) {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Special Building Focus")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				SpecialBuildingFocus focus = go.GetComponent<SpecialBuildingFocus>();
				focus.SetLot(lot);
			}
			else {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Building Focus")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				BuildingFocus focus = go.GetComponent<BuildingFocus>();
				focus.SetLot(lot);
			}
			instance.HideButtons(true);
		}
	}

	public void HandleTutorialButton() {
		ShowCurrentTutStep();
	}

	public static void ShowCurrentTutStep() {
		if(instance.showingMenu!=null) {
			DestroyImmediate(instance.showingMenu);
		}
		GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/TutFocus")) as GameObject;
		go.transform.SetParent(instance.gameObject.transform,false);
		instance.HideButtons(true);
	}

	public static void ShowBuildingShop(bool lockedCat, bool orig = false, DSO startDSO = null) {
		Debug.Log("Hud.ShowBuildingShop(" + lockedCat + ")");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Building Shop")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			BuildingShop bs = go.GetComponent<BuildingShop>();
			bs.InitCategory(lockedCat, orig, startDSO);
			instance.HideButtons(true);
		}
	}

    public static void ShowIAPShop()
    {
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/ShopMenu")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
    }

	public static void ShowMissionFocus(DSO m) {
		Debug.Log ("Hud.ShowMissionFocus()");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/MissionFocus")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			MissionFocus mfoc = go.GetComponent<MissionFocus>();
			mfoc.SetMission(m);
			instance.HideButtons(true);
		}
	}

	public static void ShowMainMenu() {
		Debug.Log ("Hud.ShowMainMenu()");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/MainMenu")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
	}

	public static void ShowCloudMenu() {
		Debug.Log ("Hud.ShowCloudMenu()");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/CloudMenu")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
	}

	public static void ShowBoostMenu() {
		Debug.Log ("Hud.ShowBoostMenu()");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/BoostMenu")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
	}

	public static void ShowPrestigeMenu() {
		Debug.Log ("Hud.ShowPrestigeMenu()");
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/KeyCollectMenu")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
	}

	public static void ShowUpgradeList(bool repop=false) {
		Debug.Log("Hud.ShowUpgradeList");
		if(instance.showingMenu==null || repop) {
			Debug.Log("Hud.ShowUpgradeList1");
			UpgradeList.upgradeMade = false;
			if(instance.showingMenu!=null) {
				instance.showingMenu.SetActive(false);
			}
			Debug.Log("Hud.ShowUpgradeList2");
			if(instance.menuCache.ContainsKey("升级")) {
				Debug.Log("Hud.ShowUpgradeList3");
				instance.showingMenu = instance.menuCache["升级"];
				instance.showingMenu.SetActive(true);
				Debug.Log("Hud.ShowUpgradeList4");
			}
			else {
				Debug.Log("Hud.ShowUpgradeList5");
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Upgrade List")) as GameObject;
				go.GetComponent<UpgradeList>().Populate();
				go.transform.SetParent(instance.gameObject.transform,false);
				instance.menuCache["升级"] = go;
				Debug.Log("Hud.ShowUpgradeList6");
			}
			Debug.Log("Hud.ShowUpgradeList7");
			instance.HideButtons(true);
            NBSoundManager.PlaySound("CityHall");
			Debug.Log("Hud.ShowUpgradeList8");
		}
	}

	public static void ShowEpicUpgradeList() {
		if(instance.showingMenu!=null) {
			instance.showingMenu.SetActive(false);
		}
		if(instance.menuCache.ContainsKey("EpicUpgrades")) {
			instance.showingMenu = instance.menuCache["EpicUpgrades"];
			instance.showingMenu.SetActive(true);
		}
		else {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Upgrade List")) as GameObject;
			go.GetComponent<UpgradeList>().Populate(true);
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.menuCache["EpicUpgrades"] = go;
		}
		instance.HideButtons(true);
        NBSoundManager.PlaySound("CityHall");
	}

	public static void ShowBankList() {
		if(instance.showingMenu==null) {
			if(instance.menuCache.ContainsKey("BankList")) {
				instance.showingMenu = instance.menuCache["BankList"];
				instance.showingMenu.SetActive(true);
			}
			else {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Bank List")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				instance.menuCache["BankList"] = go;
			}
			instance.HideButtons(true);
            NBSoundManager.PlaySound("银行");
		}
	}

	public static void ShowCarList() {
		if(instance.showingMenu==null) {
			if(instance.menuCache.ContainsKey("车辆")) {
				instance.showingMenu = instance.menuCache["车辆"];
				instance.showingMenu.SetActive(true);
			}
			else {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Car List")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				instance.menuCache["车辆"] = go;
			}
			instance.HideButtons(true);
            NBSoundManager.PlaySound("鸣笛");
		}
	}

	public static void ShowPlaneList() {
		if(instance.showingMenu==null) {
			if(instance.menuCache.ContainsKey("飞机")) {
				instance.showingMenu = instance.menuCache["飞机"];
				instance.showingMenu.SetActive(true);
			}
			else {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Plane List")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				instance.menuCache["飞机"] = go;
			}
			instance.HideButtons(true);
            if (City.WorldNum() == 0)
            {
                NBSoundManager.PlaySound("airport");
            }
            else if (City.WorldNum() > 0)
            {
                NBSoundManager.PlaySound("satellite");
            }
		}
	}

	public static void ShowBoatList() {
		if(instance.showingMenu==null) {
			if(instance.menuCache.ContainsKey("船只")) {
				instance.showingMenu = instance.menuCache["船只"];
				instance.showingMenu.SetActive(true);
			}
			else {
				GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Boat List")) as GameObject;
				go.transform.SetParent(instance.gameObject.transform,false);
				instance.menuCache["船只"] = go;
			}
			instance.HideButtons(true);
			if (City.WorldNum() == 0)
            {
                NBSoundManager.PlaySound("ship");
            }
            else if (City.WorldNum() > 0)
            {
                NBSoundManager.PlaySound("rover");
            }

		}
	}

	public static void ShowBuildingList() {
		if(instance.showingMenu==null) {
			GameObject go = instance.showingMenu = Instantiate(Resources.Load("Prefabs/Building List")) as GameObject;
			go.transform.SetParent(instance.gameObject.transform,false);
			instance.HideButtons(true);
		}
	}

	public void LevelButtonTapped() {
		double pl = City.popLimits[Player.cityLvl-1];
		if(City.instance.GetPopulation()<pl) {
			NavController.ShowDialog("人口不足", "你必须达到" + PreSufStr(pl) + " " + NumSuffix(pl,true) +
										"人口才能进入下一个城市！", "", "继续");
			return;
		}
        NBSoundManager.PlaySound("cheer");

		if(Player.cityLvl==City.popLimits.Length) {
			NavController.ShowDialog("恭喜！", "你完成了" + City.popLimits.Length + "所有城市！声望返回" +
										"至城市1，或者等待我们推出新城市！", "", "继续");

		}
		else {
			NavController.ShowDialog("恭喜！", "你已经达到了进入下一个城市所需的人口！", "取消", "下一座城市",
										HandleNextCityDlg);
		}
	}

	public void HandleNextCityDlg(int btnIndex, DlgStub dlg) {
		if(btnIndex==1) {
            if (AdManager.Instance.isAdReady(2))
            {
                AdManager.Instance.showAd(2);
            }
			int pllen = City.popLimits.Length;
			bool completedAll=false,
				 worldChanged=false;
			int keys = 0;
			int oldWN = City.WorldNum();
			if(Player.cityLvl==pllen) {
				completedAll = true;
				keys = City.instance.KeysEarned();
				Player.completions++;
			}
			Player.pastEarnRates[Player.cityLvl.ToString()] = Player.earnRate * (1d+0.002d*City.instance.bankLot.lotLvl);
			Player.cityLvl++;
			if(City.WorldNum()>oldWN) {
				worldChanged = true;
			}

			if(Player.cityLvl>pllen) {
				Player.cityLvl = 1;
				worldChanged = true;
			}

			Player.coins = Player.StartCoins[City.WorldNum()]*((Player.cityLvl-1) % 8 + 1);
            Player.earnRate = 0;
			if(worldChanged) {
				Player.pastEarnRates.Clear();
			}

			UpgradeDefs.ClearCounts();
			City.instance.Advance();

			NavController.ClearCurrentDialog(true);

			if(completedAll) {
				NavController.ShowDialog("", "你取得了 <b>" + keys.ToString("n0") + " 个钥匙</b> " +
											"完成所有" + pllen + "城市！", "", "收集", HandleKeysDlg, keys, "key");

			}
		}
	}

	public void KeysButtonTapped() {
		ShowPrestigeMenu();
	}

	void HandleKeysDlg(int btnIndex, DlgStub stub) {
		if(btnIndex==1) {
			Player.keys += (int)stub.data;
			Player.pastEarnRates.Clear();
			Player.coins = Player.StartCoins[0];
			Player.cityLvl = 1;
			Player.earnRate = 0f;
			UpgradeDefs.ClearCounts();
			City.instance.Advance();
			ShowBuildingShop(true);
            NBSoundManager.PlaySound("cheer");
		}
	}

	public void ClearMenuCache() {
		menuCache.Clear();
	}

	public void MissionsButtonTapped() {
		if(MissionDefs.CurrentMission()==null) {
			NavController.ShowDialog("任务完成", "恭喜，你完成了所有任务！", "", "继续");
		}
		else {
			ShowMissionFocus(MissionDefs.CurrentMission());
		}
	}

	public void MenuButtonTapped() {
        NBSoundManager.PlaySound("关闭");
		ShowMainMenu();
	}

	public void UpgradesButtonTapped() {
		if(instance.showingMenu==null) {
			ShowUpgradeList();
		}
	}

	public void BokehButtonTapped() {
		City.instance.ToggleBokeh();
	}

	public void BoostsButtonTapped() {
		ShowBoostMenu();
	}

	public void BuildButtonTapped() {
        Debug.Log ("BuildButtonTapped()");
		if(instance.showingMenu==null) {
			City.instance.DoBuildingUpgrade(true);
		}
	}

	public static string NumSuffix(double num,bool longVer=false) {
		suf = "";
		numCommas = (int)(Mathf.Log10((float)num)/3);
		if(longVer) {
			switch (numCommas) {
				case 2:
					suf = "百万";
					break;
				case 3:
					suf = "十亿";
					break;
				case 4:
					suf = "万亿";
					break;
				case 5:
					suf = "千万亿";
					break; 
				case 6:
					suf = "百亿亿";
					break;
				case 7:
					suf = "百万的六乘方";
					break;
				case 8:
					suf = "百万的七乘方";
					break;
				case 9:
					suf = "octillion";
					break;
				case 10:
					suf = "nonillion";
					break;
				default:
					break;
			}
		}
		else {
			switch (numCommas) {
				case 2:
					suf = "M";
					break;
				case 3:
					suf = "B";
					break;
				case 4:
					suf = "t";
					break;
				case 5:
					suf = "q";
					break; 
				case 6:
					suf = "Q";
					break;
				case 7:
					suf = "s";
					break;
				case 8:
					suf = "S";
					break;
				case 9:
					suf = "o";
					break;
				case 10:
					suf = "n";
					break;
				default:
					break;
			}
		}

		return suf;
	}

	public static string PreSufStr(double num) {
		numCommas = (int)(Mathf.Log10((float)num)/3);
		if(numCommas<2) {
			return num.ToString("n0");
		}
		return (num/Mathf.Pow(10f,numCommas*3f)).ToString("n2");
	}
}
