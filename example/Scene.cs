// The start's scene: what the main scene holds, and a blank prefab for every path the scripts load
// with a script on it. Everything is built inactive with its fields wired, then activated, so every
// Awake sees wired fields and runs before any Start (Start runs at the first frame).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

public static class Scene
{
	/// <summary>A fresh engine with the main scene built and the prefabs registered; no frame has run yet.</summary>
	public static void Build(string dataDir, bool editor)
	{
		EngineHost.Reset();
		EngineHost.persistentDataPath = dataDir;
		EngineHost.isEditor = editor;
		EngineHost.SetScreen(750, 1334);
		Blank.Clear();
		RegisterPrefabs();
		BuildMainScene();
	}

	static void BuildMainScene()
	{
		// City 1's view, which City.Awake sets again for each city that has one.
		GameObject cam = Blank.New("Main Camera", false);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(-262f, 277f, -264f);
		cam.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 130f;
		cam.AddComponent<TouchCamera>();
		cam.AddComponent<VignetteAndChromaticAberration>();
		cam.AddComponent<TiltShift>().enabled = false;
		GameObject hud = Hud();
		hud.transform.SetParent(cam.transform, false);
		hud.SetActive(true);

		GameObject player = Blank.New("Player", false);
		player.AddComponent<Player>();
		GameObject nav = Blank.New("NavController", false);
		nav.AddComponent<NavController>();
		GameObject events = Blank.New("EventSystem", false);
		events.AddComponent<EventSystem>();
		events.AddComponent<StandaloneInputModule>();
		GameObject sun = Blank.New("Sun", false);
		sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		sun.AddComponent<Light>().type = LightType.Directional;
		GameObject push = Blank.New("Push Notifications", false);
		push.AddComponent<CrossPlatformPushNotificationController>();

		GameObject bokeh = Bokeh();
		foreach (GameObject go in new GameObject[] { cam, events, sun, player, nav, bokeh, push })
			go.SetActive(true);
		foreach (GameObject go in Parts(cam, bokeh))
			go.SetActive(true);
	}

	/// <summary>
	/// The scene's smaller parts: the menu blur camera under the main camera (ChildCamera), the
	/// recording tool (PrettyCity, which switches itself off outside the editor), the thumbnail tool
	/// (BuildingPhotographer, idle until its inspector button) and the mobile control rig
	/// (MobileControlRig turns its children on).
	/// </summary>
	static GameObject[] Parts(GameObject cam, GameObject bokeh)
	{
		GameObject blur = Blank.Child(cam.transform, "Blur Camera", false);
		blur.AddComponent<Camera>().orthographic = true;
		blur.AddComponent<Blur>().enabled = false;
		blur.AddComponent<ChildCamera>().blurEffect = blur.GetComponent<Blur>();
		GameObject pretty = Blank.New("PrettyCity", false);
		PrettyCity pc = pretty.AddComponent<PrettyCity>();
		pc.tiltShift = cam.GetComponent<TiltShift>();
		pc.bokehCanvas = bokeh;
		GameObject photographer = Blank.New("Building Photographer", false);
		photographer.AddComponent<BuildingPhotographer>();
		GameObject rig = Blank.New("MobileControlRig", true);
		rig.AddComponent<UnityStandardAssets.CrossPlatformInput.MobileControlRig>();
		Blank.New("MobileJoystick", true).transform.SetParent(rig.transform, false);
		return new[] { pretty, photographer, rig };
	}

	/// <summary>"HUD Canvas": the Hud and one UI object per field, named as the scene names the ones Hud finds by path.</summary>
	static GameObject Hud()
	{
		return Blank.Ui("HUD Canvas", typeof(Hud), h => {
			h.AddComponent<Canvas>();
			Rename(h, "levelButton", "Level Button");
			Rename(h, "keyButton", "Key Button");
			Rename(h, "missionButton", "Missions Button");
			Rename(h, "buildButton", "Build Button");
			Rename(h, "buxButton", "Bux Button");
			Rename(h, "upgradesButton", "Upgrades Button");
			Rename(h, "boostsButton", "Boosts Button");
			Rename(h, "menuButton", "Menu Button");
			Rename(h, "pigButton", "Pig Button");
			Rename(h, "tutorialButton", "Tutorial Button");
			Rename(h, "floatText", "Float Text");
			Blank.Move(h, "TopBar");
			Blank.Move(h, "TopBarShadow");
			Blank.Move(h, "CityName", "cnameText");
			Blank.Move(h, "CityNameBump");
			Blank.Move(h, "EarnBar", "earnText");
			Blank.Move(h, "EarnBarShadow");
			Blank.Move(h, "Bokeh Button");
			Blank.Move(h, "Level Button", "lvlText", "lvlBarFill");
			Blank.Move(h, "Key Button", "keyText");
			Blank.Move(h, "Bux Button", "buxText");
			Blank.Move(h, "Build Button", "buildText");
			Blank.Move(h, "autoBarBGGO", "autoBarFill");
			Blank.Move(h, "boostTimeBG", "boostTimeText");
			Blank.Move(h, "pigCountBG", "pigCountText");
			// The bottom strip: Hud.Start measures BotHudHeight from the build button's height.
			((RectTransform)Blank.Find(h, "Build Button")).sizeDelta = new Vector2(200f, 150f);
			Hud hs = h.GetComponent<Hud>();
			BuildButton bb = hs.buildButton.gameObject.AddComponent<BuildButton>();
			bb.btn = hs.buildButton;
			bb.priceLbl = hs.buildText;
			Blank.Listen(h, "Level Button", "LevelButtonTapped");
			Blank.Listen(h, "Key Button", "KeysButtonTapped");
			Blank.Listen(h, "Bux Button", "BuxButtonTapped");
			Blank.Listen(h, "Upgrades Button", "UpgradesButtonTapped");
			Blank.Listen(h, "Boosts Button", "BoostsButtonTapped");
			Blank.Listen(h, "Missions Button", "MissionsButtonTapped");
			Blank.Listen(h, "Menu Button", "MenuButtonTapped");
			Blank.Listen(h, "Tutorial Button", "HandleTutorialButton");
			Blank.Listen(h, "Bokeh Button", "BokehButtonTapped");
			// The build button takes the press as a pointer down and up on its BuildButton.
			Blank.Listen(h, "Build Button", "BuildButtonTapped", () => { bb.OnButtonDown(); bb.OnButtonUp(); });
		}, "showingMenu");
	}

	static void Rename(GameObject root, string field, string name)
	{
		Blank.Find(root, field).name = name;
	}

	/// <summary>The photo mode canvas; BokehCanvas.Awake hides it.</summary>
	static GameObject Bokeh()
	{
		return Blank.Ui("Bokeh Canvas", typeof(BokehCanvas), b => {
			b.AddComponent<Canvas>();
			Blank.Listen(b, "doneGO", "HandleDoneButton");
			Blank.Listen(b, "shutterGO", "HandleShutterButton");
			Blank.Listen(b, "rotateGO", "HandleRotateButton");
		});
	}

	static void RegisterPrefabs()
	{
		Prefab("DialogWS", () => Blank.Ui("DialogWS", typeof(DialogController), d => {
			d.GetComponent<DialogController>().bgButton.AddComponent<Animator>();
			d.GetComponent<DialogController>().panel.AddComponent<Animator>();
			d.GetComponent<DialogController>().panel.AddComponent<CanvasGroup>();
			// The model a dialog shows turns on its holder.
			d.GetComponent<DialogController>().modelHolder.AddComponent<SpinY>().rotationSpeed = 30f;
			Blank.Move(d, "leftButtonObj", "leftButtonLabel");
			Blank.Move(d, "rightButtonObj", "rightButtonLabel");
			Blank.Listen(d, "leftButtonObj", "LeftButtonTapped");
			Blank.Listen(d, "rightButtonObj", "RightButtonTapped");
		}));
		Prefab("TutFocus", () => Blank.Ui("TutFocus", typeof(TutorialFocus)));
		Prefab("EmptyFocus", () => Blank.Ui("EmptyFocus", typeof(EmptyFocus), f => {
			Blank.Move(f, "NameBar", "buildingNameText");
			Blank.Move(f, "residentialButton", "residentialBtnText");
			Blank.Move(f, "businessButton", "businessBtnText", "businessBtnTitle");
			Blank.Move(f, "serviceButton", "serviceBtnText");
			Blank.Move(f, "bulkButton", "bulkBtnText", "bulkBtnTitle");
			Blank.Listen(f, "residentialButton", "BuildResidentialTapped");
			Blank.Listen(f, "businessButton", "BuildBusinessTapped");
			Blank.Listen(f, "serviceButton", "BuildServiceTapped");
			Blank.Listen(f, "bulkButton", "BulkButtonTapped");
		}));
		Prefab("Building Focus", () => Blank.Ui("Building Focus", typeof(BuildingFocus), f => {
			Blank.Move(f, "NameBar", "buildingNameText");
			Blank.Move(f, "residentialButton", "residentialBtnText");
			Blank.Move(f, "businessButton", "businessBtnText", "businessBtnTitle");
			Blank.Move(f, "serviceButton", "serviceBtnText");
			Blank.Move(f, "buxUpgradeButton", "buxUpgradePrice");
			Blank.Move(f, "Historical Button", "histBtnTxt");
			Blank.Listen(f, "residentialButton", "BuildResidentialTapped");
			Blank.Listen(f, "businessButton", "BuildBusinessTapped");
			Blank.Listen(f, "serviceButton", "BuildServiceTapped");
			Blank.Listen(f, "buxUpgradeButton", "BuxUpgradeTapped");
			Blank.Listen(f, "Historical Button", "HistoricalTapped");
			Blank.Listen(f, "shareButtonGO", "ShareTapped");
		}));
		Prefab("Special Building Focus", () => Blank.Ui("Special Building Focus", typeof(SpecialBuildingFocus), f => {
			Blank.Move(f, "NameBar", "buildingNameText");
			Blank.Move(f, "upgradeButton", "upgradeBtnText", "upgradeBtnTitle");
			Blank.Move(f, "Historical Button", "histBtnTxt");
			Blank.Listen(f, "upgradeButton", "UpgradeTapped");
			Blank.Listen(f, "Historical Button", "HistoricalTapped");
		}));
		Prefab("Building Shop", () => Blank.Ui("Building Shop", typeof(BuildingShop), s => {
			Blank.Move(s, "NameBar", "buildingNameText");
			Blank.Move(s, "upgradeButton", "upgradeBtnText", "upgradeBtnTitle");
			Blank.Listen(s, "upgradeButton", "UpgradeTapped");
			Blank.Listen(s, "UnlockedTabBtn", "UnlockedTabTapped");
			Blank.Listen(s, "LockedTabBtn", "LockedTabTapped");
			Blank.Listen(s, "OrigTabBtn", "OrigTabTapped");
			Blank.Listen(s, "LeftButton", "LeftTapped");
			Blank.Listen(s, "RightButton", "RightTapped");
		}));
		Prefab("ShopMenu", () => Blank.Ui("ShopMenu", typeof(ShopMenu)));
		Prefab("MissionFocus", () => Blank.Ui("MissionFocus", typeof(MissionFocus), m => {
			Blank.Move(m, "collectButton", "collectBtnRew", "collectBtnTitle");
			Blank.Listen(m, "collectButton", "CollectTapped");
		}));
		Prefab("MainMenu", () => Blank.Ui("MainMenu", typeof(MainMenu), m => {
			// MainMenu.Awake finds these by path.
			Blank.Move(m, "CloudButton");
			Blank.Child(Blank.Find(m, "CloudButton"), "CloudButtonLbl", true).AddComponent<TMPro.TextMeshProUGUI>();
			Blank.Move(m, "GamesButton");
			Blank.Move(m, "ShopButton");
			// The achievements button is the one that shows the platform's icon (gpgsImage, which
			// Awake swaps); socialButton is another, which Awake hides.
			Blank.Listen(m, "gpgsImage", "SocialTapped");
		}));
		Prefab("CloudMenu", () => Blank.Ui("CloudMenu", typeof(CloudMenu), m => {
			Blank.Move(m, "pCodeBtn", "pCodeLbl");
			Blank.Move(m, "pEmailBtn", "pEmailLbl");
			Blank.Listen(m, "pEmailBtn", "EmailBtnTapped");
		}));
		Prefab("BoostMenu", () => Blank.Ui("BoostMenu", typeof(BoostMenu), m => {
			Blank.Listen(m, "doubleTimeButton", "DoubleTimeTapped");
			Blank.Listen(m, "infiniteButton", "InfiniteTapped");
			Blank.Listen(m, "restoreButton", "RestoreTapped");
			Blank.Listen(m, "ff1Button", "FF1Tapped");
			Blank.Listen(m, "ff2Button", "FF2Tapped");
		}));
		Prefab("KeyCollectMenu", () => Blank.Ui("KeyCollectMenu", typeof(KeyCollectMenu)));

		// The lists: each takes its rows from the registered row prefab, after removing the
		// placeholder row that the real prefab holds under ContentGO.
		Prefab("Upgrade List", () => List("Upgrade List", typeof(UpgradeList), UListItemFab));
		Prefab("Bank List", () => List("Bank List", typeof(BankList), BankListItemFab, l => {
			Blank.Move(l, "UpgradeButton", "UpgradeButtonCost");
			Blank.Listen(l, "UpgradeButton", "BankUpgradeTapped");
		}));
		Prefab("Car List", () => List("Car List", typeof(CarList), CarListItemFab));
		Prefab("Plane List", () => List("Plane List", typeof(PlaneList), PlaneListItemFab));
		Prefab("Boat List", () => List("Boat List", typeof(BoatList), BoatListItemFab));
		Prefab("Building List", () => List("Building List", typeof(BuildingList), BuildingListItemFab));
		Prefab("UListItemFab", UListItemFab);
		Prefab("UListSpacerFab", () => {
			GameObject r = Blank.New("UListSpacerFab", true);
			r.AddComponent<LayoutElement>().preferredHeight = 40f;
			Blank.Child(r.transform, "Text", true).AddComponent<TMPro.TextMeshProUGUI>();
			return r;
		});
		Prefab("BankListItemFab", BankListItemFab);
		Prefab("CarListItemFab", CarListItemFab);
		Prefab("PlaneListItemFab", PlaneListItemFab);
		Prefab("BoatListItemFab", BoatListItemFab);
		Prefab("BuildingListItemFab", BuildingListItemFab);

		Prefab("progress", () => Blank.Make("progress", typeof(Progress), false));
		Prefab("coin", () => Coin("coin"));
		Prefab("bux", () => Coin("bux"));

		var vehicles = new HashSet<string>();
		foreach (DSO d in CarDefs.infos)
			vehicles.Add("car:" + d["fab"]);
		foreach (DSO d in PlaneDefs.infos)
			for (int w = 0; w < 3; w++)
				vehicles.Add("plane:" + d["fab" + w]);
		foreach (DSO d in BoatDefs.infos)
			for (int w = 0; w < 3; w++)
				vehicles.Add("boat:" + d["fab" + w]);
		foreach (string v in vehicles)
		{
			string[] kv = v.Split(':');
			Prefab(kv[1], () => Cities.Vehicle(kv[1], kv[0]));
		}

		for (int lvl = 1; lvl <= 16; lvl++)
		{
			int l = lvl;
			Prefab("city" + l, () => Cities.Build(l));
		}
	}

	/// <summary>A coin or bux over a vehicle: the vehicle turns the root, the model bobs between two points (Bounce).</summary>
	static GameObject Coin(string name)
	{
		GameObject coin = Blank.New(name, false);
		Transform a = Blank.Child(coin.transform, "PointA", false).transform;
		Transform b = Blank.Child(coin.transform, "PointB", false).transform;
		b.localPosition = new Vector3(0f, 2f, 0f);
		// The points are inactive markers: Boat.SpawnCoin turns off a boat with more than 4 active transforms.
		a.gameObject.SetActive(false);
		b.gameObject.SetActive(false);
		GameObject model = Cities.Model(name + " model", 4f);
		model.transform.SetParent(coin.transform, false);
		Bounce bounce = model.AddComponent<Bounce>();
		bounce.PointA = a;
		bounce.PointB = b;
		bounce.speed = 4f;
		model.SetActive(true);
		return coin;
	}

	static void Prefab(string name, Func<GameObject> factory)
	{
		EngineHost.RegisterPrefab("Prefabs/" + name, factory);
	}

	static GameObject List(string name, Type script, Func<GameObject> row, Action<GameObject> setup = null)
	{
		return Blank.Ui(name, script, l => {
			Transform content = Blank.Find(l, "ContentGO");
			content.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 10f;
			GameObject placeholder = row();
			placeholder.transform.SetParent(content, false);
			placeholder.SetActive(true);
			if (setup != null)
				setup(l);
		});
	}

	static GameObject UListItemFab()
	{
		// The row's button takes the press as a pointer down and up, as its hold-to-repeat expects.
		return Blank.Row("UListItemFab", typeof(UListItem), r => {
			Blank.Move(r, "uBtn", "btnText", "btnCost");
			UListItem item = r.GetComponent<UListItem>();
			Blank.Listen(r, "uBtn", "HandleUpgradeButton", () => { item.OnButtonDown(); item.OnButtonUp(); });
		});
	}

	static GameObject BankListItemFab()
	{
		return Blank.Row("BankListItemFab", typeof(BankListItem));
	}

	static GameObject CarListItemFab()
	{
		return ShopRow("CarListItemFab", typeof(CarListItem));
	}

	static GameObject PlaneListItemFab()
	{
		return ShopRow("PlaneListItemFab", typeof(PlaneListItem));
	}

	static GameObject BoatListItemFab()
	{
		return ShopRow("BoatListItemFab", typeof(BoatListItem));
	}

	static GameObject BuildingListItemFab()
	{
		return ShopRow("BuildingListItemFab", typeof(BuildingListItem));
	}

	static GameObject ShopRow(string name, Type script)
	{
		return Blank.Row(name, script, r => {
			Blank.Move(r, "uBtn", "btnText", "btnCost");
			Blank.Listen(r, "uBtn", "HandleUpgradeButton");
		});
	}
}
