// Building focus, power plant, bank, upgrades, building shop and building list.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the city game through TestGame's scripted commands (press, tap, type, frames, wait, show)
/// and checks the static state of Player, City, Hud, UpgradeDefs and BuildingDefs, plus the screen
/// text that "show" returns. The tests cover building focus, the power plant, the bank, coin and
/// bux upgrades, the building shop, the daily sale and the building list. The helpers at the top
/// prepare each case. Fresh gets past the start, and Tap clears the HUD's tap cooldown before each
/// tap. Build zones a lot and forces its construction to finish, and MoveTo advances to a later
/// city. Where text is not enough, tests read the menu components under Hud.instance.showingMenu.
/// </summary>
public class BuildingTests
{
	/// <summary>A fresh game with the tutorial out of the way.</summary>
	static TestGame Fresh()
	{
		var game = new TestGame();
		// The tutorial step is set before any command runs, and the press then closes the dialog
		// shown at start.
		Player.tutStep = -1;
		game.Run("press CloseTapped");
		return game;
	}

	static Lot LotNamed(string name)
	{
		// First throws when no lot has the name, so a misspelt lot fails the test here rather than
		// at a later assertion.
		return City.instance.lots.First(l => l.name == name);
	}

	/// <summary>Taps a city object (without the half second the HUD ignores taps after a menu) and shows the screen.</summary>
	static string Tap(TestGame game, string name)
	{
		// Every tap that follows a menu closing needs this reset, which is why the tests go
		// through Tap instead of sending "tap" themselves.
		Hud.instance.lastToggleTicks = 0;
		return game.Run("tap " + name, "show");
	}

	/// <summary>Buys and zones an empty lot, and finishes its construction now instead of waiting for it.</summary>
	static Lot Build(TestGame game, string name, string zone = "BuildResidentialTapped")
	{
		Tap(game, name);
		game.Run("press " + zone);
		Lot lot = LotNamed(name);
		// A construction time of now makes the build due, and the two frames let the lot finish it
		// before the lot is returned.
		lot.constructTime = DateTime.Now;
		game.Run("frames 2");
		return lot;
	}

	/// <summary>A new city, as the game moves to one, with its welcome closed.</summary>
	static void MoveTo(TestGame game, int cityLvl)
	{
		// The level must be set before Advance, which builds the city for whatever level Player
		// holds.
		Player.cityLvl = cityLvl;
		City.instance.Advance();
		game.Run("press CloseTapped");
	}

	// Building focus.

	[Fact]
	public void BuiltLotOpensBuildingFocusAndBuxUpgradeIt()
	{
		var game = Fresh();
		Lot lot = Build(game, "Lot_1");
		string shown = Tap(game, "Lot_1");
		Assert.Contains("menu Building Focus", shown);
		Assert.Contains("buildingNameText: " + lot.buildingInfo["name"], shown);
		// A freshly built lot is level 2, and its next bux upgrade costs 1.
		Assert.Contains("buildingLevelText: 等级2", shown);
		Assert.Contains("利润: " + Hud.PreSufStr(lot.EarningsForSeconds(1f)) + "/秒", shown);
		Assert.Contains("buxUpgradePrice: <sprite=2>1", shown);

		// With 0 bux the button cannot be pressed, so the level and the balance stay as they were.
		Assert.Contains("not interactable", game.Run("press BuxUpgradeTapped"));
		Assert.Equal(2, lot.lotLvl);
		Assert.Equal(0, Player.bux);

		Player.bux = 3;
		// The frame lets the button pick up the new balance. Then one upgrade takes level 2 to 3
		// at once, without construction, and bux go from 3 to 2.
		string after = game.Run("frames 1", "press BuxUpgradeTapped", "show");
		Assert.Equal(3, lot.lotLvl);
		Assert.False(lot.isBuilding());
		Assert.Equal(2, Player.bux);
		Assert.Contains("buildingLevelText: 等级3", after);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HistoricalLotKeepsItsBuildingThroughUpgrades()
	{
		var game = Fresh();
		Lot lot = Build(game, "Lot_1");
		Tap(game, "Lot_1");
		// The building's fab is remembered so the test can tell whether later upgrades replaced
		// it.
		string fab = (string)lot.buildingInfo["fab"];
		// The button shows <sprite=4> while historical is on and <sprite=3> once it is off.
		Assert.Contains("histBtnTxt: <sprite=4>", game.Run("press HistoricalTapped", "show"));
		Assert.True(lot.historical);

		Player.bux = 10;
		// Ten bux pay for two upgrades, from level 2 to 4. Because the lot is historical, the same
		// fab stays.
		game.Run("frames 1", "press BuxUpgradeTapped", "press BuxUpgradeTapped");
		Assert.Equal(4, lot.lotLvl);
		Assert.Equal(fab, lot.buildingInfo["fab"]);

		// With historical switched off, the very next upgrade picks a different building.
		Assert.Contains("histBtnTxt: <sprite=3>", game.Run("press HistoricalTapped", "show"));
		game.Run("press BuxUpgradeTapped");
		Assert.NotEqual(fab, lot.buildingInfo["fab"]);
	}

	[Fact]
	public void RezoneButtonChangesTheZoneForTheLotPrice()
	{
		var game = Fresh();
		Lot lot = Build(game, "Lot_1");
		Tap(game, "Lot_1");
		// Rezoning charges the lot's purchase price. The range allows up to 10 coins earned while
		// the commands run.
		double coins = Player.coins - City.LotPurchasePrice(lot);
		game.Run("press BuildBusinessTapped");
		Assert.Equal(ZoneType.Business, lot.type);
		// The lot keeps its level, the build info reports the new zone, and the focus menu is
		// closed.
		Assert.Equal(2, lot.lotLvl);
		Assert.Equal(ZoneType.Business, (ZoneType)lot.toBuildInfo()["type"]);
		Assert.InRange(Player.coins, coins, coins + 10);
		Assert.Null(Hud.instance.showingMenu);
	}

	[Fact]
	public void ShareTakesABlankPictureAndSharesIt()
	{
		var game = Fresh();
		Lot lot = Build(game, "Lot_1");
		Tap(game, "Lot_1");
		// The two frames let the picture be written before the share sheet is called.
		game.Run("press ShareTapped", "frames 2");
		Device.SharedItem item = Assert.Single(Device.ShareSheet.shared);
		Assert.Contains((string)lot.buildingInfo["name"], item.text);
		Assert.StartsWith(game.DataDir, item.imagePath);
		// The image must lie in the game's data folder and begin with the PNG file signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(item.imagePath).Take(4));
	}

	// Power plant.

	[Fact]
	public void PowerPlantFocusAndItRisesWithPopulationOnTheNextBuild()
	{
		var game = Fresh();
		string shown = Tap(game, "Power");
		Assert.Contains("menu Special Building Focus", shown);
		Assert.Contains("buildingLevelText: 等级1", shown);
		Assert.Contains("1风力发电机", shown);
		// The code switches the manual upgrade off (hidden button, infinite price): the plant grows with the city.
		double coins = Player.coins;
		// The upgrade button is hidden, so the press reaches nothing and coins do not change.
		Assert.Contains("hidden: nothing happens", game.Run("press UpgradeTapped"));
		Assert.Equal(1, City.instance.powerLot.lotLvl);
		Assert.Equal(coins, Player.coins);
		game.Run("press CloseTapped");

		// City 3 holds more people than a level 1 plant powers.
		MoveTo(game, 3);
		// This is enough coins for every lot bought below.
		Player.coins = 1e10;
		// A level 1 plant powers up to 10,000 people.
		Assert.Equal(10000, City.PowerPopLimit());
		foreach (string name in new[] { "Lot_11", "Lot_12" })
		{
			Tap(game, name);
			game.Run("press BuildResidentialTapped");
		}
		// Two residential lots give 8,000 people (4,000 each), which is under the limit, so the
		// plant stays at level 1.
		Assert.Equal(8000, City.instance.GetPopulation());
		Assert.Equal(1, City.instance.powerLot.lotLvl);

		Tap(game, "Lot_13");
		game.Run("press BuildResidentialTapped");
		// A third lot makes 12,000, which is over 10,000, so this build raises the plant to level
		// 2 with a 25,000 limit.
		Assert.Equal(12000, City.instance.GetPopulation());
		Assert.Equal(2, City.instance.powerLot.lotLvl);
		Assert.Equal("power_2", City.instance.powerLot.building.name);
		Assert.Equal(25000, City.PowerPopLimit());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Bank.

	[Fact]
	public void BankListUpgradesTheBankForCoins()
	{
		var game = Fresh();
		string shown = Tap(game, "Bank");
		Assert.Contains("menu Bank List", shown);
		Assert.Contains("仙人掌镇 支行", shown);
		Assert.Contains("等级 1", shown);
		// Level 2 costs 31,623 coins as shown. The range below allows the exact price to carry a
		// fraction.
		Assert.Contains("UpgradeButtonCost: <sprite=1>31,623", shown);
		// There are no past cities yet, so the list has no branch rows.
		Assert.Empty(Hud.instance.showingMenu.GetComponentsInChildren<BankListItem>());
		// The bank holds 15 minutes of earnings at level 1 and 30 at level 2, shown as 最多30:00.
		Assert.Equal(15, City.BankMinCap());
		double capacity = City.BankCapacity();

		Player.coins = 40000;
		// The frame refreshes the button after the balance changes, so the press is accepted.
		game.Run("frames 1", "press BankUpgradeTapped");
		Assert.Equal(2, City.instance.bankLot.lotLvl);
		Assert.InRange(Player.coins, 40000 - 31623, 40000 - 31622);
		Assert.Equal(30, City.BankMinCap());
		Assert.True(City.BankCapacity() > capacity);
		Assert.Contains("最多30:00", game.Run("show"));

		// Level 3 costs 100,000, more than is left.
		Assert.Contains("not interactable", game.Run("press BankUpgradeTapped"));
		Assert.Equal(2, City.instance.bankLot.lotLvl);
	}

	[Fact]
	public void BankListHasOneRowPerPastCityNewestFirst()
	{
		var game = Fresh();
		// The earn rates of cities 1 and 2 are recorded before the move, and they become the
		// branches of city 3.
		Player.pastEarnRates["1"] = 100;
		Player.pastEarnRates["2"] = 200;
		MoveTo(game, 3);
		// City 3's bank has its own title.
		Assert.Contains("BankTitleText: 第一数位银行", Tap(game, "Bank"));
		BankListItem[] items = Hud.instance.showingMenu.GetComponentsInChildren<BankListItem>();
		// Rows run newest city first. Each earns 1% of its past rate, so 200 gives 2 per second
		// and 100 gives 1.
		Assert.Equal(new[] { City.cityNames[1] + " 支行", City.cityNames[0] + " 支行" }, items.Select(i => i.uTitle.text));
		// Each earns 1% of its city's past rate.
		Assert.Contains("<sprite=1>2</b>/秒", items[0].uDesc.text);
		Assert.Contains("<sprite=1>1</b>/秒", items[1].uDesc.text);
	}

	// Upgrades.

	[Fact]
	public void CityhallOpensUpgradeListAndBuyingRaisesEarnings()
	{
		var game = Fresh();
		Lot lot = Build(game, "Lot_1");
		double earnings = lot.EarningsForSeconds(1f);
		Assert.Contains("menu Upgrade List", Tap(game, "Cityhall"));
		UListItem[] rows = Hud.instance.showingMenu.GetComponentsInChildren<UListItem>();
		// The coin list has one row per upgrade with an id and a tier above 0. The epic tab holds
		// the tier 0 ones.
		Assert.Equal(UpgradeDefs.items.Count(d => d.ContainsKey("id") && (int)d["t"] > 0), rows.Length);
		Assert.Equal("置业税", rows[0].uTitle.text);

		double coins = Player.coins;
		// Without an index the press hits the first row. One purchase sets AllLotMult to 0.1,
		// which makes earnings ×1.1, for 20 to 25 coins.
		game.Run("press HandleUpgradeButton");
		Assert.Equal(1, UpgradeDefs.uCounts["ltax0"]);
		Assert.Equal(0.1, UpgradeDefs.GetVar(UpgradeVar.AllLotMult), 6);
		Assert.Equal(earnings * 1.1, lot.EarningsForSeconds(1f), 6);
		Assert.InRange(coins - Player.coins, 20, 25);

		// Closing brings the HUD back, and its button opens the list again.
		game.Run("press CloseTapped");
		Assert.True(Hud.instance.upgradesButton.gameObject.activeSelf);
		// The list has just closed, so the cooldown is cleared before the HUD button is pressed.
		Hud.instance.lastToggleTicks = 0;
		Assert.Contains("pressed Upgrades Button", game.Run("press UpgradesButtonTapped"));
		Assert.Contains("menu Upgrade List", game.Run("show"));
	}

	[Fact]
	public void EpicUpgradesArePaidInBux()
	{
		var game = Fresh();
		game.Run("press UpgradesButtonTapped", "press HandleEpicTab");
		UListItem[] rows = Hud.instance.showingMenu.GetComponentsInChildren<UListItem>();
		Assert.Equal(UpgradeDefs.items.Count(d => d.ContainsKey("id") && (int)d["t"] == 0), rows.Length);
		Assert.All(rows, r => Assert.True(r.IsEpic()));
		// <sprite=2> marks a bux price, as on the focus menu's upgrade button.
		Assert.StartsWith("<sprite=2>", rows[0].btnCost.text);

		Player.bux = 100;
		double coins = Player.coins, keys = Player.keys;
		// The first epic costs 28 bux (100 to 72). Its 0.25 bank multiplier turns 15 minutes into
		// 18.75, which BankMinCap gives as 18.
		game.Run("frames 1", "press HandleUpgradeButton"); // 每日贸易: the bank holds 25% longer
		Assert.Equal(72, Player.bux);
		Assert.Equal(0.25, UpgradeDefs.GetVar(UpgradeVar.EpicBankCapMult), 6);
		Assert.Equal(18, City.BankMinCap());
		Assert.Equal(coins, Player.coins);
		Assert.Equal(keys, Player.keys);

		// Ten bux are below the next epic's price, so nothing is taken.
		Player.bux = 10;
		Assert.Contains("not interactable", game.Run("frames 1", "press HandleUpgradeButton"));
		Assert.Equal(10, Player.bux);
	}

	[Fact]
	public void UpgradeAtMaxOrInALockedTierCannotBeBought()
	{
		var game = Fresh();
		// The count starts one below the maximum, and the press on row 1 buys the last level,
		// which brings CarEarnAmt to 300.
		UpgradeDefs.LoadCounts(new System.Collections.Generic.Dictionary<string, int> { { "ctax0", 19 } }); // 车辆费, max 20
		Player.coins = 1e7;
		game.Run("press UpgradesButtonTapped");
		game.Run("press HandleUpgradeButton 1");
		Assert.Equal(20, UpgradeDefs.uCounts["ctax0"]);
		Assert.Equal(300, UpgradeDefs.GetVar(UpgradeVar.CarEarnAmt), 6);

		double coins = Player.coins;
		// At the maximum the button is hidden, so neither the count nor the coins change.
		Assert.Contains("hidden: nothing happens", game.Run("press HandleUpgradeButton 1"));
		Assert.Equal(20, UpgradeDefs.uCounts["ctax0"]);
		Assert.Equal(coins, Player.coins);

		// 房屋税 is a tier 2 upgrade: locked in city 1 whatever the coins.
		UListItem[] rows = Hud.instance.showingMenu.GetComponentsInChildren<UListItem>();
		// The row is found by its title. Its button is disabled, and no count is recorded for it.
		int rtax = Array.FindIndex(rows, r => r.uTitle.text == "房屋税");
		Assert.Contains("not interactable", game.Run("press HandleUpgradeButton " + rtax));
		Assert.False(UpgradeDefs.uCounts.ContainsKey("rtax0"));
		Assert.Equal(coins, Player.coins);
	}

	// Building shop and building list.

	[Fact]
	public void BuildingShopUnlocksASpecialBuildingForBux()
	{
		var game = Fresh();
		// 299 bux is one short of the first building's 300.
		Player.bux = 299;
		string shown = game.Run("press UpgradesButtonTapped", "press HandleSpecialBldButton", "show");
		Assert.Contains("menu Building Shop", shown);
		// The tab labels count locked, unlocked and normal buildings, and the first shown is 汉堡店.
		Assert.Contains("锁定（" + BuildingDefs.BuildingInfoList(true).Count + ")", shown);
		Assert.Contains("解锁（0)", shown);
		Assert.Contains("通常（" + BuildingDefs.BuildingInfoList(false, true).Count + ")", shown);
		Assert.Contains("buildingNameText: 汉堡店", shown);
		Assert.Contains("upgradeBtnText: <sprite=2>300", shown);
		Assert.Contains("not interactable", game.Run("press UpgradeTapped"));
		Assert.Empty(Player.buildings);

		Player.bux = 1000;
		// Right then Left returns to the first building before buying it: 1000 minus 300 leaves
		// 700.
		game.Run("press RightTapped", "press LeftTapped", "press UpgradeTapped");
		Assert.True(Player.buildings.ContainsKey("32x056"));
		Assert.Equal(700, Player.bux);
		Assert.Contains("upgradeBtnTitle: 已解锁！", game.Run("show"));
		// An unlocked building cannot be bought again, so the balance stays at 700.
		Assert.Contains("not interactable", game.Run("press UpgradeTapped"));
		Assert.Equal(700, Player.bux);
		Assert.Contains("buildingLevelText: 1 / 1", game.Run("press UnlockedTabTapped", "show"));
	}

	[Fact]
	public void UnlockedSpecialBuildingGetsBuiltOnALot()
	{
		var game = Fresh();
		// The lot is zoned for business so the business building unlocked below can be picked for
		// it.
		Lot lot = Build(game, "Lot_1", "BuildBusinessTapped");
		Player.bux = 1e6;
		// RightTapped moves the shop to its second building, which is the one bought.
		game.Run("press UpgradesButtonTapped", "press HandleSpecialBldButton", "press RightTapped", "press UpgradeTapped", "press CloseTapped");
		Assert.True(Player.buildings.ContainsKey("32x094")); // 烟花摊, a business building

		Tap(game, "Lot_1");
		// The seed fixes the random picks, so the upgrade loop ends at the same step on every run.
		// The 200 cap stops it if the building never comes.
		RXRandom.Seed(7);
		for (int i = 0; i < 200 && (string)lot.buildingInfo["fab"] != "32x094"; i++)
			game.Run("press BuxUpgradeTapped");
		Assert.Equal("32x094", lot.buildingInfo["fab"]);
		// A lot that gets a special building becomes historical, keeping that building.
		Assert.True(lot.historical);
		string shown = game.Run("show");
		Assert.Contains("烟花摊（特殊）", shown);
		Assert.Contains("特别加成： +100%", shown);
	}

	/// <summary>Time away as the game measures it on resume, then the welcome-back dialog collected.</summary>
	static string Away(TestGame game)
	{
		// The game is told the player left 61 seconds ago. The right button collects the
		// welcome-back dialog, and the frames let the next dialog appear.
		City.instance.HandleAbsence(DateTime.UtcNow.AddSeconds(-61).Ticks);
		return game.Run("frames 1", "press RightButtonTapped", "frames 6", "show");
	}

	[Fact]
	public void DailySaleShowsOnceADayAtAQuarterOff()
	{
		var game = Fresh();
		Build(game, "Lot_1");
		Player.bux = 100000;
		string sale = Away(game);
		// The sale's building is read from the fab that the game stored in PlayerPrefs.
		DSO info = BuildingDefs.infoWithFab(PlayerPrefs.GetString("sbsalefab"));
		Assert.Contains("特殊建筑特卖！ / " + info["name"] + " 只在今日享受25%折扣！", sale);

		Assert.Contains("（折扣25%！）", game.Run("press RightButtonTapped", "frames 6", "show"));
		// The expected charge is 75% of the shop's unlock cost for that building.
		double price = Hud.instance.showingMenu.GetComponent<BuildingShop>().UnlockCost(info) * 0.75;
		game.Run("press UpgradeTapped", "press CloseTapped");
		Assert.True(Player.buildings.ContainsKey((string)info["fab"]));
		Assert.Equal(100000 - price, Player.bux, 6);

		// The sale shows at most once per day. Moving the stored day back one brings it back.
		Assert.DoesNotContain("特卖", Away(game));
		PlayerPrefs.SetInt("sbsaleshownday", DateTime.Now.DayOfYear - 1);
		Assert.Contains("特卖", Away(game));
	}

	[Fact]
	public void BuildingListShowsEveryZonedBuildingWithTheOwnedOnesLit()
	{
		var game = Fresh();
		// One building is marked as owned directly in Player.buildings.
		Player.buildings["32x056"] = 1;
		// No button in the game opens this list; the press calls Hud.ShowBuildingList.
		string shown = game.Run("press ShowBuildingList", "show");
		BuildingListItem[] rows = Hud.instance.showingMenu.GetComponentsInChildren<BuildingListItem>();
		// There is one row per building of the three zone types, and only the owned one is drawn
		// fully opaque.
		int zoned = BuildingDefs.infos.Count(d => (ZoneType)d["type"] == ZoneType.Residential || (ZoneType)d["type"] == ZoneType.Business || (ZoneType)d["type"] == ZoneType.Service);
		Assert.Equal(zoned, rows.Length);
		Assert.Contains("1 of " + zoned, shown);
		BuildingListItem lit = Assert.Single(rows, r => r.cGroup.alpha == 1f);
		Assert.Equal("汉堡店", lit.uTitle.text);
	}
}
