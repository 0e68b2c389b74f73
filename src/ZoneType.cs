/// <summary>
/// What a lot is zoned as. Saved as an int (GameState key "z"), so the order must not change.
/// </summary>
public enum ZoneType
{
	None,
	Residential,
	Business,
	Service,
	Power,
	Bank,
	Parking,
	Airport,
	Port,
	Cityhall,
	Construction
}
