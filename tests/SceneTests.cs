// Camera pan and zoom, photo mode, the review request, the editor tools and the scene's small
// behaviours; each through the example's scene and typed commands, plus the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneTests
{
	/// <summary>
	/// Starts past the tutorial pages, optionally with the editor tools, and clears the HUD's tap
	/// cooldown so the first tap registers.
	/// </summary>
	static TestGame Started(bool editor = false)
	{
		var game = TestGame.PastTutorialPages(editor);
		Hud.instance.lastToggleTicks = 0;
		return game;
	}

	static Vector3 Look()
	{
		return TouchCamera.LookingAtXZ();
	}

	/// <summary>
	/// Returns the open dialog's title, or null when none shows; the tests use it to tell whether a
	/// dialog opened.
	/// </summary>
	static string Title()
	{
		return NavController.CurrentDialog() == null ? null : NavController.CurrentDialog().titleLabel.text;
	}

	[Fact]
	public void DragPansCoastsAndNotFromHudStrip()
	{
		var game = Started();
		Vector3 start = Look();
		// Dragging from x 375 to 175 at y 700 is a 200 px leftward drag.
		game.Run("drag 375 700 175 700");
		Vector3 released = Look();
		// 200 px at zoom 130 over 1334 px is 39 units, to the camera's right (world +x, -z).
		Assert.InRange((released - start).magnitude, 37f, 41f);
		Assert.True(released.x > start.x && released.z < start.z);
		// After release the camera coasts on in the drag's direction, with a dot product near 1,
		// for more than 5 units. Ten more frames then leave it unchanged, so the coast has
		// stopped.
		game.Run("frames 30");
		Vector3 coasted = Look();
		Assert.True((coasted - released).magnitude > 5f);
		Assert.InRange(Vector3.Dot((coasted - released).normalized, (released - start).normalized), 0.999f, 1.001f);
		game.Run("frames 10");
		Assert.Equal(coasted, Look());
		// A finger that starts in the bottom HUD strip does not pan, even when it slides up out of it.
		game.Run("drag 375 60 175 700", "frames 20");
		Assert.Equal(coasted, Look());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PinchZooms()
	{
		var game = Started();
		Vector3 look = Look();
		game.Run("pinch 400 300");
		// The fingers go from 400 to 300 apart, and the size scales by their ratio: 130 × 400 /
		// 300 ≈ 173.3. The look point stays within 0.5 units.
		Assert.Equal(130f * 400f / 300f, Camera.main.orthographicSize, 1);
		Assert.True((Look() - look).magnitude < 0.5f);
	}

	/// <summary>
	/// Each row overshoots a bound. 130 × 200 / 800 = 32.5 clamps to 100, and 130 × 1000 / 10 =
	/// 13,000 clamps to 2500.
	/// </summary>
	[Theory]
	[InlineData(200f, 800f, 100f)]
	[InlineData(1000f, 10f, 2500f)]
	public void ZoomStaysWithin100To2500(float d1, float d2, float size)
	{
		var game = Started();
		game.Run("pinch " + d1 + " " + d2);
		Assert.Equal(size, Camera.main.orthographicSize);
		// A menu stops the pinch.
		game.Run("press MenuButtonTapped", "pinch " + d2 + " " + d1);
		Assert.Equal(size, Camera.main.orthographicSize);
	}

	[Fact]
	public void CityKeepsLookPointInsideScrollBounds()
	{
		var game = Started();
		// The zoom goes to 130 × 100 / 10 = 1300, then a drag far past the map is followed by
		// coasting. The look point must end clamped at maxScroll.x and minScroll.z, and the
		// opposite drag must end at the other corner.
		game.Run("pinch 100 10", "drag 375 700 -3000 700", "frames 30");
		Vector3 look = Look();
		Assert.Equal(City.instance.maxScroll.x, look.x, 1);
		Assert.Equal(City.instance.minScroll.z, look.z, 1);
		game.Run("drag 375 400 3000 1300", "frames 30");
		look = Look();
		Assert.Equal(City.instance.minScroll.x, look.x, 1);
		Assert.Equal(City.instance.maxScroll.z, look.z, 1);
	}

	[Fact]
	public void PhotoModeRotatesShootsSharesAndIsDone()
	{
		var game = Started();
		// The position is kept to check that leaving photo mode puts the camera back.
		Vector3 camPos = Camera.main.transform.position;
		Assert.Contains("photo mode:", game.Run("press BokehButtonTapped", "show"));
		Assert.False(Hud.instance.gameObject.activeSelf);
		Assert.True(BokehCanvas.instance.gameObject.activeSelf);
		// Photo mode tilts the camera to 15 degrees, rotate moves it to 10, and done returns it to
		// the normal 30.
		Assert.Equal(15f, Camera.main.transform.eulerAngles.x, 1);
		Assert.Contains("Text: 10", game.Run("press HandleRotateButton", "show"));
		Assert.Equal(10f, Camera.main.transform.eulerAngles.x, 1);
		game.Run("press HandleShutterButton", "frames 35");
		var shared = Assert.Single(Device.ShareSheet.shared);
		Assert.Equal("城市改造王！", shared.text);
		// A square shot: the PNG header's width and height.
		byte[] png = File.ReadAllBytes(shared.imagePath);
		// PNG stores width and height as big-endian 32-bit values at bytes 16 and 20. The low two
		// bytes, 18–19 and 22–23, suffice for 750.
		Assert.Equal(750, (png[18] << 8) | png[19]);
		Assert.Equal(750, (png[22] << 8) | png[23]);
		Assert.Contains("Sounds/shutter", EngineHost.AudioLog);
		game.Run("press HandleDoneButton");
		Assert.True(Hud.instance.gameObject.activeSelf);
		Assert.False(BokehCanvas.instance.gameObject.activeSelf);
		Assert.Equal(camPos, Camera.main.transform.position);
		Assert.Equal(30f, Camera.main.transform.eulerAngles.x, 1);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DialogInPhotoModeLeavesIt()
	{
		var game = Started();
		game.Run("press BokehButtonTapped");
		// Double time runs out while in photo mode: its dialog opens on the HUD.
		Player.boostLeft = 0.1;
		game.Run("frames 10");
		Assert.Equal("双倍加速到期！", Title());
		// Opening the dialog leaves photo mode fully: the HUD is back, the photo canvas is off and
		// the tilt returns to 30.
		Assert.False(City.instance.IsBokeh());
		Assert.True(Hud.instance.gameObject.activeSelf);
		Assert.False(BokehCanvas.instance.gameObject.activeSelf);
		Assert.Equal(30f, Camera.main.transform.eulerAngles.x, 1);
	}

	static void ReviewDue()
	{
		// Stores the current version and a due time one tick in the past, so CheckReviewRequest
		// treats the request as due.
		PlayerPrefs.SetString("rr_ver", AppUtil.VersionString());
		PlayerPrefs.SetString("rr_time", "" + (DateTime.UtcNow.Ticks - 1));
	}

	[Fact]
	public void BigBuxCoinAsksForReviewAndSureOpensStore()
	{
		var game = Started();
		ReviewDue();
		City.carsUnlocked = 1;
		// Waits up to 300 frames for the first car to spawn, then one frame more.
		for (int i = 0; i < 300 && City.instance.roadCars.Count == 0; i++)
			game.Run("frames 1");
		game.Run("frames 1");
		Car car = City.instance.roadCars[0].GetComponent<Car>();
		// A coin it may have picked up already is taken first; then a seed whose next two draws give a bux coin, then a large one.
		car.HandleTouch();
		// The search runs System.Random directly over seeds 0 to 99,999, so it relies on
		// RXRandom.Seed reproducing the same two draws that SpawnCoin makes.
		int seed = Enumerable.Range(0, 100000).First(s => { var r = new System.Random(s); return (r.Next() + 1) % 13 == 0 && r.Next() % 10 == 0; });
		RXRandom.Seed(seed);
		car.SpawnCoin();
		// Centring on the car puts it under the tap.
		TouchCamera.CenterOn(car.transform.position);
		Assert.Contains("tapped " + car.name, game.Run("tap " + car.name));
		// The coin pays 10 bux and the review dialog opens at once; Right opens the store page.
		Assert.Equal(10, Player.bux);
		Assert.Equal("享受数位都市吗？", Title());
		game.Run("press RightButtonTapped");
		Assert.Equal(new[] { "market://details?id=YOUR_PACKAGE_ID" }, EngineHost.OpenedUrls);
	}

	[Fact]
	public void ReviewWaits48HoursShowsOnceAndNoThanksBlocks()
	{
		var game = Started();
		// The first check, with no stored time, shows nothing and stores a due time 48 hours
		// ahead. The range allows for the test's own running time.
		City.CheckReviewRequest();
		Assert.Null(Title());
		long due = long.Parse(PlayerPrefs.GetString("rr_time"));
		Assert.InRange(due - DateTime.UtcNow.Ticks, TimeSpan.FromHours(47.99).Ticks, TimeSpan.FromHours(48).Ticks);
		// A second check while not due leaves the stored time unchanged.
		City.CheckReviewRequest();
		Assert.Null(Title());
		Assert.Equal(due, long.Parse(PlayerPrefs.GetString("rr_time")));
		// A new version waits its own 48 hours.
		ReviewDue();
		// A different stored version restarts the 48-hour wait even though the time was due.
		PlayerPrefs.SetString("rr_ver", "0.0.1");
		City.CheckReviewRequest();
		Assert.Null(Title());
		Assert.True(long.Parse(PlayerPrefs.GetString("rr_time")) > DateTime.UtcNow.AddHours(47).Ticks);
		// Due: it shows once.
		ReviewDue();
		City.CheckReviewRequest();
		game.Run("frames 1");
		Assert.Equal("享受数位都市吗？", Title());
		// Once shown, the due time becomes long.MaxValue, so time alone never makes it due again.
		Assert.Equal(long.MaxValue, long.Parse(PlayerPrefs.GetString("rr_time")));
		Assert.Contains("不谢谢", game.Run("show"));
		game.Run("press LeftButtonTapped", "frames 10");
		Assert.Null(Title());
		Assert.Empty(EngineHost.OpenedUrls);
		// "No thanks" blocks it even when due again.
		ReviewDue();
		// ReviewDue rewrote rr_time to a due value, so "no thanks" must be stored apart from it
		// for the request to stay blocked.
		City.CheckReviewRequest();
		Assert.Null(Title());
	}

	[Fact]
	public void AutomatePlaysToPopulationCapWithSummary()
	{
		var game = Started(true);
		// The 32-size lots are zoned before automation starts. One-second waits repeat up to 30
		// times until a dialog appears.
		Assert.Contains("editor: automate", game.Run("editor zones 32", "editor automate"));
		for (int i = 0; i < 30 && Title() == null; i++)
			game.Run("wait 1");
		Assert.Equal("城市1 已完成", Title());
		// Automation stops at exactly city 1's limit and turns itself off.
		Assert.Equal(City.popLimits[0], City.instance.GetPopulation());
		Assert.False(City.AUTOMATE);
		Assert.Contains("Max Lot Lvl:", NavController.CurrentDialog().bodyLabel.text);
	}

	[Fact]
	public void PrettyCityRecordsNumberedFramesIntoFreshFolders()
	{
		string home = Environment.GetEnvironmentVariable("HOME");
		// HOME points at a fresh temporary folder with a Desktop so the recordings land there. The
		// finally block restores HOME even when an assertion fails.
		string fake = Path.Combine(Path.GetTempPath(), "cityhome_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(fake, "Desktop"));
		Environment.SetEnvironmentVariable("HOME", fake);
		try
		{
			var game = Started(true);
			// The first recording fills ScreenshotFolder with three frames. The second gets a new
			// ScreenshotFolder1, with numbering restarted at 1.
			game.Run("editor record on", "frames 3", "editor record off", "frames 1", "editor record on", "frames 2", "editor record off");
			string desktop = Path.Combine(fake, "Desktop");
			Assert.Equal(new[] { "frame_0001.png", "frame_0002.png", "frame_0003.png" }, Directory.GetFiles(Path.Combine(desktop, "ScreenshotFolder")).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Equal(new[] { "frame_0001.png", "frame_0002.png" }, Directory.GetFiles(Path.Combine(desktop, "ScreenshotFolder1")).Select(Path.GetFileName).OrderBy(f => f));
			// Stopping resets Time.captureFramerate to 0 and leaves the photo canvas off.
			Assert.Equal(0, Time.captureFramerate);
			Assert.False(BokehCanvas.instance.gameObject.activeSelf);
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
		}
	}

	[Fact]
	public void PhotographerWritesThumbnailPerBuilding()
	{
		var game = Started(true);
		// Two frames per building, plus two, leave time for every shot.
		game.Run("editor shoot", "frames " + (2 * BuildingDefs.infos.Count + 2));
		// One thumbnail is expected per building whose type is a zone up to Service other than
		// None, named after its prefab.
		var zoned = BuildingDefs.infos.Where(d => (ZoneType)d["type"] <= ZoneType.Service && (ZoneType)d["type"] != ZoneType.None).Select(d => (string)d["fab"] + ".png");
		string dir = Path.Combine(Application.dataPath, "Resources", "BThumbs");
		Assert.Equal(zoned.OrderBy(f => f), Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ForceFabReplacesLotsBuilding()
	{
		var game = Started(true);
		Lot lot = City.instance.lots.First(l => l.name == "Lot_2");
		// Forcing a prefab marks the lot historical. A second force replaces both the building
		// info and the building object.
		game.Run("editor forcefab Lot_2 32x001", "frames 1");
		Assert.Equal("32x001", (string)lot.buildingInfo["fab"]);
		Assert.True(lot.historical);
		game.Run("editor forcefab Lot_2 32x002", "frames 1");
		Assert.Equal("32x002", (string)lot.buildingInfo["fab"]);
		Assert.Equal("32x002", lot.building.name);
	}

	[Fact]
	public void SetZonesSplitsLotsOfThatSizeInThirdsWithZoneMeshes()
	{
		var game = Started(true);
		game.Run("editor zones 32");
		Lot[] small = City.instance.lots.Where(l => !l.IsSpecial() && l.lotSize == 32).ToArray();
		foreach (ZoneType z in new[] { ZoneType.Residential, ZoneType.Business, ZoneType.Service })
			Assert.InRange(small.Count(l => l.type == z), small.Length / 3, small.Length / 3 + 1);
		Assert.Equal(small.Length, small.Count(l => l.type != ZoneType.None));
		foreach (Lot l in small)
		{
			string model = "Models/lot-" + (l.type == ZoneType.Residential ? "res" : l.type == ZoneType.Business ? "bus" : "serv") + "-32";
			// Each lot must use its zone model's shared mesh, for example Models/lot-bus-32 for a
			// business lot.
			Assert.Same(((GameObject)Resources.Load(model)).GetComponentInChildren<MeshFilter>().sharedMesh, l.GetComponentInChildren<MeshFilter>().sharedMesh);
		}
		Assert.Equal(ZoneType.Power, City.instance.powerLot.type);
	}

	[Fact]
	public void PrefabBehavioursRun()
	{
		var game = Started();
		City.carsUnlocked = 1;
		City.planesUnlocked = 1;
		// Waits until both a car and a plane exist.
		for (int i = 0; i < 300 && (City.instance.roadCars.Count == 0 || City.instance.airPlanes.Count == 0); i++)
			game.Run("frames 1");
		game.Run("frames 1");
		// The coin bobs over the car (Bounce).
		Car car = City.instance.roadCars[0].GetComponent<Car>();
		car.SpawnCoin();
		// The coin is the car's child with a (Clone) name, and its Bounce model moves within 0 to
		// 2 in local y.
		Transform coin = car.transform.Cast<Transform>().First(t => t.name.EndsWith("(Clone)"));
		Transform model = coin.GetComponentInChildren<Bounce>().transform;
		float y = model.localPosition.y;
		game.Run("frames 5");
		Assert.NotEqual(y, model.localPosition.y);
		Assert.InRange(model.localPosition.y, 0f, 2f);
		// The plane's shadow stays under it (FollowTarget); its chase camera keeps 40 behind (SmoothFollow).
		Transform plane = City.instance.airPlanes[0].transform;
		game.Run("frames 5");
		Assert.Equal(plane.position + new Vector3(0f, -199f, 0f), plane.Find("shadow").position);
		Vector3 behind = plane.position - plane.Find("Chase Camera").position;
		Assert.Equal(40f, new Vector2(behind.x, behind.z).magnitude, 1);
		// The sea's shared material changes (ColorPropertyChange, FloatPropertyChange).
		Renderer sea = City.instance.GetComponentsInChildren<ColorPropertyChange>()[0].GetComponent<Renderer>();
		// The shared material keeps its properties in a private m_Values dictionary, read here by
		// reflection. Holding that dictionary shows _Color and _Glossiness changing between
		// frames.
		var values = (System.Collections.Generic.Dictionary<string, object>)typeof(Material).GetField("m_Values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sea.sharedMaterial);
		object color = values["_Color"], gloss = values["_Glossiness"];
		game.Run("frames 5");
		Assert.NotEqual(color, values["_Color"]);
		Assert.NotEqual(gloss, values["_Glossiness"]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MainSceneBehavioursRun()
	{
		var game = Started();
		// The menu blur (ChildCamera): the camera under the main one takes its zoom, and freezes while a menu shows.
		Camera blur = ChildCamera.thisCam;
		Assert.Same(Camera.main.transform, blur.transform.parent);
		game.Run("pinch 400 300");
		Assert.Equal(Camera.main.orthographicSize, blur.orthographicSize);
		game.Run("press MenuButtonTapped");
		// With a menu open, the mask is 0 and the camera holds a frozen texture. After the close
		// it is back to -1, every layer.
		Assert.Equal(0, blur.cullingMask);
		RenderTexture frozen = blur.GetComponent<ChildCamera>().freezeTex;
		Assert.True(frozen != null);
		game.Run("press CloseTapped", "frames 1");
		Assert.Equal(-1, blur.cullingMask);
		// The frozen frame is let go when the menu closes.
		Assert.True(frozen == null);
		// The mobile control rig turns its children on.
		Assert.True(GameObject.Find("MobileControlRig").transform.GetChild(0).gameObject.activeSelf);
		// BuildButton dims the price while a building goes up.
		BuildButton build = Hud.instance.buildButton.GetComponent<BuildButton>();
		// Lot_1 is bought residential, and while it is under construction the build button's price
		// label sits at half alpha.
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Lot_1", "press BuildResidentialTapped", "frames 1");
		Assert.Equal(0.5f, build.priceLbl.alpha);
	}

	[Fact]
	public void OpenUrlReachesTheGameAndDialogModelSpins()
	{
		var game = Started();
		// The url command hands the link to the game, and this register code opens an error
		// dialog.
		Assert.Contains("opened bitcity://x/register/NOCODE", game.Run("url bitcity://x/register/NOCODE"));
		Assert.Equal("激活错误。", Title());
		// The dialog's model holder turns (SpinY).
		Transform holder = NavController.CurrentDialog().modelHolder.transform;
		float angle = holder.localEulerAngles.y;
		game.Run("frames 3");
		// Three frames add 3 degrees, one per frame here.
		Assert.Equal(angle + 3f, holder.localEulerAngles.y, 1);
	}

	[Fact]
	public void AnimTestRecreatesPowerModelInEditor()
	{
		var game = Started(true);
		AnimTest test = City.instance.GetComponentInChildren<AnimTest>();
		Assert.Same(City.instance.powerLot, test.theLot);
		Transform first = test.theLot.transform.Find("power001");
		Assert.Equal(LayerMask.NameToLayer("MoneyShot"), first.gameObject.layer);
		// Backdating lastInstantiate by 60,000,000 ticks, six seconds, makes the next frame
		// recreate power001 and destroy the old object.
		typeof(AnimTest).GetField("lastInstantiate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(test, DateTime.Now.Ticks - 60000000);
		game.Run("frames 1");
		Transform next = test.theLot.transform.Find("power001");
		Assert.NotSame(first, next);
		Assert.True(first == null);
	}

	[Fact]
	public void FocusScreensShowZoneColorsAndNames()
	{
		var game = Started();
		game.Run("tap Lot_1", "press BuildResidentialTapped");
		// The construction is forced due and two frames finish it, so the next tap opens
		// BuildingFocus.
		City.instance.lots.First(l => l.name == "Lot_1").constructTime = DateTime.Now;
		game.Run("frames 2", "press CloseTapped");
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Lot_1");
		// The name panel's background takes the residential zone color.
		Assert.Equal(ZoneColors.Residential, Hud.instance.showingMenu.GetComponent<BuildingFocus>().buildingNameText.transform.parent.GetComponent<UnityEngine.UI.Image>().color);
		game.Run("press CloseTapped");
		Hud.instance.lastToggleTicks = 0;
		// The buildings list shows a lot label for its entries.
		game.Run("press MenuButtonTapped", "press BuildingsTapped");
		Assert.Contains("区块: ", game.Run("show"));
	}
}
