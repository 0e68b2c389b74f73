/*
 * Manages one city lot: it places a building prefab, runs timed construction and computes the
 * lot's earnings. StartConstruction records the target info and a finish time and shows a crane
 * with a progress bar. Update then swaps in the real building once the time passes, sinks it by
 * its own height and raises it back to y = -1 over the next frames. Special lots (bank, city hall,
 * parking, power, airport, port) choose their building in Awake, cannot be built on and earn
 * nothing here. Taps are routed to the matching Hud menu.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class Lot : MonoBehaviour
{
	public GameObject building;
	public Progress progress;
	
	private MeshRenderer lotMesh;

	public int lotSize;

	public ZoneType type;

	public bool historical = false;

    public string ForceFab = null;
	
	/// <summary>
	/// This is the stored level without the upgrade bonus that lotLvl adds. HandleTouch uses it to
	/// recognise a fresh lot.
	/// </summary>
	public int rawLotLvl {get{return _lotLvl;}}
	private int _lotLvl = 1;
	
	/// <summary>
	/// For ordinary lots, reading adds the AddLotLvl upgrade, but the setter stores the raw value.
	/// Assigning lotLvl = lotLvl would therefore add the bonus in again.
	/// </summary>
	public int lotLvl {
		get {
			if (IsSpecial()) { return _lotLvl; }
			return _lotLvl + (int)UpgradeDefs.GetVar(UpgradeVar.AddLotLvl);
		}
		set { _lotLvl = value; }
	}
	
	public DateTime constructTime;
	public DateTime constructStartTime;
	
	public float bRot = 0;
	private const float zLODMin = 100f;
	private const float zLODMax = 300f;
	private const float minShadowHeight = 8f;
				
	private DSO toBuild = null;
	public DSO buildingInfo = null;
	
	private double eBase = 0;
	private double eB1 = 0;
	private int lastLotLvl = 0;
	private bool lastIsBuilding = false;
	
	private static Material defMat;
	
	private static Camera mainCam = null;
	private float zLODVal;
	bool lowLOD = false;	
	bool noShadows = false;

	private static DSO crane32Info;
	private static DSO crane64Info;
	
	/// <summary>
	/// A negative Int() gives a negative remainder in C#, and such a value falls to the Residential
	/// default.
	/// </summary>
	public static ZoneType RandomType () {
		switch (RXRandom.Int() % 3) {
			case 0: return ZoneType.Residential;
			case 1: return ZoneType.Business;
			case 2: return ZoneType.Service;
			default: return ZoneType.Residential;
		}
	}
	
	void Awake () {
		// lotMesh is fetched before any building is parented, so it cannot pick up a building's
		// renderer.
		if (mainCam == null) { mainCam = Camera.main; }
		lotMesh = gameObject.GetComponentInChildren<MeshRenderer>();
		lotMesh.receiveShadows = true;
		if (IsSpecial()) {
			// Special lots choose a building by world number times 1000 plus level; for example,
			// world 2 at level 1 looks up 2001.
			DSO info = BuildingDefs.randInfo(lotSize, type, City.WorldNum() * 1000 + lotLvl);
			SetBuilding(info);
		}
	}
	
	void Start() {
		// MeshFilter.mesh returns an instanced copy, so tinting every vertex green here affects
		// only this lot's mesh.
		Mesh mesh = GetComponentInChildren<MeshFilter>().mesh;
     
       Vector3[] vertices = mesh.vertices;
     
       Color[] colors = new Color[vertices.Length];
       for (int x = 0; x < vertices.Length; x++)
           colors[x] = Color.green;
     
       mesh.colors = colors;
	}
	
	void Update () {
        
		// This path runs in the editor only. It swaps in the named prefab whenever the lot is
		// empty or holds a different fab.
		if (Application.isEditor && !string.IsNullOrEmpty(ForceFab))
		{
            if (IsEmpty()) {
                SetBuilding(BuildingDefs.infoWithFab(ForceFab));
                historical = true;
            }
            else if ((string)buildingInfo["fab"] != ForceFab) {
                MakeEmpty();
                SetBuilding(BuildingDefs.infoWithFab(ForceFab));
                historical = true;
            }
		}

		if (toBuild != null) {
			if (DateTime.Now >= constructTime) {
				// MakeEmpty removes the crane and the progress bar before the finished building is
				// placed.
				MakeEmpty();
				SetBuilding(toBuild);
				// The building is sunk by its own height so that the branch below can raise it
				// into view.
				building.transform.localPosition = new Vector3(0, 0 - building.GetComponentInChildren<MeshRenderer>().bounds.size.y, 0);
				type = (ZoneType)toBuild["type"];
				toBuild = null;
				
				Hud.instance.UpdatePop();
				
				string buildStr = "lvl " + lotLvl;

				double buildEarnAmt = UpgradeDefs.GetVar(UpgradeVar.BuildEarnAmt);
				
				if (buildEarnAmt > 0) {
					buildStr += "\n<sprite=1>" + Hud.PreSufStr(buildEarnAmt) + Hud.NumSuffix(buildEarnAmt);
					Player.coins += buildEarnAmt;
				}
				
				Hud.FloatText(buildStr, gameObject.transform.position);
				
				// Lots still under construction count as well, because StartConstruction already
				// set their buildingInfo to the target.
				if (MissionDefs.CurMissionType() != MissionType.HaveNumFabs) { return; }
				
				string fab = (string)MissionDefs.CurrentMission()["fab"];
				
				int fc = 0;
				for (int i=0; i<City.instance.lots.Length; i++) {
					if (City.instance.lots[i].buildingInfo != null && (string)City.instance.lots[i].buildingInfo["fab"] == fab) { fc += 1;}
				}
				
				MissionDefs.SetProgress(fc);
			
			} else if (progress != null) {
				long totalTicks = constructTime.Ticks - constructStartTime.Ticks;
				long elapsedTicks = DateTime.Now.Ticks - constructStartTime.Ticks;

				// For example, a 10 s build that started 4 s ago gives a fraction of 0.4.
				float fraction = (float)elapsedTicks/(float)totalTicks;

				progress.SetProgress(fraction);
				progress.gameObject.SetActive(!City.instance.IsBokeh());
			}
		} else if (toBuild == null && building != null && building.transform.localPosition.y < -1) {
			// The building rises 60 units per second and is clamped at -1. The tutorial advances
			// from step 1 on any finish, and from step 2 only at level 5 or above.
			building.transform.localPosition = new Vector3(0, building.transform.localPosition.y + 60 * Time.deltaTime, 0);
			if (building.transform.localPosition.y > -1) {
				building.transform.localPosition = new Vector3(0, -1, 0);
				if (Player.tutStep == 1) {
					Player.tutStep++;
					Hud.ShowCurrentTutStep();
				} else if (Player.tutStep == 2 && lotLvl >= 5) {
					Player.tutStep++;
					Hud.ShowCurrentTutStep();
				}
			}
		}
	}
	
	public bool IsSpecial () {
		return type == ZoneType.Bank || type == ZoneType.Cityhall || type == ZoneType.Parking || type == ZoneType.Power
		        || type == ZoneType.Airport || type == ZoneType.Port;
	}
	
	public bool isBuilding () {
		return toBuild != null;
	}
	
	public DSO toBuildInfo () {
		return toBuild;
	}
	
	public double CostToBuild () {
		if (IsSpecial()) {
			// Double.MaxValue makes a special lot unaffordable for any coin total.
			return Double.MaxValue;
		} else {
			// The exponent grows by 0.25 per level. For example, size 32 at level 2 gives 32^2 =
			// 1024.
			return Mathf.Pow(lotSize, 1 + (lotLvl + 2) * 0.25f);
		}
	}
	
	public double EarningsForSeconds (float seconds) {
		if (IsEmpty() || IsSpecial()) { return 0; };

		// eB1 is cached per effective level and recomputed when that level or isBuilding changes. Example:
		// level 4, size 32, not building gives 5*4 + 4^1.85 ≈ 33 per second. Any size other than
		// 32 is multiplied by 4.
		if (lotLvl != lastLotLvl || isBuilding() != lastIsBuilding)
		{
            // While building, the linear term uses one level less.
            eB1 = (5 * ((!isBuilding() ? lotLvl : lotLvl - 1)) + Mathf.Pow(lotLvl, 1.85f)) * (lotSize == 32 ? 1 : 4);
            lastLotLvl = lotLvl;
            lastIsBuilding = isBuilding();
		}
		
		eBase = eB1 * seconds;

		// Res / Bus / Serv Mult
		switch (type) {
			case ZoneType.Residential: 
				eBase *= (1 + UpgradeDefs.GetVar(UpgradeVar.ResEarnMult));
				// Each demand category step takes off 10%; for example, category 2 gives ×0.8, and
				// a negative category raises earnings.
				eBase *= (1f + City.DemandCatForZone(ZoneType.Residential) * -0.1f);
				break;
			case ZoneType.Business: 
				eBase *= (1 + UpgradeDefs.GetVar(UpgradeVar.BusEarnMult));
				eBase *= (1f + City.DemandCatForZone(ZoneType.Business) * -0.1f);
				break;
			case ZoneType.Service: 
				eBase *= (1 + UpgradeDefs.GetVar(UpgradeVar.ServEarnMult));
				eBase *= (1f + City.DemandCatForZone(ZoneType.Service) * -0.1f);
				break;
			default: break;
		}
		
		// All Buildings Earn Mult
		eBase *= (1 + UpgradeDefs.GetVar(UpgradeVar.AllLotMult));
		
		// The 4× size factor above applies to any size other than 32, but this upgrade applies
		// only to lots larger than 32.
		if (lotSize > 32) {
			eBase *= (1 + UpgradeDefs.GetVar(UpgradeVar.LargeLotMult));
		}
		
		if (buildingInfo.ContainsKey("boost")) {
			int b = (int)buildingInfo["boost"];
			// boost is a percentage; for example, 25 multiplies earnings by 1.25.
			eBase += (eBase) *(b / 100f);
		}
		
		return eBase;
	}

	public void HandleTouch (DateTime touchStartTime) {
		Debug.Log(gameObject.name + ": HandleTouch!");
		
		if (building != null && toBuild == null) {
			// This lot has an existing building to display.
			if (IsSpecial()) {
				// This lot is special. Show special menu.
				Debug.Log("特殊区块");
				if (type == ZoneType.Parking) {
					// Show the parking lot.
					Hud.ShowCarList();
				} else if (type == ZoneType.Airport) {
					// Show the airport.
					Hud.ShowPlaneList();
				} else if (type == ZoneType.Port) {
					// Show the port.
					Hud.ShowBoatList();
				} else if (type == ZoneType.Cityhall) {
					// Show the upgrade list.
					Hud.ShowUpgradeList();
				} else if (type == ZoneType.Bank) {
					// Show the bank.
					Hud.ShowBankList();
				} else if (type == ZoneType.Power) {
					// Show the Power Plant.
					Hud.ShowBuildingFocus(this);
				}
			} else {
				// This lot is a regular building. Show build menu.
				Debug.Log("普通区块");
				Hud.ShowBuildingFocus(this);
			}
		} else if (building == null && toBuild == null && rawLotLvl == 1) {
			// The lot is empty! Show build menu.
			Debug.Log("空闲区块");
			Hud.ShowBuildingFocus(this);
		} else {
			// There's something still under construction.
			Debug.Log("Catchall, rawLotLvl: " + rawLotLvl);
		}
	}
	
	public void StartConstruction (DSO bInfo) {
		toBuild = bInfo;
		buildingInfo = bInfo;
		
		// The time is the level, times 4 on lots larger than 32, minus both offsets and scaled by
		// the epic multiplier. It is floored at 1 s before the division by timeScale. For example,
		// level 3 on size 64 with a BuildTimeOff of 2 gives 10 s at timeScale 1.
		float secs = Mathf.Max(1, 
            (float)((1 + UpgradeDefs.GetVar(UpgradeVar.EpicBuildTimeMult)) * (lotLvl * (lotSize <= 32 ? 1 : 4) - UpgradeDefs.GetVar(UpgradeVar.BuildTimeOff) - UpgradeDefs.GetVar(UpgradeVar.EpicBuildTimeOff)))
		                      ) / Time.timeScale;
		
		constructStartTime = DateTime.Now;
		constructTime = DateTime.Now.AddSeconds(secs);

		// The crane infos are looked up once and shared by all lots through these static fields.
		if (crane32Info == null) {
			crane32Info = BuildingDefs.infoWithFab("32x000");
		}
		if (crane64Info == null) {
			crane64Info = BuildingDefs.infoWithFab("64x000");
		}
		// On an empty lot, a Construction-type crane does not replace buildingInfo but rerolls
		// bRot unless the lot is historical. That rotation is then reused for the finished
		// building.
		SetBuilding(lotSize <= 32 ? crane32Info : crane64Info);
		building.transform.localPosition = new Vector3(0, -1, 0);
		
		if (progress != null) { Destroy(progress.gameObject); }
		GameObject p = Instantiate(Resources.Load("Prefabs/progress")) as GameObject;
		p.gameObject.transform.SetParent(gameObject.transform, false);
		
		progress = p.GetComponent<Progress>();
		
		if (lotSize > 32) {
			// The bar is raised to a height of 47 so it sits above a large lot's crane.
			progress.transform.position = new Vector3(progress.transform.position.x, 47, progress.transform.position.z);
		}

		progress.SetProgress(0);
	}
	
	public void SetBuilding (DSO bInfo) {
        if (bInfo == null) { return; }
		// A lot that already holds a building is left unchanged, so callers clear it with
		// MakeEmpty first.
		if (IsEmpty()) {
			if ((ZoneType)bInfo["type"] != ZoneType.Construction) {
				buildingInfo = bInfo;
			} else if (!historical) {
				bRot = RXRandom.Range(0, 2) * 90;
			}
			
			lotMesh.enabled = false;
			
			if (IsSpecial()) {
				Debug.Log("Looking for special building with size: " + lotSize + ", type: " + type + ", lvl: " + (City.WorldNum() * 1000 + lotLvl));
				// For special lots the passed info is ignored and a building is chosen by world
				// and level.
				bInfo = BuildingDefs.randInfo(lotSize, type, City.WorldNum() * 1000 + lotLvl);
				Debug.Log("Setting special building: " + bInfo["fab"]);
			}
			
			GameObject b = Instantiate(Resources.Load("Prefabs/" + (string)bInfo["fab"])) as GameObject;
			b.transform.SetParent(gameObject.transform, false);
			b.transform.localPosition = new Vector3(0, -1, 0);
			if (!IsSpecial()) {
				b.transform.Rotate(Vector3.up, bRot);
			}
            
			// Removing the clone suffix makes the object's name match the prefab name.
			b.name = b.name.Replace("(Clone)", string.Empty);

			building = b;

			float height = building.GetComponentInChildren<MeshRenderer>().bounds.size.y;
			// Buildings shorter than 8 units have shadow casting turned off, and taller ones have
			// it turned on.
			if (height < minShadowHeight) {
				noShadows = true;
				building.GetComponentInChildren<MeshRenderer>().shadowCastingMode = ShadowCastingMode.Off;
			} else {
				noShadows = false;
				building.GetComponentInChildren<MeshRenderer>().shadowCastingMode = ShadowCastingMode.On;
			}
			
			// For example, a building of height 10 gets a value between 300 and 500.
			zLODVal = RXRandom.Range(zLODMin, zLODMax);
			zLODVal += height * 20;
	
			if (defMat == null) {
				defMat = Resources.Load("Materials/default") as Material;
			}
			building.GetComponentInChildren<MeshRenderer>().sharedMaterial = defMat;
			// Every child, inactive ones included, is moved to the MoneyShot layer.
			foreach (Transform t in building.GetComponentsInChildren<Transform>(true)) { t.gameObject.layer = LayerMask.NameToLayer("MoneyShot"); }	

			_ = (ZoneType)bInfo["type"];
			if (IsSpecial()) {
				BoxCollider c = gameObject.GetComponentInChildren<BoxCollider>();
				
				// The collider is made 20 tall and its centre raised by 10, so its base stays
				// where it was.
				c.size = new Vector3(c.size.x, 20, c.size.z);
				c.center = new Vector3(c.center.x, c.center.y + 10, c.center.z);
			}	
		} else {
			Debug.Log("Lot is not empty, can't set building!");
		}
	}
	
	public void MakeEmpty () {
		// Destroy takes effect at the end of the frame. Nulling building makes IsEmpty true right
		// away.
		if (!IsEmpty()) {
			Destroy(building);
			building = null;
			
			if (progress != null) {
				Destroy(progress.gameObject);
				progress = null;
			}	
		}
	}
	
	public bool IsEmpty () {
		// A crane counts as a building here, so a lot under construction is not empty.
		return building == null;
	}
}
