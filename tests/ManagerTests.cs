// What runs through the game's own managers (NBSoundManager, NBAdManager,
// NBNotificationManager, NBSocial, NBUnityIAPManager), from the start, and the rules they add.
using System;
using System.Linq;
using Device;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays through the game's manager classes to check what reaches the device layer: the menu
/// settings and their persistence, double time from a video, bux boosts, store purchases and the
/// piggy bank, and doubled away earnings. It also covers local notifications, platform achievements
/// and events, and music. Most tests start from TestGame.PastTutorialPages(). They read records
/// such as AdNetwork.videosShown, AppStore.purchases, NotificationCenter.scheduled, GameCenter and
/// EngineHost.AudioLog.
/// </summary>
public class ManagerTests
{
	/// <summary>
	/// Each label shows with &lt;sprite=4&gt; before its button is pressed and with
	/// &lt;sprite=3&gt; after.
	/// </summary>
	static readonly string[] Settings = { "音乐", "音效", "视频请求", "提示", "拟真", "阴影" };

	[Fact]
	public void MainMenuSettingsFlipAndSurviveRestart()
	{
		var game = TestGame.PastTutorialPages();
		string before = game.Run("press MenuButtonTapped", "show");
		string after = game.Run("press HandleMusicBtn", "press HandleSFXBtn", "press HandleVideoBtn", "press HandleNoteBtn",
			"press HandleImmersiveBtn", "press HandleShadowsBtn", "show");
		// The resolution button turns the main camera off and on again.
		GameObject cam = Camera.main.gameObject;
		// One frame after the resolution button, the camera is active again.
		game.Run("press HandleResBtn", "frames 1");
		Assert.True(cam.activeSelf);
		var again = game.Restart();
		// After the restart, all six stay switched, and the managers' flags agree.
		string reopened = again.Run("press CloseTapped", "press CloseTapped", "press MenuButtonTapped", "show");
		foreach (string s in Settings)
		{
			Assert.Contains("<sprite=4>" + s, before);
			Assert.Contains("<sprite=3>" + s, after);
			Assert.Contains("<sprite=3>" + s, reopened);
		}
		Assert.True(NBSoundManager.isMusicMuted && NBSoundManager.isSFXMuted && NBAdManager.adsDisabled && NBNotificationManager.notesDisabled);
		Assert.Equal(LightShadows.None, GameObject.Find("Sun").GetComponent<Light>().shadows);
		again.Run("press CloseTapped");
		Assert.True(Hud.instance.menuButton.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MainMenuShowsCreditsAndOpensBuildingsAndShop()
	{
		var game = TestGame.PastTutorialPages();
		Assert.Contains("VelreBex 致谢", game.Run("press MenuButtonTapped", "press HandleThanksBtn", "show"));
		// The frames let the credits dialog close before the buildings button opens the shop.
		game.Run("press RightButtonTapped", "frames 30", "press BuildingsTapped");
		Assert.NotNull(Hud.instance.showingMenu.GetComponent<BuildingShop>());
		game.Run("press CloseTapped", "press MenuButtonTapped", "press ShopTapped");
		Assert.NotNull(Hud.instance.showingMenu.GetComponent<ShopMenu>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DoubleTimeFromVideoRunsAndExpires()
	{
		var game = TestGame.PastTutorialPages();
		int videos = AdNetwork.videosShown;
		// The video is counted, and the boost starts at 600 seconds (599 allows time passing) with
		// time running twice as fast.
		string shown = game.Run("press BoostsButtonTapped", "press DoubleTimeTapped", "show");
		Assert.Equal(videos + 1, AdNetwork.videosShown);
		Assert.InRange(Player.boostLeft, 599, 600);
		Assert.Equal(2f, Time.timeScale);
		Assert.Matches("boostTimeText: (10:00|9:59)", shown);
		Assert.Contains("获得了10分钟双倍加速", shown);

		game.Run("press RightButtonTapped", "frames 30");
		// Almost nothing is left, so two frames run the boost out. Time returns to normal speed,
		// and the timer disappears.
		Player.boostLeft = 0.01;
		shown = game.Run("frames 2", "show");
		Assert.Contains("双倍加速到期！", shown);
		Assert.DoesNotContain("boostTimeText", shown);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void FastForwardPaysTenMinutesForFiftyBux()
	{
		var game = TestGame.PastTutorialPages();
		// The building lands and the tutorial's next page opens; it is closed first.
		game.Run("wait 1", "tap Lot_1", "press BuildResidentialTapped", "wait 4", "press CloseTapped");
		Player.bux = 60;
		game.Run("press BoostsButtonTapped");
		double coins = Player.coins, rate = Player.earnRate;
		Assert.True(rate > 0);
		// FF1 costs 50 bux (60 to 10) and pays 600 seconds of earnings, with one extra second
		// allowed.
		game.Run("press FF1Tapped");
		Assert.Equal(10, Player.bux);
		Assert.InRange(Player.coins - coins, rate * 600, rate * 601);

		// 10 bux left: the button is not interactable, so the tap takes nothing.
		coins = Player.coins;
		Assert.Contains("not interactable", game.Run("press FF1Tapped"));
		Assert.Equal(10, Player.bux);
		// Without the purchase, only ordinary earnings of up to one second arrive.
		Assert.InRange(Player.coins - coins, 0, rate);
	}

	[Fact]
	public void BuxShopShowsStorePricesAndUnpaidBuysGiveNothing()
	{
		var game = TestGame.PastTutorialPages();
		string shown = game.Run("press BuxButtonTapped", "show");
		foreach (string p in new[] { "bux_small", "bux_med", "bux_large" })
			Assert.Contains(AppStore.prices[p], shown);

		Player.bux = 5;
		Player.pig = 1999;
		// Without testPays, each buy is recorded as unpaid and credits nothing. The piggy bank
		// press shows its dialog and leaves the 1999 untouched.
		shown = game.Run("press SmallBuxTapped", "press MedBuxTapped", "press LargeBuxTapped", "press PigTapped", "show");
		Assert.Equal(5, Player.bux);
		Assert.Equal(new[] { "bux_small unpaid", "bux_med unpaid", "bux_large unpaid" }, AppStore.purchases);
		Assert.Contains("小猪储蓄罐", shown);
		Assert.Equal(1999, Player.pig);
	}

	[Fact]
	public void PaidStoreCreditsBuxAndPiggyBankPaysOut()
	{
		var game = TestGame.PastTutorialPages();
		game.Run("press BuxButtonTapped");
		Player.bux = 0;
		Player.pig = 2500;
		// The flag is static, so finally clears it even when an assertion fails.
		AppStore.testPays = true;
		try
		{
			game.Run("press SmallBuxTapped");
			// Small adds 500, medium and large together add 13,000, and the piggy bank pays out
			// its 2,500 and empties.
			Assert.Equal(500, Player.bux);
			game.Run("press MedBuxTapped", "press LargeBuxTapped");
			Assert.Equal(13500, Player.bux);
			game.Run("press PigTapped");
			Assert.Equal(16000, Player.bux);
			Assert.Equal(0, Player.pig);
		}
		finally
		{
			AppStore.testPays = false;
		}
	}

	/// <summary>Away a few minutes: "双倍收集！" plays the video and pays the amount twice; with video offers off, once.</summary>
	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 1)]
	public void AwayEarningsDoubledByVideo(bool videoOffersOff, int paidTimes)
	{
		var game = TestGame.PastTutorialPages();
		game.Run("wait 1", "tap Lot_1", "press BuildResidentialTapped", "wait 3", "pause");
		// The saved last earn time is moved back 5 minutes, so the restart finds the player away
		// that long.
		var gs = JsonConvert.DeserializeObject<GameState>(PlayerPrefs.GetString(Player.SaveKey));
		gs.cLastEarnTime -= TimeSpan.FromMinutes(5).Ticks;
		PlayerPrefs.SetString(Player.SaveKey, JsonConvert.SerializeObject(gs));

		var again = game.Restart();
		// The flag is set after the restart, which is when the welcome-back dialog waits for its
		// button.
		NBAdManager.adsDisabled = videoOffersOff;
		string shown = again.Run("show");
		Assert.Contains("欢迎回来！", shown);
		Assert.Contains("双倍收集！", shown);
		// The dialog's data holds the amount earned while away.
		double away = (double)NavController.CurrentDialog().stub.data;
		double coins = Player.coins;
		int videos = AdNetwork.videosShown;
		again.Run("press LeftButtonTapped");
		Assert.Equal(videos + (videoOffersOff ? 0 : 1), AdNetwork.videosShown);
		// With video offers on, the amount is paid twice after one video. With them off, it is
		// paid once with no video. The earn rate covers the time between.
		Assert.InRange(Player.coins - coins, paidTimes * away, paidTimes * away + Player.earnRate);
	}

	[Fact]
	public void PauseSchedulesBankFullAndResumeCancels()
	{
		// The flag is cleared first, so the assertion shows that the start of the game set it.
		OneSignal.started = false;
		var game = new TestGame();
		Assert.True(OneSignal.started);
		game.Run("pause");
		LocalNotification bank = NotificationCenter.scheduled.Single(n => n.title == "银行已满！");
		// The bank-full notice fires when the bank fills, for example 14 to 15 minutes ahead with
		// a 15-minute bank.
		Assert.InRange((bank.fireDate - DateTime.UtcNow).TotalMinutes, City.BankMinCap() - 1, City.BankMinCap());
		game.Run("resume");
		Assert.Empty(NotificationCenter.scheduled);
	}

	[Fact]
	public void DisabledNotificationsScheduleNothing()
	{
		var game = TestGame.PastTutorialPages();
		game.Run("press MenuButtonTapped", "press HandleNoteBtn", "press CloseTapped", "pause");
		Assert.Empty(NotificationCenter.scheduled);
	}

	[Fact]
	public void CityThreeAndCarCoinReachThePlatform()
	{
		var game = TestGame.PastTutorialPages();
		GameCenter.signInAnswer = true;   // the player signs in; the next city's start asks again
		// A zero population limit lets the level button advance the city at once.
		City.popLimits[0] = 0;
		game.Run("press LevelButtonTapped", "press RightButtonTapped", "press CloseTapped");
		Assert.Equal(2, Player.cityLvl);
		Assert.Empty(GameCenter.achievements);
		City.popLimits[1] = 0;
		game.Run("press LevelButtonTapped", "press RightButtonTapped", "press CloseTapped");
		Assert.Equal(3, Player.cityLvl);
		// Reaching city 3 reports Ach_City3 at 100, and nothing had been reported for city 2.
		Assert.Equal(100, GameCenter.achievements[NBSocial.Ach_City3]);

		// The parking upgrade comes first, and the 90 frames put cars on the road.
		game.Run("wait 1", "tap Parking", "press HandleUpgradeButton 0", "press CloseTapped", "frames 90");
		GameObject car = City.instance.roadCars[0];
		car.GetComponent<Car>().SpawnCoin();
		car.transform.position = TouchCamera.LookingAtXZ();
		// The car is tapped by its name and its index among active objects of that name.
		int index = EngineHost.AllObjects.Where(g => g.name == car.name && g.activeInHierarchy).ToList().IndexOf(car);
		Assert.StartsWith("tapped", game.Run("wait 1", "tap " + car.name + " " + index));
		Assert.Equal(1, GameCenter.events[NBSocial.Evt_CarBonusesCollected]);
	}

	[Fact]
	public void MutedChannelsPlayNothing()
	{
		var game = TestGame.PastTutorialPages();
		Func<string, bool> music = n => n.StartsWith("Music/");
		Assert.Single(EngineHost.AudioLog, n => music(n));
		Assert.Contains("Sounds/关闭", EngineHost.AudioLog);
		game.Run("press MenuButtonTapped");
		int heard = EngineHost.AudioLog.Count;
		// With both channels muted, none of the menus or the 930 frames and 1.2 seconds that
		// follow play anything.
		game.Run("press HandleSFXBtn", "press HandleMusicBtn", "press CloseTapped", "press BuxButtonTapped", "press CloseTapped", "frames 930", "wait 1.2");
		Assert.Equal(heard, EngineHost.AudioLog.Count);
		game.Restart();
		// The mute is kept across the restart, so no music starts.
		Assert.DoesNotContain(EngineHost.AudioLog, n => music(n));
	}

	[Fact]
	public void NextTrackStartsWhenOneEnds()
	{
		var game = new TestGame();
		string first = EngineHost.AudioLog.Single(n => n.StartsWith("Music/track"));
		game.Run("frames 930", "wait 1.2");
		string[] tracks = EngineHost.AudioLog.Where(n => n.StartsWith("Music/track")).ToArray();
		Assert.Equal(2, tracks.Length);
		// The next track number wraps around: with n0 the last track, the next is track0.
		int n0 = int.Parse(first.Substring("Music/track".Length));
		Assert.Equal("Music/track" + (n0 + 1) % NBSoundManager._numTracks, tracks[1]);
	}
}
