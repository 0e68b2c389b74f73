using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The car, plane and boat lists, vehicles that spawn and move, their coins, their income.</summary>
public class VehicleTests
{
	// A fresh game with the tutorial closed and the city ready for a tap (no half-second toggle guard).
	static TestGame Fresh()
	{
		var game = TestGame.PastTutorialPages();
		Hud.instance.lastToggleTicks = 0;
		return game;
	}

	static int Unlocked(string kind)
	{
		return kind == "car" ? City.carsUnlocked : kind == "plane" ? City.planesUnlocked : City.boatsUnlocked;
	}

	static double Cost(string kind, int i)
	{
		return kind == "car" ? City.CarCost(i) : kind == "plane" ? City.PlaneCost(i) : City.BoatCost(i);
	}

	static void Near(double expected, double actual, double rel = 1e-4)
	{
		Assert.True(Math.Abs(expected - actual) <= Math.Abs(expected) * rel, "expected " + expected + ", got " + actual);
	}

	// Frames until the bought vehicles have spawned (a 1-in-10 roll each frame), then one more so that they have started.
	static void UntilSpawned(TestGame game)
	{
		City city = City.instance;
		for (int i = 0; i < 900 && (city.roadCars.Count < City.carsUnlocked || city.airPlanes.Count < City.planesUnlocked || city.boats.Count < City.boatsUnlocked); i++)
			game.Run("frames 1");
		game.Run("frames 1");
	}

	static GameObject CoinOf(MonoBehaviour vehicle)
	{
		return (GameObject)vehicle.GetType().GetField("coin", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vehicle);
	}

	// The lot opens its list, one row per def; too few coins change nothing; enough coins buy.
	[Theory]
	[InlineData("Parking", "Car List", "car", typeof(CarListItem), "Sounds/鸣笛")]
	[InlineData("Airport", "Plane List", "plane", typeof(PlaneListItem), "Sounds/airport")]
	[InlineData("Port", "Boat List", "boat", typeof(BoatListItem), "Sounds/ship")]
	public void ListOpensFromItsLotAndBuysOnlyWithEnoughCoins(string lot, string menu, string kind, Type row, string sound)
	{
		var game = Fresh();
		Assert.Contains("menu " + menu + "(Clone):", game.Run("tap " + lot, "show"));
		int defs = kind == "car" ? CarDefs.infos.Count : kind == "plane" ? PlaneDefs.infos.Count : BoatDefs.infos.Count;
		Assert.Equal(defs, Hud.instance.showingMenu.GetComponentsInChildren<MonoBehaviour>().Count(m => m.GetType() == row));

		Player.coins = Cost(kind, 0) - 1;
		game.Run("frames 1");
		Assert.Contains("not interactable", game.Run("press HandleUpgradeButton 0"));
		Assert.Equal(0, Unlocked(kind));
		Assert.True(Player.coins >= Cost(kind, 0) - 1);

		Player.coins = Cost(kind, 0) + 100;
		game.Run("frames 1");
		Assert.Contains("pressed uBtn", game.Run("press HandleUpgradeButton 0"));
		Assert.Equal(1, Unlocked(kind));
		Assert.True(Player.coins >= 100 && Player.coins < 101);
		Assert.Contains(sound, EngineHost.AudioLog);
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}

	// Bought vehicles spawn and move each frame as their scripts say; cars find the next turn point by raycast.
	[Fact]
	public void BoughtVehiclesSpawnAndMove()
	{
		var game = Fresh();
		City.carsUnlocked = City.planesUnlocked = City.boatsUnlocked = 1;
		UntilSpawned(game);
		City city = City.instance;
		Assert.Single(city.roadCars);
		Assert.Single(city.airPlanes);
		Assert.Single(city.boats);
		Assert.True(city.airPlanes[0].GetComponent<Airplane>().HasCoin());
		Assert.True(city.boats[0].GetComponent<Boat>().HasCoin());

		Transform car = city.roadCars[0].transform, plane = city.airPlanes[0].transform, boat = city.boats[0].transform;
		// A plane spawned on a straight heading can start past the bounds and respawn; the step is checked inside them.
		plane.position = new Vector3(0, 200, 0);
		Vector3 c0 = car.position, p0 = plane.position, b0 = boat.position;
		Vector3 cf = car.forward, pf = plane.forward, bf = boat.forward;
		game.Run("frames 1");
		Assert.True((car.position - (c0 - cf * 0.4f)).magnitude < 0.01f, "car " + c0 + " -> " + car.position);
		Assert.True((plane.position - (p0 - pf * 1f)).magnitude < 0.01f, "plane " + p0 + " -> " + plane.position);
		Assert.True((boat.position - b0).magnitude > 0.2f && Vector3.Dot(boat.position - b0, bf) > 0f, "boat " + b0 + " -> " + boat.position);

		// The next point is the nearest turn point behind the car's forward axis (it drives along -forward).
		Car c = car.GetComponent<Car>();
		Func<GameObject> nearestAhead = () => GameObject.FindGameObjectsWithTag("carpoint")
			.Where(p => p != c.lastTurnPoint && Vector3.Cross(p.transform.position - car.position, -car.forward).magnitude < 4f && Vector3.Dot(p.transform.position - car.position, -car.forward) > 0f)
			.OrderBy(p => (p.transform.position - car.position).magnitude).First();
		GameObject next = c.nextTurnPoint;
		Assert.Same(nearestAhead(), next);

		// Arriving within half a unit snaps to the point and turns to its direction; the next frame casts again.
		car.position = next.transform.position + car.forward * 0.3f;
		game.Run("frames 1");
		Assert.Same(next, c.lastTurnPoint);
		Assert.Equal(next.transform.position, car.position);
		CarPoint cp = next.GetComponent<CarPoint>();
		Assert.True((-car.forward - cp.vectorFromDir(cp.dir1)).magnitude < 0.01f);
		game.Run("frames 1");
		Assert.Same(nearestAhead(), c.nextTurnPoint);
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}

	// A tap on a car, plane or boat that carries a coin pays as its HandleTouch says, and the coin goes.
	[Fact]
	public void TappingAVehicleWithACoinPaysAndTakesTheCoin()
	{
		var game = Fresh();
		City.carsUnlocked = City.planesUnlocked = City.boatsUnlocked = 1;
		UpgradeDefs.IncVar(UpgradeVar.CarEarnAmt, 15);
		UntilSpawned(game);
		Ray r = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
		GameObject[] all = { City.instance.roadCars[0], City.instance.airPlanes[0], City.instance.boats[0] };

		foreach (var v in new (MonoBehaviour m, double coin, double bux, double pig)[] {
			(City.instance.roadCars[0].GetComponent<Car>(), 0.5, 1, 1),
			(City.instance.airPlanes[0].GetComponent<Airplane>(), 5, 5, 5),
			(City.instance.boats[0].GetComponent<Boat>(), 15, 10, 10) })
		{
			// Only this vehicle is out: another whose coin lies on the ray, by spawn or by chance, would take the tap.
			foreach (GameObject g in all)
				g.SetActive(g == v.m.gameObject);
			// Where the screen's centre meets the vehicle's height.
			float d;
			new Plane(Vector3.up, v.m.transform.position).Raycast(r, out d);
			v.m.transform.position = r.GetPoint(d);
			v.m.GetType().GetMethod("SpawnCoin").Invoke(v.m, null);
			GameObject coin = CoinOf(v.m);
			bool isBux = coin.name.Contains("bux");
			double times = coin.transform.localScale.x > 1f ? 10 : 1;
			double coins = Player.coins, bux = Player.bux, pig = Player.pig, rate = Player.earnRate;

			string o = game.Run("tap " + v.m.name);
			Assert.Contains("tapped " + v.m.name, o);
			// The vehicle lets go of the tapped coin; a fresh one may spawn by chance in the tap's later frames.
			Assert.NotSame(coin, CoinOf(v.m));
			Assert.True(coin == null, "the coin object is destroyed");
			Assert.Equal(pig + (isBux ? v.bux * times : v.pig), Player.pig);
			Assert.Equal(bux + (isBux ? v.bux * times : 0), Player.bux);
			// Three frames of earnings pass during the tap.
			Near(coins + (isBux ? 0 : v.coin * rate * times) + 3 * rate / 30, Player.coins, 1e-6);
			Assert.Null(Hud.instance.showingMenu);
		}
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}

	// Vehicle income in each list's title and in the HUD rate.
	[Fact]
	public void VehicleIncomeShowsInListTitlesAndHudRate()
	{
		var game = Fresh();
		City.carsUnlocked = 2;
		City.planesUnlocked = City.boatsUnlocked = 1;
		UpgradeDefs.IncVar(UpgradeVar.CarEarnAmt, 15);
		UpgradeDefs.IncVar(UpgradeVar.PlaneEarnAmt, 15000);
		UpgradeDefs.IncVar(UpgradeVar.BoatEarnAmt, 200000);
		UpgradeDefs.IncVar(UpgradeVar.CarEarnMult, 1);
		UpgradeDefs.IncVar(UpgradeVar.PlaneEarnMult, 0.5);
		UpgradeDefs.IncVar(UpgradeVar.BoatEarnMult, 0.25);
		UpgradeDefs.IncVar(UpgradeVar.VehicleEarnMult, 1);
		// cars 2 x 15 x 2 x 2 = 120, planes 15,000 x 1.5 x 2 = 45,000, boats 200,000 x 1.25 x 2 = 500,000
		string hud = game.Run("frames 5", "show");
		Assert.True(Player.earnRate >= 545120 && Player.earnRate < 545120 * 1.02, "rate " + Player.earnRate);
		Assert.Contains("earnText: " + Hud.PreSufStr(Player.earnRate) + Hud.NumSuffix(Player.earnRate) + "/秒", hud);

		foreach (var l in new[] { ("Parking", "<sprite=1>120/秒"), ("Airport", "<sprite=1>45,000/秒"), ("Port", "<sprite=1>500,000/秒") })
		{
			string shown = game.Run("tap " + l.Item1, "show");
			Assert.Contains(l.Item2, shown.Split('\n').Single(s => s.Contains("TitleText:")));
			game.Run("press CloseTapped");
			Hud.instance.lastToggleTicks = 0;
		}
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}

	// Prices: each tier costs more than the last; world 1 (city 9 on) costs 1000x; epic upgrades scale them.
	[Theory]
	[InlineData(1, 1.0)]
	[InlineData(8, 1.0)]
	[InlineData(9, 1000.0)]
	public void VehiclePricesByTierWorldAndEpicMult(int cityLvl, double world)
	{
		new TestGame();
		Player.cityLvl = cityLvl;
		Near(13330 * world, City.CarCost(0));
		Near(15624.17 * world, City.CarCost(1));
		Near(570025 * world, City.PlaneCost(0));
		Near(15662727 * world, City.PlaneCost(1));
		Near(324179200 * world, City.BoatCost(0));
		Near(8818627657 * world, City.BoatCost(1));
		foreach (string kind in new[] { "car", "plane", "boat" })
		{
			int n = kind == "car" ? CarDefs.infos.Count : kind == "plane" ? PlaneDefs.infos.Count : BoatDefs.infos.Count;
			for (int i = 1; i < n; i++)
				Assert.True(Cost(kind, i) > Cost(kind, i - 1), kind + " tier " + i);
		}
		double car = City.CarCost(3), plane = City.PlaneCost(3), boat = City.BoatCost(3);
		UpgradeDefs.IncVar(UpgradeVar.EpicCarCostMult, -0.5);
		UpgradeDefs.IncVar(UpgradeVar.EpicPlaneCostMult, -0.25);
		UpgradeDefs.IncVar(UpgradeVar.EpicBoatCostMult, -0.1);
		Near(car * 0.5, City.CarCost(3));
		Near(plane * 0.75, City.PlaneCost(3));
		Near(boat * 0.9, City.BoatCost(3));
	}

	// Spawn caps: cars up to carsUnlocked x the city's multiplier ((lvl-1) % 8 + 1, eight cities
	// a world), each model that many times in order; planes and boats up to their count.
	[Theory]
	[InlineData(1, 1)]
	[InlineData(4, 4)]
	[InlineData(8, 8)]
	public void SpawnCapsFollowUnlockedCountAndCityMultiplier(int cityLvl, int mult)
	{
		var game = Fresh();
		Player.cityLvl = cityLvl;
		City.carsUnlocked = 2;
		City.planesUnlocked = 2;
		City.boatsUnlocked = 2;
		game.Run("frames 900");
		City city = City.instance;
		Assert.Equal(2 * mult, city.roadCars.Count);
		for (int k = 0; k < city.roadCars.Count; k++)
			Assert.Equal(CarDefs.infos[k / mult]["fab"] + "(Clone)", city.roadCars[k].name);
		Assert.Equal(2, city.airPlanes.Count);
		Assert.Equal(2, city.boats.Count);
		Assert.Equal(PlaneDefs.infos[1]["fab" + City.WorldNum()] + "(Clone)", city.airPlanes[1].name);
		Assert.Equal(BoatDefs.infos[1]["fab" + City.WorldNum()] + "(Clone)", city.boats[1].name);
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}

	// Car.HandleTouch: a coin pays half the earn rate x (1 + CarGiftMult) and 1 pig; bux pays 1 bux and 1 pig;
	// a large one pays ten times; the tap box is large only while a coin rides; no coin only honks.
	[Theory]
	[InlineData("coin", 1)]
	[InlineData("coin", 2)]
	[InlineData("bux", 1)]
	[InlineData("bux", 2)]
	[InlineData("none", 1)]
	public void CarCoinPayout(string kind, float scale)
	{
		var game = Fresh();
		City.carsUnlocked = 1;
		UntilSpawned(game);
		Car car = City.instance.roadCars[0].GetComponent<Car>();
		car.SpawnCoin();
		Assert.Equal(new Vector3(24f, 54f, 48f), car.box.size);
		GameObject coin = CoinOf(car);
		coin.name = kind == "bux" ? "bux(Clone)" : "coin(Clone)";
		coin.transform.localScale = Vector3.one * scale;
		if (kind == "none")
			car.HandleTouch();
		Player.earnRate = 1000;
		UpgradeDefs.IncVar(UpgradeVar.CarGiftMult, 0.5);
		double coins = Player.coins, bux = Player.bux, pig = Player.pig, total = City.totalEarn;
		EngineHost.AudioLog.Clear();

		car.HandleTouch();
		double times = scale > 1f ? 10 : 1;
		double pay = kind == "coin" ? 750 * times : 0;
		double buxPay = kind == "bux" ? times : 0;
		Assert.Equal(coins + pay, Player.coins);
		Assert.Equal(total + pay, City.totalEarn);
		Assert.Equal(bux + buxPay, Player.bux);
		Assert.Equal(pig + (kind == "coin" ? 1 : buxPay), Player.pig);
		Assert.False(car.HasCoin());
		Assert.Equal(Vector3.zero, car.box.size);
		if (kind == "none")
			Assert.Equal(new[] { "Sounds/鸣笛" }, EngineHost.AudioLog);
	}
}
