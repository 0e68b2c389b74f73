// The start: a fresh game, earnings, save and reload, time away, buying and zoning a lot, bulk buy,
// the build button and the back key; each through the example's scene and typed commands.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FreshGameStartsInCityOneWithTutorial()
	{
		var game = new TestGame();
		string shown = game.Run("show");
		Assert.Contains("仙人掌镇", shown);
		Assert.Contains("50,000", shown);
		Assert.Contains("TutFocus", shown);
		int small = City.instance.lots.Count(l => !l.IsSpecial() && l.lotSize <= 32);
		int large = City.instance.lots.Count(l => !l.IsSpecial() && l.lotSize > 32);
		Assert.Equal(small * 1000 + large * 4000, City.popLimits[0]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LotPriceRisesWithOwnedLots()
	{
		TestGame game = TestGame.PastTutorialPages();
		Lot lot = City.instance.lots.First(l => !l.IsSpecial() && l.type == ZoneType.None);
		double first = City.LotPurchasePrice(lot);
		Assert.Equal(2000, first, 0);
		Buy(game, "Lot_1");
		// The second small lot: 2^3.4 * 2000 less the flat 15,000; its EmptyFocus shows that price.
		Assert.Equal(6112, City.LotPurchasePrice(lot), 0);
		game.Cmd.Frames(3);
		Hud.instance.lastToggleTicks = 0;
		Assert.Contains("6,112", game.Run("tap Lot_2", "show"));
	}

	[Fact]
	public void TapEmptyLotAndZoneItTakesThePrice()
	{
		TestGame game = TestGame.PastTutorialPages();
		Lot lot = FindLot("Lot_1");
		double price = City.LotPurchasePrice(lot);
		Hud.instance.lastToggleTicks = 0;
		string shown = game.Run("tap Lot_1", "show");
		Assert.Contains("menu EmptyFocus(Clone)", shown);
		Assert.Contains("2,000", shown);
		double coins = Player.coins;
		Assert.Contains("pressed residentialButton", game.Run("press BuildResidentialTapped"));
		// Less the price, plus what the new lot earns in the frame of the tap.
		Assert.InRange(Player.coins, coins - price, coins - price + 5);
		Assert.True(lot.isBuilding());
		Assert.Equal(ZoneType.Residential, lot.type);
		Assert.Equal(2, lot.rawLotLvl);
		Assert.Null(Hud.instance.showingMenu);
	}

	[Fact]
	public void TooFewCoinsLeavesTheBuyButtonsDead()
	{
		TestGame game = TestGame.PastTutorialPages();
		Lot lot = FindLot("Lot_1");
		Player.coins = City.LotPurchasePrice(lot) - 1;
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Lot_1");
		var focus = Hud.instance.showingMenu.GetComponent<EmptyFocus>();
		Assert.False(focus.residentialButton.interactable || focus.businessButton.interactable || focus.serviceButton.interactable);
		Assert.Contains("not interactable", game.Run("press BuildResidentialTapped"));
		Assert.Contains("not interactable", game.Run("press BuildServiceTapped"));
		Assert.Equal(1999, Player.coins, 0);
		Assert.True(lot.IsEmpty() && !lot.isBuilding());
		// Exactly the price is enough.
		Player.coins = City.LotPurchasePrice(lot);
		game.Cmd.Frames(1);
		Assert.True(focus.businessButton.interactable);
		Assert.Contains("pressed businessButton", game.Run("press BuildBusinessTapped"));
		Assert.Equal(ZoneType.Business, lot.type);
	}

	[Fact]
	public void BulkBuyOnlyOnceTheTutorialIsOver()
	{
		TestGame game = TestGame.PastTutorialPages();
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Lot_1");
		Assert.Contains("bulkButton is hidden", game.Run("press BulkButtonTapped"));
		Assert.Equal(50000, Player.coins, 0);

		Player.tutStep = -1;
		game.Cmd.Frames(1);
		// 50,000 coins buy the first two small lots (2,000 + 6,112); the third costs 68,800.
		Assert.Contains("购买&自动规划2 小型 区块", game.Run("show"));
		Assert.Contains("pressed bulkButton", game.Run("press BulkButtonTapped"));
		Lot[] bought = City.instance.lots.Where(l => !l.IsSpecial() && l.rawLotLvl > 1).ToArray();
		Assert.Equal(2, bought.Length);
		Assert.All(bought, l => Assert.True(l.isBuilding()));
		Assert.Contains(FindLot("Lot_1"), bought);
		// Zoned to the emptiest zone: residential first, then business.
		Assert.Equal(new[] { ZoneType.Residential, ZoneType.Business }, bought.Select(l => l.type).OrderBy(t => t));
		Assert.InRange(Player.coins, 50000 - 8113, 50000 - 8113 + 50);
	}

	[Fact]
	public void FramesRaiseCoinsByTheShownRate()
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		Finish(game, FindLot("Lot_1"));
		game.Run("press CloseTapped", "frames 5");
		double rate = double.Parse(Regex.Match(game.Run("show"), @"earnText: ([\d,.]+)/秒").Groups[1].Value.Replace(",", ""));
		Assert.True(rate > 0);
		double coins = Player.coins;
		game.Run("frames 30");
		Assert.InRange(Player.coins - coins, rate - 1, rate + 1);
	}

	[Fact]
	public void SaveNeedsThreeSecondsAwakeAndATap()
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		Assert.True(Player.taps > 0);
		Player.Save();
		Assert.False(PlayerPrefs.HasKey(Player.SaveKey));
		AwakeFor(3);
		Player.taps = 0;
		Player.Save();
		Assert.False(PlayerPrefs.HasKey(Player.SaveKey));
		Player.taps = 1;
		Player.Save();
		Assert.True(PlayerPrefs.HasKey(Player.SaveKey));
	}

	[Fact]
	public void PauseSavesAndRestartReloadsTheSameGame()
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		Finish(game, FindLot("Lot_1"));
		game.Run("press CloseTapped", "press BuildButtonTapped");
		Finish(game, FindLot("Lot_1"));
		game.Run("frames 5");
		double rate = Player.earnRate;
		string lots = game.Run("lots");
		AwakeFor(3);
		game.Run("pause");
		double coins = Player.coins;

		var again = game.Restart();
		Assert.Equal(lots, again.Run("lots"));
		Assert.InRange(Player.coins, coins, coins + rate);
		Assert.Equal(3, FindLot("Lot_1").rawLotLvl);
		// A finished lot earns at its level, the same before and after the reload.
		again.Run("frames 5");
		Assert.Equal(rate, Player.earnRate, rate / 100);
	}

	[Theory]
	[InlineData(30, false)]
	[InlineData(61, true)]
	public void TimeAwayPaysTheBankShareWithWelcomeBackFromAMinute(int secondsAway, bool dialog)
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		Finish(game, FindLot("Lot_1"));
		game.Run("press CloseTapped", "frames 5");
		double rate = Player.earnRate;
		AwakeFor(3);
		game.Run("pause");
		double coins = Player.coins;
		// Away for a while: the save's last earning time moved back, as a restart that much later sees it.
		JObject save = JObject.Parse(PlayerPrefs.GetString(Player.SaveKey));
		save["cLastEarnTime"] = (long)save["cLastEarnTime"] - secondsAway * TimeSpan.TicksPerSecond;
		PlayerPrefs.SetString(Player.SaveKey, save.ToString());

		var again = game.Restart();
		string shown = again.Run("frames 2", "show");
		// The bank holds 10% of the earnings for the time away.
		double share = rate * secondsAway * 0.1;
		if (dialog)
		{
			Assert.Contains("欢迎回来！", shown);
			Assert.InRange(Player.coins - coins, 0, rate / 5);
			double held = (double)NavController.CurrentDialog().stub.data;
			Assert.InRange(held, share * 0.9, share * 1.1);
			double before = Player.coins;
			again.Run("press RightButtonTapped");
			Assert.InRange(Player.coins - before, held, held + rate / 5);
		}
		else
		{
			Assert.DoesNotContain("欢迎回来！", shown);
			Assert.InRange(Player.coins - coins, share * 0.9, share * 1.1 + rate / 5);
		}
	}

	[Fact]
	public void BuildButtonUpgradesTheOldestFinishedLot()
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		Finish(game, FindLot("Lot_1"));
		game.Run("press CloseTapped");
		Buy(game, "Lot_2");
		Lot first = FindLot("Lot_1"), second = FindLot("Lot_2");
		Finish(game, second);
		// Lot_2 finished earlier than Lot_1, so it is the older one.
		second.constructTime = first.constructTime.AddSeconds(-1);

		Assert.Contains("pressed Build Button", game.Run("press BuildButtonTapped"));
		Assert.True(second.isBuilding());
		Assert.Equal(3, second.rawLotLvl);
		Assert.Equal("32x000", second.building.name);
		Assert.NotNull(second.progress);
		Assert.False(first.isBuilding());
		Assert.Equal(2, first.rawLotLvl);

		string fab = (string)second.toBuildInfo()["fab"];
		Finish(game, second);
		Assert.Equal(fab, second.building.name);
		Assert.Null(second.progress);
		Assert.Contains("Lot_2 32 " + second.type + " lvl 3 " + fab, game.Run("lots"));
	}

	[Fact]
	public void BuildWithNoLandAsksToBuyLandInCityOne()
	{
		TestGame game = TestGame.PastTutorialPages();
		double coins = Player.coins;
		game.Run("press BuildButtonTapped");
		Assert.Contains("购买土地", game.Run("show"));
		Assert.Equal(coins, Player.coins, 0);
		Assert.All(City.instance.lots.Where(l => !l.IsSpecial()), l => Assert.True(l.IsEmpty()));
		game.Run("press RightButtonTapped", "frames 10");
		Assert.False(NavController.IsShowingDialog());
		// Past city 1 the button does nothing instead.
		Player.cityLvl = 2;
		game.Run("press BuildButtonTapped");
		Assert.False(NavController.IsShowingDialog());
	}

	[Fact]
	public void BackKeyClosesTheMenuThenSavesAndQuitsOnTheMainScreen()
	{
		TestGame game = TestGame.PastTutorialPages();
		Buy(game, "Lot_1");
		AwakeFor(3);
		game.Cmd.Frames(3);
		Hud.instance.lastToggleTicks = 0;
		game.Run("tap Lot_2");
		Assert.NotNull(Hud.instance.showingMenu);
		PlayerPrefs.DeleteKey(Player.SaveKey);
		Assert.DoesNotContain("quit", game.Run("key escape"));
		Assert.Null(Hud.instance.showingMenu);
		Assert.False(PlayerPrefs.HasKey(Player.SaveKey));
		Assert.Contains("the app quit", game.Run("key escape"));
		Assert.True(PlayerPrefs.HasKey(Player.SaveKey));
		Assert.True(game.Cmd.Quit);
	}

	/// <summary>Tap an empty lot and zone it residential (past the half second the HUD ignores taps after a menu).</summary>
	static void Buy(TestGame game, string lot)
	{
		Hud.instance.lastToggleTicks = 0;
		Assert.Contains("pressed residentialButton", game.Run("tap " + lot, "press BuildResidentialTapped"));
	}

	/// <summary>The construction's time is up; the next frames finish it and raise the building.</summary>
	static void Finish(TestGame game, Lot lot)
	{
		lot.constructTime = DateTime.Now;
		game.Cmd.Frames(3);
		Assert.False(lot.isBuilding());
	}

	static Lot FindLot(string name)
	{
		return City.instance.lots.First(l => l.name == name);
	}

	/// <summary>The city has been awake this long (Player.Save's guard), without waiting for it.</summary>
	static void AwakeFor(double seconds)
	{
		typeof(City).GetField("_awakeTime", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(City.instance, DateTime.Now.Ticks - (long)(seconds * TimeSpan.TicksPerSecond));
	}
}
