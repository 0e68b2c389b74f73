/// <summary>
/// What a mission counts; MissionDefs gives each mission one of these as its "type".
/// </summary>
public enum MissionType
{
	None,
	PopulationReached,
	BuyLand,
	BuildingsConstructed,
	BuildLvlLot,
	BuildLvlPower,
	BuildLvlBank,
	HaveNumFabs,
	HaveNumCars,
	HaveNumPlanes,
	HaveNumBoats,
	CarBonusesCollected,
	PlaneBonusesCollected,
	BoatBonusesCollected,
	UpgradesMade
}
