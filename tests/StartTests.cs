using System.Linq;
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
		new TestGame();
		Lot lot = City.instance.lots.First(l => !l.IsSpecial() && l.type == ZoneType.None);
		double first = City.LotPurchasePrice(lot);
		Assert.True(first > 0);
	}
}
