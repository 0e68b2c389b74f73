/*
 * Drives the game through TestGame's typed commands (tap, press, frames, show) and checks the
 * progress rules. Missions count progress, pay on collect and move on to the next open mission.
 * Moving to the next city is gated by population and carries some values over to the new city.
 * Prestige turns progress into keys, and the tutorial's step counter advances as the player plays.
 * Each test starts from TestGame.PastTutorialPages or a new TestGame, then reads and sets static
 * state on MissionDefs, Player, City, UpgradeDefs and Hud directly. Before a tap, tests reset
 * Hud.instance.lastToggleTicks; to end constructions they move constructTime to now and run
 * frames.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Missions, next city, prestige and the tutorial.
public class ProgressTests
{
	/// <summary>Buys and zones a lot through its focus, then lets the construction finish.</summary>
	static void BuyLot(TestGame game, string name)
	{
		// The HUD ignores city taps for half a second after a menu closes; skip that wait.
		Hud.instance.lastToggleTicks = 0;
		// Run returns the commands' combined output. Finding "pressed" in it shows the residential
		// button actually fired and was not refused, so the lot really was bought.
		Assert.Contains("pressed", game.Run("tap " + name, "press BuildResidentialTapped"));
		// Finish ends every running construction in the city, not only this lot's.
		Finish(game);
	}

	/// <summary>Every construction ends now; the frames let the building land.</summary>
	static void Finish(TestGame game)
	{
		// Setting constructTime to now only marks each build as due. The game completes it on its
		// own frames, so the frames command below is what lands the building.
		foreach (Lot l in City.instance.lots.Where(l => l.isBuilding()))
			l.constructTime = DateTime.Now;
		game.Run("frames 3");
	}

	/// <summary>
	/// A missing NBAttract component and a disabled one both count as not attracting.
	/// </summary>
	static bool Attracting(Button b)
	{
		NBAttract a = b.GetComponent<NBAttract>();
		return a != null && a.enabled;
	}

	// ---- Missions ----

	[Fact]
	public void MissionProgressMovesWithCarsAndCollectPaysAndMovesOn()
	{
		// hc1 is the current mission right after the tutorial pages. Its panel shows progress as
		// current/need, here 0 of 2.
		var game = TestGame.PastTutorialPages();
		string shown = game.Run("press MissionsButtonTapped", "show");
		Assert.Contains("新车味儿", shown);
		Assert.Contains("collectBtnTitle: 0/2", shown);
		game.Run("press CloseTapped");
		// With no progress the mission button does not attract attention.
		Assert.False(Attracting(Hud.instance.missionButton));

		Hud.instance.lastToggleTicks = 0;
		// The tap opens Parking's upgrade menu, and the two presses unlock two cars. One frame
		// lets the HUD refresh. Mission progress follows City.carsUnlocked, so it reads 2 and the
		// button attracts.
		game.Run("tap Parking", "press HandleUpgradeButton 0", "press HandleUpgradeButton 1", "press CloseTapped", "frames 1");
		Assert.Equal(2, City.carsUnlocked);
		Assert.Equal(2, MissionDefs.curMissionProg);
		Assert.True(Attracting(Hud.instance.missionButton));

		// At the need, the collect button's title switches from the count to the done label.
		Assert.Contains("collectBtnTitle: 完成", game.Run("press MissionsButtonTapped", "show"));
		shown = game.Run("press CollectTapped", "show");
		// The first mission pays 10 bux. The pay is ten per mission position: the third pays 30
		// below, and the last pays items.Count × 10.
		Assert.Equal(10, Player.bux);
		Assert.True(MissionDefs.completed.ContainsKey("hc1"));
		// Collecting records hc1 in completed and makes tut3 current. The panel now shows tut3's
		// own reward of 20, and the button stops attracting because tut3 starts without progress.
		Assert.Equal("tut3", (string)MissionDefs.CurrentMission()["id"]);
		Assert.Contains("银行升级", shown);
		Assert.Contains("<sprite=2> 20", shown);
		Assert.False(Attracting(Hud.instance.missionButton));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MissionProgressCountsBuildsOnlyRisesAndIsMetAtNeed()
	{
		var game = TestGame.PastTutorialPages();
		BuyLot(game, "Lot_1");
		game.Run("press CloseTapped");       // the tutorial's build step
		// FindCurMission with an id jumps straight to that mission. Zeroing its progress makes the
		// build press the only count.
		MissionDefs.FindCurMission("bc1");   // build 50 buildings
		MissionDefs.curMissionProg = 0;
		game.Run("press BuildButtonTapped");
		Assert.Equal(1, MissionDefs.curMissionProg);
		MissionDefs.SetProgress(0.5);        // a lower reading keeps the best
		Assert.Equal(1, MissionDefs.curMissionProg);

		// 48 + 1 = 49 is still below the need of 50, so the button stays quiet. The second
		// AddProgress reaches exactly 50, and after a frame the button attracts.
		MissionDefs.curMissionProg = 48;
		MissionDefs.AddProgress(1);
		game.Run("frames 1");
		Assert.False(Attracting(Hud.instance.missionButton));
		MissionDefs.AddProgress(1);          // exactly the need
		game.Run("frames 1");
		Assert.True(Attracting(Hud.instance.missionButton));
	}

	[Fact]
	public void CollectIsRefusedBelowNeedAndPaysTenPerPosition()
	{
		var game = TestGame.PastTutorialPages();
		// Below the need, the collect button is not interactable, so the press is refused: no bux
		// is paid and hc1 stays current.
		string said = game.Run("press MissionsButtonTapped", "press CollectTapped");
		Assert.Contains("not interactable", said);
		Assert.Equal(0, Player.bux);
		Assert.Equal("hc1", (string)MissionDefs.CurrentMission()["id"]);
		game.Run("press CloseTapped");

		// The third mission pays 30; the next one is the first not yet done.
		MissionDefs.FindCurMission("pr1");
		// 5000 is far past pr1's need, so collect is allowed. After it pays, hc1 comes back
		// because it was never completed, and progress restarts at 0.
		MissionDefs.curMissionProg = 5000;
		Assert.Contains("<sprite=2> 30", game.Run("press MissionsButtonTapped", "show"));
		game.Run("press CollectTapped");
		Assert.Equal(30, Player.bux);
		Assert.Equal("hc1", (string)MissionDefs.CurrentMission()["id"]);
		Assert.Equal(0, MissionDefs.curMissionProg);
	}

	[Fact]
	public void LastMissionClosesThePanelAndAllDoneShowsTheDialog()
	{
		var game = TestGame.PastTutorialPages();
		// Every mission but the last is marked completed. FindCurMission without an id then finds
		// the only open one, pl2.
		foreach (DSO m in MissionDefs.items.Take(MissionDefs.items.Count - 1))
			MissionDefs.completed[(string)m["id"]] = 1;
		MissionDefs.FindCurMission();
		Assert.Equal("pl2", (string)MissionDefs.CurrentMission()["id"]);
		// A progress of 15 is enough for pl2 here, so collect goes through.
		MissionDefs.curMissionProg = 15;
		game.Run("press MissionsButtonTapped", "press CollectTapped");
		// Only pl2 was paid, and as the last mission its pay is ten times the item count.
		Assert.Equal(MissionDefs.items.Count * 10, Player.bux);
		// With no mission left, CurrentMission returns null and the panel closes itself.
		Assert.Null(MissionDefs.CurrentMission());
		Assert.True(Hud.instance.showingMenu == null);
		// The HUD hides the missions button once none is left ...
		Assert.False(Hud.instance.missionButton.gameObject.activeSelf);
		// ... and a tap on it while it still shows says all are done.
		Hud.instance.missionButton.gameObject.SetActive(true);
		// The button is switched back on by hand to reach the tap-with-no-mission branch. That
		// branch shows a dialog, not the missions panel, so showingMenu stays null.
		string shown = game.Run("press MissionsButtonTapped", "show");
		Assert.Contains("任务完成", shown);
		Assert.True(Hud.instance.showingMenu == null);
	}

	// ---- Next city ----

	[Fact]
	public void NextCityNeedsThePopulationThenLoadsCityTwo()
	{
		var game = TestGame.PastTutorialPages();
		BuyLot(game, "Lot_1");
		game.Run("press CloseTapped");
		// With one lot, the population is below city 1's limit of 4,000, and the level dialog
		// names both facts.
		string shown = game.Run("press LevelButtonTapped", "show");
		Assert.Contains("人口不足", shown);
		Assert.Contains("4,000", shown);
		// Confirming while short does nothing: the city is still city 1 after as many frames as a
		// city load is given.
		game.Run("press RightButtonTapped", "frames 6");
		Assert.Equal(1, Player.cityLvl);

		// City 1 holds four small lots; one owned lot reaches a lowered limit exactly.
		City.popLimits[0] = City.instance.GetPopulation();
		// This picks the first upgrade with a positive t and buys it twice by hand, setting both
		// its count and its variable. The test can then check that moving on resets both.
		DSO up = UpgradeDefs.items.First(i => i.ContainsKey("id") && i.ContainsKey("t") && (int)i["t"] > 0);
		UpgradeDefs.uCounts[(string)up["id"]] = 2;
		UpgradeDefs.IncVar((UpgradeVar)up["var"], 2 * (double)up["varDelta"]);
		shown = game.Run("press LevelButtonTapped", "show");
		Assert.Contains("下一座城市", shown);
		// The rate and bank level are read before the move because the carried-over rate is rate ×
		// (1 + 0.002 × bank level). For example, bank level 5 stores rate × 1.01 under key "1".
		double rate = Player.earnRate;
		Assert.True(rate > 0);
		double bank = City.instance.bankLot.lotLvl;
		game.Run("press RightButtonTapped", "frames 6");

		// After the move, city 2's prefab is loaded, upgrades are reset and the population starts
		// at 0. Coins are at least twice city 1's start coins, and the range allows up to 100
		// above that.
		Assert.Equal(2, Player.cityLvl);
		Assert.Equal("city2(Clone)", City.instance.name);
		Assert.Equal(rate * (1 + 0.002 * bank), Player.pastEarnRates["1"], 6);
		Assert.Equal(0, UpgradeDefs.uCounts[(string)up["id"]]);
		Assert.Equal(0, UpgradeDefs.GetVar((UpgradeVar)up["var"]));
		Assert.InRange(Player.coins, Player.StartCoins[0] * 2, Player.StartCoins[0] * 2 + 100);
		Assert.Equal(0, City.instance.GetPopulation());
		// The past rate earns through the bank: 1% of it, with the branch's 1% on top.
		Assert.Equal(Player.pastEarnRates["1"] * 0.01, Player.earnRate, Player.earnRate * 0.02);
		// The tutorial moves to the step reserved for city 2: its welcome.
		Assert.Equal(TutorialFocus.LastTutStep + 2, Player.tutStep);
		shown = game.Run("show");
		Assert.Contains("欢迎来到花生公园！", shown);
		Assert.Contains("花生公园", shown);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CancelKeepsTheCityAndTheLastCityOffersPrestigeInstead()
	{
		var game = TestGame.PastTutorialPages();
		// A zero limit makes the level dialog offer the move. Left cancels it, so the city stays
		// and no past rate is stored.
		City.popLimits[0] = 0;
		game.Run("press LevelButtonTapped", "press LeftButtonTapped", "frames 6");
		Assert.Equal(1, Player.cityLvl);
		Assert.Equal("city1(Clone)", City.instance.name);
		Assert.Empty(Player.pastEarnRates);

		// City 8 leads on to city 9, the first of the second world.
		Player.cityLvl = 8;
		// Only cityLvl is set while city 1's scene stays loaded, yet the move goes to city9. The
		// target therefore comes from cityLvl, and the coins start from StartCoins[1], the second
		// world's entry.
		City.popLimits[7] = 0;
		Assert.Contains("下一座城市", game.Run("press LevelButtonTapped", "show"));
		game.Run("press RightButtonTapped", "frames 6");
		Assert.Equal("city9(Clone)", City.instance.name);
		Assert.InRange(Player.coins, Player.StartCoins[1], Player.StartCoins[1] * 1.01);
		// The assertion message lists any exceptions the load threw.
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
		game.Run("press CloseTapped");

		// At the last city the dialog offers prestige back to city 1 instead of another city.
		// Right here leaves cityLvl unchanged and no dialog open.
		Player.cityLvl = City.popLimits.Length;
		City.popLimits[City.popLimits.Length - 1] = 0;
		string shown = game.Run("press LevelButtonTapped", "show");
		Assert.Contains("你完成了16所有城市！声望返回至城市1", shown);
		Assert.DoesNotContain("下一座城市", shown);
		game.Run("press RightButtonTapped", "frames 6");
		Assert.Equal(City.popLimits.Length, Player.cityLvl);
		Assert.True(NavController.CurrentDialog() == null);
	}

	// ---- Prestige ----

	[Fact]
	public void PrestigeCollectsKeysBackToCityOne()
	{
		var game = TestGame.PastTutorialPages();
		// Advance runs with cityLvl at 2. The frame and close come before reading the keys, which
		// come to 1, the same figure the theory below gives for city 2.
		Player.cityLvl = 2;
		City.instance.Advance();
		game.Run("frames 1", "press CloseTapped");
		Assert.Equal(1, City.instance.KeysEarned());
		string shown = game.Run("press KeysButtonTapped", "show");
		Assert.Contains("menu KeyCollectMenu(Clone)", shown);
		Assert.Contains("<sprite=5>+1", shown);
		// Collect asks for confirmation, and Right accepts. The game then restarts in city 1 with
		// StartCoins[0] and no past rates, holding one key and one completion.
		shown = game.Run("press CollectTapped", "show");
		Assert.Contains("收集1 钥匙吗", shown);
		Assert.Contains("确定", shown);
		game.Run("press RightButtonTapped", "frames 6");

		Assert.Equal(1, Player.keys);
		Assert.Equal(1, Player.completions);
		Assert.Equal(1, Player.cityLvl);
		Assert.Equal("city1(Clone)", City.instance.name);
		Assert.Equal(Player.StartCoins[0], Player.coins);
		Assert.Empty(Player.pastEarnRates);
		// The tutorial step goes to the slot one past its last step, which shows city 1's welcome
		// rather than restarting the tutorial.
		Assert.Equal(TutorialFocus.LastTutStep + 1, Player.tutStep);
		Assert.Contains("欢迎来到仙人掌镇！", game.Run("show"));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// One bought lot gives 1000 population, so the limit sets the share. 1000/2000 is half;
	/// 1000/500 would be 2 and is capped at 1; 1000/1e9 is nearly 0. With epic 0.5, 21 becomes
	/// 31.5, which floors to 31.
	/// </summary>
	[Theory]
	[InlineData(1, 4000, 0, 0)]
	[InlineData(2, 1e9, 0, 1)]      // 1 for city 2, the share of its limit rounds to 0
	[InlineData(4, 2000, 0, 21)]    // 1 + 4 + 8 + 16 * half
	[InlineData(4, 500, 0, 29)]     // the share is capped at the whole limit
	[InlineData(4, 2000, 0.5, 31)]  // the epic bonus, rounded down
	public void KeysEarnedFollowCitiesAndShareOfLimit(int city, double limit, double epic, int keys)
	{
		var game = TestGame.PastTutorialPages();
		BuyLot(game, "Lot_1");
		// cityLvl is set directly while city 1's scene stays loaded. popLimits is indexed by
		// cityLvl - 1.
		Player.cityLvl = city;
		City.popLimits[city - 1] = limit;
		UpgradeDefs.IncVar(UpgradeVar.EpicKeyBonus, epic);
		Assert.Equal(keys, City.instance.KeysEarned());
	}

	[Fact]
	public void EachKeyAddsOnePercentAndCancelKeepsThem()
	{
		var game = TestGame.PastTutorialPages();
		BuyLot(game, "Lot_1");
		game.Run("press CloseTapped", "frames 5");
		// The rate is read with no keys, after frames have let it settle.
		double before = Player.earnRate;
		// Keys and keysSpent add up to 100, and the rate doubles, shown as +100%. At one percent
		// per key, both held and spent keys count.
		Player.keys = 60;
		Player.keysSpent = 40;
		string shown = game.Run("frames 5", "show");
		Assert.Equal(2.0, Player.earnRate / before, 3);
		Assert.Contains("(+100%)", shown);

		// Cancelling the collect confirmation keeps all 60 keys and adds no completion. The city
		// keeps its one lot and its 1000 population.
		game.Run("press KeysButtonTapped", "press CollectTapped", "press LeftButtonTapped", "frames 6");
		Assert.Equal(60, Player.keys);
		Assert.Equal(0, Player.completions);
		Assert.Equal(1000, City.instance.GetPopulation());
	}

	// ---- Tutorial ----

	[Fact]
	public void TutorialWalksItsStepsAsThePlayerPlays()
	{
		// A new TestGame is used, not PastTutorialPages, so the tutorial's opening pages show
		// first; two closes reach step 1.
		var game = new TestGame();
		Assert.Contains("数位都市基础", game.Run("show"));
		Assert.Contains("购买区块", game.Run("press CloseTapped", "show"));
		game.Run("press CloseTapped");
		Assert.Equal(1, Player.tutStep);
		// From step 1 on, the tutorial button is visible and reopens the current step's page.
		Assert.True(Hud.instance.tutorialButton.gameObject.activeSelf);
		Assert.Contains("购买区块", game.Run("press HandleTutorialButton", "show"));
		game.Run("press CloseTapped");

		// Buying the first lot moves the tutorial to step 2.
		BuyLot(game, "Lot_1");
		Assert.Equal(2, Player.tutStep);
		Assert.Contains("可劲儿造啊宝贝儿！", game.Run("show"));
		game.Run("press CloseTapped");
		// Step 2 holds while the lot climbs from its bought level 2 through 3, 4 and 5. Each build
		// press upgrades it and Finish completes it, and reaching level 5 moves the tutorial to
		// step 3.
		for (int lvl = 3; lvl <= 5; lvl++)
		{
			Assert.Equal(2, Player.tutStep);
			game.Run("press BuildButtonTapped");
			Finish(game);
		}
		Assert.Equal(5, City.instance.lots.First(l => l.name == "Lot_1").lotLvl);
		Assert.Equal(3, Player.tutStep);
		Assert.Contains("城市升级", game.Run("show"));

		// Step 3 needs an upgrade bought in the upgrades menu.
		game.Run("press CloseTapped", "press UpgradesButtonTapped", "press HandleUpgradeButton 0", "press CloseTapped");
		Assert.Equal(4, Player.tutStep);
		Assert.Contains("解锁车辆", game.Run("show"));

		game.Run("press CloseTapped");
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Parking", "press HandleUpgradeButton 0", "press CloseTapped");
		// Unlocking a car at Parking lands on LastTutStep, the done page. Closing it and one frame
		// end the tutorial with tutStep -1 and hide its button.
		Assert.Equal(TutorialFocus.LastTutStep, Player.tutStep);
		Assert.Contains("教程完成！", game.Run("show"));
		game.Run("press CloseTapped", "frames 1");
		Assert.Equal(-1, Player.tutStep);
		Assert.False(Hud.instance.tutorialButton.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TutorialWaitsForItsEventAndEndsPastCityOne()
	{
		var game = TestGame.PastTutorialPages();
		// The step is set directly and a menu is opened and closed. Each step advances only on its
		// own event, not on the menu closing.
		Player.tutStep = 3;
		game.Run("press UpgradesButtonTapped", "press CloseTapped");
		Assert.Equal(3, Player.tutStep);   // closed without an upgrade
		Player.tutStep = 4;
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Parking", "press CloseTapped");
		Assert.Equal(4, Player.tutStep);   // closed without a car
		Assert.True(Hud.instance.showingMenu == null);

		// A saved game past city 1 loads with the tutorial over.
		Player.cityLvl = 2;
		// taps 1 meets the save's need for a tap. A new GameState is serialised under SaveKey, and
		// Restart loads it: cityLvl 2 is kept, tutStep comes back as -1 and no menu opens.
		Player.taps = 1;
		PlayerPrefs.SetString(Player.SaveKey, JsonConvert.SerializeObject(new GameState()));
		PlayerPrefs.Save();
		game.Restart();
		Assert.Equal(2, Player.cityLvl);
		Assert.Equal(-1, Player.tutStep);
		Assert.True(Hud.instance.showingMenu == null);
	}
}
