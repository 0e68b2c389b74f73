/*
 * Runs one city level as a scene component: it registers itself as the static instance, finds the
 * scene's lots, restores saved lot state, and then each frame turns taps into raycast hits, adds
 * time-scaled earnings, spawns vehicles up to the unlocked counts, runs the automatic builder
 * timer, feeds mission progress and keeps the camera inside the scroll box. The static price,
 * capacity and demand formulas read the lots, counts and levels held by that instance and scale
 * them by UpgradeDefs variables, so most of them only give meaningful values after Start has run.
 * Save data reaches the city through the static loadLots and loadAbsenceFromTicks, which Start
 * consumes once and then clears. Advance destroys the current city object, instantiates the next
 * city prefab and resets the shared vehicle counts, so the statics span city changes while
 * instance fields do not. Absence payouts, daily sale offers and review prompts keep their state
 * in PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using TongjinSdk;

public class City : MonoBehaviour {

	/// <summary>
	/// Tap threshold in pixels: a press whose end point lies less than this distance from its start
	/// counts as a tap, not a drag. On a 1000-pixel-wide screen that is 20 pixels.
	/// </summary>
	private float minDrag = Screen.width/50f;

	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Press start positions keyed by touch fingerId; the editor mouse path always uses key 0.
	/// </summary>
	private Dictionary<int, Vector3> touchStart;
	/// <summary>
	/// Time of the latest press start, shared by all fingers and handed to Lot.HandleTouch when a
	/// lot is tapped.
	/// </summary>
	private DateTime touchStartTime;
	private Vector3 touchEnd;

	/// <summary>
	/// Coin amount DoBuildingUpgrade requires before building and subtracts afterwards.
	/// </summary>
	private double nextUpgradeCost;
	private int nextLotUpgradeLvl;
	/// <summary>
	/// Counts of normal lots with rawLotLvl above 1, split by size (above 32 is large); recounted
	/// by LoadLots and DoBuildingUpgrade, and the base of GetPopulation and power earnings.
	/// </summary>
	private int smallLotsOwned;
	private int largeLotsOwned;
	/// <summary>
	/// Fabs of the special buildings the player owns (keys of Player.buildings) that already stand
	/// or are being built in this city; rebuilt on each upgrade and passed to
	/// BuildingDefs.randInfo.
	/// </summary>
	private Dictionary<string,bool> builtUnlockedBuildings = new Dictionary<string, bool>();

	/// <summary>
	/// Demand categories from -2 to 2 set by CalculateZoneDemands.
	/// </summary>
	private int demandRes;
	private int demandBus;
	private int demandServ;

	/// <summary>
	/// Share of owned lot units in each zone, from 0 to 1, where a large lot counts as 4 units.
	/// </summary>
	public float percentBus;
	public float percentRes;
	public float percentServ;

	/// <summary>
	/// Running sum of every payout from DoEarnings and HandleAbsence, including away coins still
	/// waiting in a dialog.
	/// </summary>
	public static double totalEarn = 0;
	/// <summary>
	/// Sum of lot levels gained above level 1 on normal lots: LoadLots adds rawLotLvl-1 per saved
	/// lot and each upgrade adds its levels; PowerLotLimit reads it.
	/// </summary>
	public double totalLotLvls;
	/// <summary>
	/// UtcNow ticks of the last DoEarnings call; on resume HandleAbsence measures the time away
	/// from it.
	/// </summary>
	private long lastEarningsTime;
	/// <summary>
	/// double.MinValue marks the investment as inactive; DoEarnings only adds to it while it is
	/// positive, and Advance and HandleInvestmentProfitDialog put it back to the marker.
	/// </summary>
	public static double bankEarn = double.MinValue;

	private static bool _shadowsDisabled = false;

	/// <summary>
	/// Population granted by each owned small and large lot; popPerSmallLot also scales the
	/// power-lot population limit.
	/// </summary>
	private static double popPerSmallLot = 1000;
	private static double popPerLargeLot = 4000;
	private long _lastMusicCheckTime;
	private long _awakeTime;

	private static double _investRate = 0.25;
	/// <summary>
	/// Sum of the saved earn rates of cities 1 up to the current one, filled in Awake and paid at
	/// RegionalBranchProfitRate in GetEarnings.
	/// </summary>
	private double _regionBankEarn = 0;

	/// <summary>
	/// Base rate 0.25 scaled by EpicIEMult; with EpicIEMult 0.2 the rate is 0.25 * 1.2 = 0.3 of
	/// each earning added to bankEarn.
	/// </summary>
	public static double InvestRate {
		get{ return _investRate * (1.0f + UpgradeDefs.GetVar(UpgradeVar.EpicIEMult));}
	}
	/// <summary>
	/// Write-only: the value lives in _shadowsDisabled, which Update checks before it changes
	/// shadows by zoom. The Sun light is looked up lazily so the setter also works before Start has
	/// cached it.
	/// </summary>
	public static bool shadowsDisabled{
		set{ 
			_shadowsDisabled = value;
			if(instance != null){
				if(instance.dirLight == null){
					instance.dirLight = GameObject.Find("Sun").GetComponent<Light>();
				}
				instance.dirLight.shadows = _shadowsDisabled ? LightShadows.None : LightShadows.Hard;
			}
		}
	}

	/// <summary>
	/// Away payout held while the double-reward video plays, so AbsenceDoubleVideoFinished can pay
	/// it a second time.
	/// </summary>
	private static double awayVidCoins = 0;

	/// <summary>
	/// Vehicles unlocked in the current city; each Check*Spawn method compares its spawned list
	/// against these, and Advance resets them to 0.
	/// </summary>
	public static int carsUnlocked = 0;
	public static int planesUnlocked = 0;
	public static int boatsUnlocked = 0;

	private long lastABTime;

	/// <summary>
	/// When set in the editor, Update calls the AUTO* helpers each frame and a boost runs time at
	/// 100x instead of 2x.
	/// </summary>
	public static bool AUTOMATE = false;

	private Light dirLight;

	/// <summary>
	/// Sixteen city names, the same count as popLimits.
	/// </summary>
	public static string[] cityNames = new string[]{
		"仙人掌镇",
		"花生公园",
		"绿城",
		"风尘平原",
		"棕榈岛",
		"帝国市",
		"江岭市",
		"数位都市",
		"月球基地阿尔法",
		"前哨站伊甸",
		"天使穹顶",
		"双生城",
		"岩石盆地",
		"巨型穹顶",
		"宁静之地",
		"阿波罗城",
	};
	/// <summary>
	/// One entry per city, as in cityNames, read at index cityLvl-1. Start overwrites the current
	/// city's entry with its real population cap, so these starting values only hold until a city
	/// loads.
	/// </summary>
	public static double[] popLimits = new double[]{
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		8,
		9,
		10,
		11,
		12,
		13,
		14,
		15,
		16,
	};

	/// <summary>
	/// Parent object for spawned road cars, found by the name "cars" in Start.
	/// </summary>
	private GameObject carContainer;

	public GameObject sceneryGO;

	private GameObject[] carSpawns;


	/// <summary>
	/// Spawned vehicle objects; their counts limit further spawning against the unlocked counts.
	/// </summary>
	public List<GameObject> roadCars;
	public List<GameObject> airPlanes;
	public List<GameObject> boats;

	/// <summary>
	/// Starting camera position per city, read at cityLvl-1 in Awake. Awake checks only this
	/// array's length before also reading startCameraZoom, so both arrays must keep the same
	/// length; cities past the end keep the camera as placed in the scene.
	/// </summary>
	private static Vector3[] startCameraPos = new Vector3[]{
		new Vector3(-262f, 277f, -264f),
		new Vector3(-283f, 244f, -276f),
		new Vector3(-287f, 227f, -286f),
		new Vector3(-315.0f, 285f, -211.0f),
		new Vector3(-261.0f, 165.0f, -362.0f),
		new Vector3(-295.0f, 118.0f, -365.0f),
		new Vector3(-464.0f, 131.0f, -186.0f),
		new Vector3(-24.0f, 332.0f, -423.0f),
		new Vector3(-262f, 277f, -264f),
	};

	private static float[] startCameraZoom = new float[]{
		130.0f,
		192.0f,
		267.0f,
		267.0f,
		284.0f,
		333.0f,
		277.0f,
		327.0f,
		130.0f,
	};

	/// <summary>
	/// Every object tagged "lot" in the scene, filled in Start; the four special lots below are
	/// picked out by zone type and stay null when the city has no such lot.
	/// </summary>
	public Lot[] lots;
	public Lot powerLot;
	public Lot bankLot;
	public Lot airLot;
	public Lot boatLot;

	/// <summary>
	/// Set in Awake and again in Start; the static methods all read the current city through it.
	/// </summary>
	public static City instance;

	/// <summary>
	/// Saved lot data keyed by lot object name; Start passes it to LoadLots and then nulls it so it
	/// is applied once.
	/// </summary>
	public static Dictionary<string, DSO > loadLots;
	/// <summary>
	/// UtcNow ticks when the player left; 0 means there is no absence to pay, and Start clears it
	/// after paying.
	/// </summary>
	public static long loadAbsenceFromTicks;

	/// <summary>
	/// True while the camera is in the low-angle photo view set by ToggleBokeh; taps on lots are
	/// ignored then.
	/// </summary>
	private bool bokeh;

	/// <summary>
	/// Editor automation statistics, shown in the dialog when an automated run fills the city.
	/// </summary>
	public static DateTime AUTOSTARTTIME;
	private static long lastAutoUpgrade;
	private static long AUTOInteractions;
	private static double AUTOLotCosts;

	/// <summary>
	/// Bounds for the camera's look point on the ground plane, taken from the minScroll and
	/// maxScroll scene markers; a missing marker leaves that bound at zero.
	/// </summary>
	public Vector3 minScroll, maxScroll;
	private GameObject scrollCenter;

	void Awake()
	{
		Debug.Log("CITY AWAKE!!!!");
		// Set before anything else so static helpers called during scene setup, such as the
		// shadowsDisabled setter, find this city.
		instance = this;
		_regionBankEarn = 0;
		// Sums keys "1" up to cityLvl, the current city included; for cityLvl 3 the keys "1", "2"
		// and "3" are added when present.
		for(int i = 0; i < Player.cityLvl; i++)
		{
			string k = ""+(i+1);
			if(Player.pastEarnRates.ContainsKey(k))
			{
				_regionBankEarn += Player.pastEarnRates[k];
			}
		}
		Debug.Log("_regionBankEarn: " + _regionBankEarn);
		TouchCamera.ClearVelocities();

		// A 10-second fixed timestep makes physics steps very rare; the city drives its own timing
		// from Update.
		Application.targetFrameRate = 30;
		Time.fixedDeltaTime = 10.0f; // Hopefully never need anymore fixed updates

		bool immDisabled = false;

		// A saved value of 1 keeps the game windowed; no key or any other value means full screen.
		if (PlayerPrefs.HasKey("immersiveDisabled"))
		{
			immDisabled = PlayerPrefs.GetInt("immersiveDisabled")==1;
		}
		Screen.fullScreen = !immDisabled;

		if (PlayerPrefs.HasKey("shadowsDisabled"))
		{
			// Goes through the setter, which can find the Sun light because instance is already
			// set.
			shadowsDisabled = PlayerPrefs.GetInt("shadowsDisabled")==1;
		}

		GameObject minScrollGO = GameObject.Find("minScroll");
		if(minScrollGO != null)
		{
			minScroll = minScrollGO.transform.position;
		}
		GameObject maxScrollGO = GameObject.Find("maxScroll");
		if(maxScrollGO != null)
		{
			maxScroll = maxScrollGO.transform.position;
		}
		Debug.Log("minScroll: " + minScroll);
		Debug.Log("maxScroll: " + maxScroll);
		// Scenery under "Objects Root" stops receiving shadows and is then statically batched,
		// which merges those meshes so they must not move afterwards.
		GameObject ObjectRoot = GameObject.Find("Objects Root");
		if (ObjectRoot)
		{
			foreach(MeshRenderer mr in ObjectRoot.GetComponentsInChildren<MeshRenderer>()){
				mr.receiveShadows = false;
			}
			StaticBatchingUtility.Combine(ObjectRoot);
		}

		// Index cityLvl-1 maps city 1 to entry 0.
		if (Player.cityLvl-1 < startCameraPos.Length){
			Camera.main.transform.position = startCameraPos[Player.cityLvl-1];
			Camera.main.orthographicSize = startCameraZoom[Player.cityLvl-1];
		}

	}

	/// <summary>
	/// Gives each normal lot of size lSize a residential, service or business zone and the matching
	/// mesh. Perlin noise over the lots' normalized positions picks business or residential, with
	/// each zone limited to a third of the lots; a lot whose preferred zone is used up falls back
	/// to service, then business, then residential, and gets a random type once all quotas are
	/// spent.
	/// </summary>
	public void SetZones(int lSize)
	{
		Debug.Log("SetZones!, lots: " + lots.Length);
		// Meshes are loaded from Resources on each call and their shared meshes are assigned
		// below.
		MeshFilter busSmallMesh = ((GameObject)Resources.Load("Models/lot-bus-32")).GetComponentInChildren<MeshFilter>();
		MeshFilter busLargeMesh = ((GameObject)Resources.Load("Models/lot-bus-64")).GetComponentInChildren<MeshFilter>();
		MeshFilter resSmallMesh = ((GameObject)Resources.Load("Models/lot-res-32")).GetComponentInChildren<MeshFilter>();
		MeshFilter resLargeMesh = ((GameObject)Resources.Load("Models/lot-res-64")).GetComponentInChildren<MeshFilter>();
		MeshFilter servSmallMesh = ((GameObject)Resources.Load("Models/lot-serv-32")).GetComponentInChildren<MeshFilter>();
		MeshFilter servLargeMesh = ((GameObject)Resources.Load("Models/lot-serv-64")).GetComponentInChildren<MeshFilter>();
		// The bounds start at the origin, not at the first lot, so the box always includes zero:
		// lots spread over x 100 to 300 give minPos.x 0 and a width of 300.
		Vector3 minPos = Vector3.zero;
		Vector3 maxPos = Vector3.zero;
		List<Lot> normalLots = new List<Lot>(lots.Length);
		for(int i = 0; i < lots.Length; i++)
		{
			if (!lots[i].IsSpecial() && lots[i].lotSize == lSize)
			{
				lots[i].type = ZoneType.None;
				normalLots.Add(lots[i]);
				Vector3 pos = lots[i].transform.position;
				if (pos.x < minPos.x)
				{
					minPos.x = pos.x;
				}
				if (pos.z < minPos.z)
				{
					minPos.z = pos.z;
				}
				if (pos.x > maxPos.x)
				{
					maxPos.x = pos.x;
				}
				if (pos.z > maxPos.z)
				{
					maxPos.z = pos.z;
				}
			}
		}
		Debug.Log("Normal Lots (size" + lSize + "): " + normalLots.Count);
		int groupCount = 3;
		// Integer division: 10 lots give 3 per zone, and the tenth lot reaches the random branch.
		int groupSize = normalLots.Count / groupCount;
		Debug.Log("Group Size: " + groupSize);
		Dictionary<ZoneType, int> remaining = new Dictionary<ZoneType, int>();
		remaining[ZoneType.Residential] = groupSize;
		remaining[ZoneType.Service] = groupSize;
		remaining[ZoneType.Business] = groupSize;
		// The seed depends only on completions and city level, so the same city on the same
		// completion count always gets the same layout; with 2 completions in city 3 the seed is 2
		// * 3 + 3 = 9.
		float seed = Player.completions * Player.cityLvl + Player.cityLvl;
		float width = maxPos.x - minPos.x;
		float depth = maxPos.z - minPos.z;
		RXRandom.Seed((int)seed);
		for(int i = 0; i < normalLots.Count; i++)
		{
			Lot curLot = normalLots[i];
			// Positions are scaled to 0 to 1 across the bounds and then multiplied by cityLvl, so
			// higher cities sample a longer stretch of noise and get smaller zone patches.
			float noiseX = (curLot.transform.position.x - minPos.x) / width * Player.cityLvl;
			float noiseZ = (curLot.transform.position.z - minPos.z) / depth * Player.cityLvl;
			float noise = Mathf.PerlinNoise(seed + noiseX, seed + noiseZ);
			// Service is never preferred, so service lots only come from the fallback chain once a
			// preferred quota runs out.
			ZoneType preferred = noise < 0.5f ? ZoneType.Business : ZoneType.Residential;
			Debug.Log("Assigning zone for " + curLot.name);
			if (remaining[preferred] > 0)
			{
				curLot.type = preferred;
				remaining[preferred]--;
				Debug.Log("Setting preferred zone: " + preferred + ", remaining: " + remaining[preferred]);
			}else
			{
				Debug.Log("Unavailable preferred zone: " + preferred + ", remaining: " + remaining[preferred]);
				if (remaining[ZoneType.Service] > 0)
				{
					curLot.type = ZoneType.Service;
					remaining[ZoneType.Service]--;
					Debug.Log("Setting alternate zone: " + ZoneType.Service + ", remaining: " + remaining[ZoneType.Service]);
				}else if (remaining[ZoneType.Business] > 0)
				{
					curLot.type = ZoneType.Business;
					remaining[ZoneType.Business]--;
					Debug.Log("Setting alternate zone: " + ZoneType.Business + ", remaining: " + remaining[ZoneType.Business]);
				}else if (remaining[ZoneType.Residential] > 0)
				{
					curLot.type = ZoneType.Residential;
					remaining[ZoneType.Residential]--;
					Debug.Log("Setting alternate zone: " + ZoneType.Residential + ", remaining: " + remaining[ZoneType.Residential]);
				}else
				{
					curLot.type = Lot.RandomType();
					Debug.Log("Setting random zone: " + curLot.type + ", BusRemain: " + remaining[ZoneType.Business] + ", SerRemain: " + remaining[ZoneType.Service] + ", ResRemain: " + remaining[ZoneType.Residential]);
				}
			}
			if (curLot.type == ZoneType.Residential)
			{
				if (curLot.lotSize == 32)
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = resSmallMesh.sharedMesh;
				}else
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = resLargeMesh.sharedMesh;
				}
			}else if (curLot.type == ZoneType.Service)
			{
				if (curLot.lotSize == 32)
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = servSmallMesh.sharedMesh;
				}else
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = servLargeMesh.sharedMesh;
				}
			}else if (curLot.type == ZoneType.Business)
			{
				if (curLot.lotSize == 32)
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = busSmallMesh.sharedMesh;
				}else
				{
					curLot.GetComponentInChildren<MeshFilter>().mesh = busLargeMesh.sharedMesh;
				}
			}
		}
		// Puts RXRandom back on a random seed so later random calls do not repeat the fixed zoning
		// sequence.
		RXRandom.RandomizeSeed();
	}

	public static void HandleUrl(string url)
	{
		string[] urlParts = url.Split(new string[]{"://"}, StringSplitOptions.RemoveEmptyEntries);
		if (urlParts.Length != 2)
		{
			return;
		}
		string[] pathParts = urlParts[1].Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < pathParts.Length; i++)
		{
			if (pathParts[i].ToLower().Equals("register") && i + 1 < pathParts.Length)
			{
				string code = pathParts[i + 1];
				if (code.Length > 0)
				{
					NBSync.registerCode(code, CloudMenu.StaticHandleCodeResponse);
				}
			}
		}
	}

	/// <summary>
	/// Order matters here: lots are enumerated before the population limit is set, saved levels are
	/// loaded before demand and build cost are computed from them, and the absence is paid after
	/// loading so earnings use the restored lots.
	/// </summary>
	void Start() {
		instance = this;

		EventSystem.current.pixelDragThreshold = 10;

		touchStart = new Dictionary<int, Vector3>();

		Debug.Log("minDrag: " + minDrag);

		carSpawns = GameObject.FindGameObjectsWithTag("carspawn");
		carContainer = GameObject.Find("cars");
		// Clearing the cached road points makes cars rebuild them from this city's roads the next
		// time Car.CheckPoints runs.
		Car.turnPoints = null;
		Car.nextPointCache = null;
		roadCars = new List<GameObject>();
		airPlanes = new List<GameObject>();
		boats = new List<GameObject>();
		GameObject[] lotGOs = GameObject.FindGameObjectsWithTag("lot");
		lots = new Lot[lotGOs.Length];
		int smallLots = 0;
		int bigLots = 0;
		for(int i = 0; i < lotGOs.Length; i++){
			lots[i] = lotGOs[i].GetComponent<Lot>();
			// When several lots share a special type, the last one found becomes the city's lot of
			// that type.
			if (lots[i].type == ZoneType.Power)
			{
				powerLot = lots[i];
			}else if (lots[i].type == ZoneType.Bank)
			{
				bankLot = lots[i];
			}else if (lots[i].type == ZoneType.Airport)
			{
				airLot = lots[i];
			}else if (lots[i].type == ZoneType.Port)
			{
				boatLot = lots[i];
			}
			// Only normal lots count toward the population cap; special lots never add population.
			if (!lots[i].IsSpecial())
			{
				if (lots[i].lotSize>32){
					bigLots++;
				}else
				{
					smallLots++;
				}
			}
		}
        // Replaces the placeholder cap with the real one: 10 small and 3 large lots give 10 * 1000
        // + 3 * 4000 = 22000.
        popLimits[Player.cityLvl - 1] = bigLots*popPerLargeLot+smallLots*popPerSmallLot;
		MissionDefs.FindCurMission(null);

		if(loadLots != null)
		{
			LoadLots(loadLots);
			loadLots = null;	
			// The HUD is refreshed after LoadLots because that is when the owned-lot counts behind
			// the population are restored.
			Hud.instance.UpdatePop();
		}
		if(loadAbsenceFromTicks != 0)
		{
			HandleAbsence(loadAbsenceFromTicks);
			loadAbsenceFromTicks = 0;
		}
		CalculateZoneDemands();
		
		RefreshBuildCost();

		NBSoundManager.Init();
		if(!NBSoundManager.isMusicMuted)
		{
			NBSoundManager.PlayMusicTrack(RXRandom.Range(0, NBSoundManager._numTracks));
		}
		dirLight = GameObject.Find("Sun").GetComponent<Light>();
		NBNotificationManager.Init();
		NBAdManager.Init ();
		URLScheme.SetCallback (HandleUrl);
		NBSocial.Init (HandleSocialAuth);

		// Marks when the session began; AwakeTickTime measures from here and resume resets it.
		_awakeTime = DateTime.Now.Ticks;

		// Shows the keys hint only for a player from city 5 on who has never had or spent a key.
		if (Player.keys == 0 && Player.keysSpent == 0 && Player.cityLvl >= 5){
			Hud.instance.SetKeysAttract(true);
		}
	}


	/// <summary>
	/// On a successful sign-in, either checks whether the social account has a save (and hands it
	/// to Player.HandleHasSocialSave when it does) or just sends the social ID; a failed sign-in
	/// does nothing.
	/// </summary>
	public void HandleSocialAuth(bool success){
		if(success){
			if(NBSync.shouldCheckIfSocialSave()){
				NBSync.checkIfSocialHasSave(delegate(bool suc, string pID, string pSave) {
					if(suc)
					{
						Player.HandleHasSocialSave(pID, pSave);
					}else{
						NBSync.sendSocialIDIfNeeded();
					}
				});
			}else{
				NBSync.sendSocialIDIfNeeded();
			}
		}
	}


	/// <summary>
	/// Finishes every construction in progress by setting its time to now, then pays mins minutes
	/// of earnings at once; 5 minutes pays GetEarnings(300).
	/// </summary>
	public void ApplyFastForward(float mins){
		for(int lotIndex = 0; lotIndex < lots.Length; lotIndex++)
		{
			if(lots[lotIndex].isBuilding())
			{
				lots[lotIndex].constructTime = DateTime.Now;
			}
		}
		DoEarnings(mins*60);
	}



	/// <summary>
	/// City 1 gives no keys. Otherwise 1 key plus 2^c for each finished city c from 2 to cityLvl-1,
	/// plus 2^cityLvl scaled by how full the current city is (capped at 1), then the epic bonus,
	/// truncated. Example: city 3 at half its population cap gives 1 + 4 + round(8 * 0.5) = 9, and
	/// with EpicKeyBonus 0.5 it gives (int)13.5 = 13.
	/// </summary>
	public int KeysEarned(){
		if (Player.cityLvl == 1)
		{
			return 0;
		}
		int earned = 1;
		for(int currCity=2; currCity<Player.cityLvl; currCity++)
		{
			earned+= Mathf.RoundToInt(Mathf.Pow(2,currCity)*1);
		}
		float percEarnedForFinish = Mathf.Min(1, (float)(GetPopulation()/popLimits[Player.cityLvl-1]));
		earned+= Mathf.RoundToInt(Mathf.Pow(2,Player.cityLvl)*percEarnedForFinish*1);
        earned = (int)((double)earned * (1 + UpgradeDefs.GetVar(UpgradeVar.EpicKeyBonus)));
        return earned;
	}

	/// <summary>
	/// Eight cities per world: cities 1 to 8 are world 0 and cities 9 to 16 are world 1.
	/// </summary>
	public static int WorldNum()
	{
		return (Player.cityLvl - 1) / 8;
	}

	public static int WorldNumForCity(int city)
	{
		return (city - 1) / 8;
	}
	/// <summary>
	/// Worlds 0, 1 and 2 multiply prices by 1, 1000 and 1000000; any later world falls back to 1.
	/// </summary>
	public static double WorldCostMult()
	{
        switch (WorldNum())
        {
            case 0:
                return 1;
            case 1:
                return 1000;
            case 2:
                return 1000000;
            default:
                return 1;
        }
    }

	/// <summary>
	/// Expects Player.cityLvl to already name the next city, since it loads the prefab
	/// "Prefabs/city" plus that number. Path caches and vehicle counts are reset first because they
	/// are static and would otherwise carry over; the old city is destroyed immediately so the new
	/// prefab's Awake becomes the only instance.
	/// </summary>
	public void Advance(){
		Car.turnPoints = null;
		Car.nextPointCache = null;
		Boat.turnPoints = null;
		carsUnlocked = 0;
		planesUnlocked = 0;
		boatsUnlocked = 0;
		bankEarn = double.MinValue;
		DestroyImmediate(instance.gameObject);
		Debug.Log("instantiate city: Prefabs/city"+Player.cityLvl);
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/city"+Player.cityLvl));
		Resources.UnloadUnusedAssets();
		Hud.instance.ClearMenuCache();
		Hud.instance.UpdatePop();
		Player.Save();
		// Achievements exist for reaching cities 3 to 8 only.
		switch (Player.cityLvl)
		{
			case 3:
			NBSocial.SubmitAchievement(NBSocial.Ach_City3, 100);break;
			case 4:
			NBSocial.SubmitAchievement(NBSocial.Ach_City4, 100);break;
			case 5:
			NBSocial.SubmitAchievement(NBSocial.Ach_City5, 100);break;
			case 6:
			NBSocial.SubmitAchievement(NBSocial.Ach_City6, 100);break;
			case 7:
			NBSocial.SubmitAchievement(NBSocial.Ach_City7, 100);break;
			case 8:
			NBSocial.SubmitAchievement(NBSocial.Ach_City8, 100);break;
		}

		NBNotificationManager.Register();
		// Each city starts its own tutorial step, offset from TutorialFocus.LastTutStep by the
		// city number.
		Player.tutStep = TutorialFocus.LastTutStep+Player.cityLvl;
		Hud.ShowCurrentTutStep();
	}

	public bool IsBokeh(){
		return bokeh;
	}

	/// <summary>
	/// Switches between the normal 30-degree camera pitch and a 15-degree photo pitch. The point
	/// being looked at is captured before rotating and recentred afterwards, so the view stays on
	/// the same ground spot; the HUD is hidden while the photo view is on.
	/// </summary>
	public void ToggleBokeh(){
		bokeh = !bokeh;
		Vector3 lookCenter = TouchCamera.LookingAtXZ();
		Quaternion camRotation = new Quaternion();
		if(bokeh){
			camRotation.eulerAngles = new Vector3(15f, 45f, 0f);
			MonoBehaviour[] effects = Camera.main.gameObject.GetComponentInChildren<VignetteAndChromaticAberration>().gameObject.GetComponents<MonoBehaviour>();
			if(effects != null){
				foreach(MonoBehaviour effect in effects){
					Debug.Log(effect.GetType());
					// TiltShift is switched only on screens narrower than 1500 pixels and is found
					// by its full type name.
					if(Screen.width < 1500 && effect.GetType().ToString() == "UnityStandardAssets.ImageEffects.TiltShift"){
						effect.enabled = true;
					}
				}
			}
			Hud.instance.gameObject.SetActive(false);
		}else{
			camRotation.eulerAngles = new Vector3(30f, 45f, 0f);
			MonoBehaviour[] effects = Camera.main.gameObject.GetComponentInChildren<VignetteAndChromaticAberration>().gameObject.GetComponents<MonoBehaviour>();
			if(effects != null){
				foreach(MonoBehaviour effect in effects){
					Debug.Log(effect.GetType());
					if(Screen.width < 1500 && effect.GetType().ToString() == "UnityStandardAssets.ImageEffects.TiltShift"){
						effect.enabled = false;
					}
				}
			}
			Hud.instance.gameObject.SetActive(true);
			Hud.instance.HideButtons(false);
		}
		BokehCanvas.ShowBokeh(bokeh);
		Camera.main.transform.rotation = camRotation;
		TouchCamera.CenterOn(lookCenter);
	}

	/// <summary>
	/// A blocked prompt never returns. On the first run or after a version change, the prompt is
	/// scheduled 172800000 milliseconds (48 hours) ahead; once due it is shown and rr_time is set
	/// to long.MaxValue, so it only comes back after the next version change resets the schedule.
	/// </summary>
	public static void CheckReviewRequest()
	{
		if (PlayerPrefs.HasKey("rr_block"))
		{
			return;
		}
		string revDateVer = string.Empty;
		if (PlayerPrefs.HasKey("rr_ver"))
		{
			revDateVer = PlayerPrefs.GetString("rr_ver");
		}
		long revTimeTicks = 0;
		if (PlayerPrefs.HasKey("rr_time"))
		{
			revTimeTicks = long.Parse(PlayerPrefs.GetString("rr_time"));
		}

		if(revTimeTicks == 0 || revDateVer != AppUtil.VersionString())
		{
			// Ticks are 100 nanoseconds, so multiplying the milliseconds by 10000 converts them to
			// ticks.
			revTimeTicks = System.DateTime.UtcNow.Ticks + 172800000L*10000;
			PlayerPrefs.SetString("rr_ver", AppUtil.VersionString());
			PlayerPrefs.SetString("rr_time", ""+revTimeTicks);
		}
		if(System.DateTime.UtcNow.Ticks > revTimeTicks)
		{
			NavController.ShowDialog("享受数位都市吗？", "您愿意留下一点评测吗？这对于我们三人来说很重要！", "不谢谢", "当然！", ReviewRequestResponse);
			PlayerPrefs.SetString("rr_time", "9223372036854775807");
		}
	}

	/// <summary>
	/// Button 1 opens the store page on iPhone or Android and does nothing on other platforms; any
	/// other button sets rr_block so the prompt is never shown again.
	/// </summary>
	public static void ReviewRequestResponse(int buttonIndex, DlgStub dlg){
		if(buttonIndex == 1)
		{
			//open the reviews
			string url = null;
			switch (Application.platform) {
				case RuntimePlatform.IPhonePlayer:
					url = "https://itunes.apple.com/us/app/bit-city/idYOUR_APP_ID?mt=8"; break;
				case RuntimePlatform.Android:
					url = "market://details?id=YOUR_PACKAGE_ID"; break;
			}
			if (url != null)
			{
				Application.OpenURL(url);
			}
		}else{
			PlayerPrefs.SetString("rr_block", "yes");
		}
	}

	/// <summary>
	/// Applies saved values to lots matched by object name: "l" level, "r" rotation, "z" zone, "f"
	/// building fab, "b" construction time and "h" historical flag. Typed values are only taken
	/// when their boxed type is long or double, so a value of another type leaves the lot's current
	/// value. Lots without an entry keep their scene settings.
	/// </summary>
	public void LoadLots(Dictionary<string, DSO > lotDatas)
	{
		// Owned counts restart from zero, but totalLotLvls is only added to here, so it relies on
		// starting from its default.
		smallLotsOwned = largeLotsOwned = 0;
		for(int lotIndex = 0; lotIndex < lots.Length; lotIndex++)
		{
			Lot curLot =  lots[lotIndex];

			if(lotDatas.ContainsKey(curLot.name))
			{
				DSO data = lotDatas[curLot.name];
				if (data != null)
				{
					if(data.ContainsKey("l"))
					{
						if (data["l"].GetType() == ((long)1).GetType())
						{
							curLot.lotLvl = (int)(long)(data["l"]);
						}
						// A normal lot counts toward totals whenever "l" is present, using the
						// lot's current level even if the saved value was not a long.
						if (!curLot.IsSpecial())
						{
							totalLotLvls+=curLot.rawLotLvl-1;
							if (curLot.rawLotLvl > 1)
							{
								if (curLot.lotSize > 32)
								{
									largeLotsOwned++;
								}else
								{
									smallLotsOwned++;
								}
							}
						}
					}
					if(data.ContainsKey("r") && data["r"].GetType() == ((double)1).GetType())
					{
						curLot.bRot = (float)(double)data["r"];
					}
					// The zone is applied before the fab so the power check below sees the loaded
					// type.
					if(data.ContainsKey("z") && data["z"].GetType() == ((long)1).GetType())
					{
						curLot.type = (ZoneType)(int)(long)(data["z"]);
					}
					if(data.ContainsKey("f"))
					{
						// The power lot is emptied first so its existing building is replaced, not
						// stacked.
						if (curLot.type == ZoneType.Power)
						{
							curLot.MakeEmpty();
						}
						curLot.SetBuilding(BuildingDefs.infoWithFab((string)data["f"]));
					}
					if(data.ContainsKey("b"))
					{
						if (data["b"].GetType() == ((long)1).GetType())
						{
							// Saved times are offsets from GameState.RefDateTicks; a saved time in
							// the future on a lot with a building is pulled back to now, so
							// loading finishes any construction in progress.
							curLot.constructTime = new DateTime((long)data["b"]+GameState.RefDateTicks);
						}
						if(curLot.constructTime > DateTime.Now && curLot.buildingInfo != null)
						{
							curLot.constructTime = DateTime.Now;
						}
					}
					if(data.ContainsKey("h"))
					{
						curLot.historical = (bool)data["h"];
					}
				}
			}
		}
	}


	/// <summary>
	/// Picks the lot whose CostToBuild is lowest and records its next level; with strict less-than,
	/// the first of several equally cheap lots wins.
	/// </summary>
	private void RefreshBuildCost()
	{
		double cost = double.MaxValue;
		for(int i = 0; i < lots.Length; i++)
		{
			if(lots[i].CostToBuild() < cost){
					cost = lots[i].CostToBuild();
					nextLotUpgradeLvl = lots[i].lotLvl+1;
				}
		}
		nextUpgradeCost = cost;
		nextUpgradeCost = 0;
	}

	void Update () {

		// In the editor the mouse stands in for a single touch with finger id 0.
		if(Application.isEditor){
			if (Input.GetMouseButtonDown(0))
			{
				touchStart[0] = Input.mousePosition;
				touchStartTime = DateTime.Now;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				touchEnd = Input.mousePosition;
				// A press counts as a tap only if it moved less than minDrag and ended above the
				// bottom HUD strip.
				if ((touchEnd-touchStart[0]).magnitude<minDrag && Input.mousePosition.y > Hud.BotHudHeight)
				{
					ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					HandleRayHits(Physics.RaycastAll(ray));
				}
			}
		}else {
			// Drops stale start positions once all fingers are lifted.
			if (Input.touchCount == 0 && touchStart.Count  > 0)
			{
				touchStart.Clear();
			}
			for(int i = 0; i < Input.touches.Length; i++)
			{
				Touch t = Input.touches[i];
				if (t.phase == TouchPhase.Began)
				{
					touchStart[t.fingerId] = t.position;
					touchStartTime = DateTime.Now;
				}
				else if (t.phase == TouchPhase.Ended)
				{
					touchEnd = t.position;
					if ((touchEnd-touchStart[t.fingerId]).magnitude<minDrag && t.position.y > Hud.BotHudHeight)
					{
						ray = Camera.main.ScreenPointToRay(t.position);
						HandleRayHits(Physics.RaycastAll(ray));
					}
				}
			}
		}
		// Infinite boost keeps time at 2x and boostLeft at its maximum, so it never runs out.
		if(Player.infinite){
			Time.timeScale = 2.0f;
			Player.boostLeft = double.MaxValue;
		}
		else if (Player.boostLeft > 0){
			Time.timeScale = AUTOMATE ? 100f : 2.0f;
			// Time.deltaTime is already scaled, so dividing by the scale charges real seconds: at
			// 2x a 0.033 s frame has deltaTime 0.067 and takes 0.033 off boostLeft.
			Player.boostLeft-=Time.deltaTime/(AUTOMATE ? 100f : 2.0f);
		}else{
			// A time scale above 1 here means a boost ran out this frame; the scale is set back to
			// 1 right after, so the expiry dialog is requested once.
			if(Time.timeScale > 1)
			{
				DoubleTimeExpired();
			}
			Time.timeScale = 1.0f;
		}
		// Scaled deltaTime makes a boost multiply income as well as animation speed.
		DoEarnings(Time.deltaTime);

		CheckCarSpawn();
		CheckPlaneSpawn();
		CheckBoatSpawn();

		// The automatic builder fires every (11 + ABuild11S) seconds divided by (1 +
		// BotSpeedMult), with elapsed real time scaled by the time scale. With ABuild11S 1 and
		// BotSpeedMult 0.5 the wait is 12 / 1.5 = 8 game seconds, or 4 real seconds at 2x.
		// lastABTime starts at 0, so the first check after start fires at once.
		if( UpgradeDefs.GetVar(UpgradeVar.ABuild11S) != 0){
			double elapsedTicks = (System.DateTime.Now.Ticks-lastABTime)*Time.timeScale;
			double timeToWait =(double)((long)(11+UpgradeDefs.GetVar(UpgradeVar.ABuild11S)) * System.TimeSpan.TicksPerSecond);

			timeToWait /= 1 + UpgradeDefs.GetVar(UpgradeVar.BotSpeedMult);
			Hud.instance.UpdateAutoBar((float)(elapsedTicks/timeToWait));
			if(elapsedTicks > timeToWait){
				lastABTime = System.DateTime.Now.Ticks;
				if(Hud.IsBuildEnabled()){
					DoBuildingUpgrade(false);
				}
			}
		}else{
			Hud.instance.UpdateAutoBar(0);
		}

		// Runs at most once per real second: the music track check and ad caching.
		if (System.DateTime.Now.Ticks - _lastMusicCheckTime >=System.TimeSpan.TicksPerSecond)
		{
			_lastMusicCheckTime = System.DateTime.Now.Ticks;
			NBSoundManager.CheckTrackComplete();
			NBAdManager.TryCache();
		}

		if (MissionDefs.CurMissionType() == MissionType.PopulationReached)
		{
			MissionDefs.SetProgress(GetPopulation());
		}else if (MissionDefs.CurMissionType() == MissionType.HaveNumCars){
			MissionDefs.SetProgress(carsUnlocked);
		}else if (MissionDefs.CurMissionType() == MissionType.HaveNumPlanes){
			MissionDefs.SetProgress(planesUnlocked);
		}else if (MissionDefs.CurMissionType() == MissionType.HaveNumBoats){
			MissionDefs.SetProgress(boatsUnlocked);
		}else if (MissionDefs.CurMissionType() == MissionType.BuildLvlPower){
			MissionDefs.SetProgress(powerLot.lotLvl);
		}
		// Unless the player turned shadows off, hard shadows are used only while zoomed in to an
		// orthographic size of 500 or less.
		if (dirLight != null && !_shadowsDisabled){
			dirLight.shadows = Camera.main.orthographicSize <= 500 ? LightShadows.Hard : LightShadows.None;
		}

		// Editor-only automation tries every purchase each frame, keeps a 300-second boost running
		// and collects every vehicle coin.
		if(Application.isEditor && AUTOMATE){
			AUTOTryBuyUpgrade();
			AUTOTryBuyLot();
			AUTOTryBuildLot();
			AUTOTryBuyCar();
			AUTOTryBuyPlane();
			AUTOTryBuyBoat();
			if(Player.boostLeft<=0)
				Player.boostLeft = 300;
			for(int c=0; c<instance.roadCars.Count; c++){
				if(instance.roadCars[c].GetComponent<Car>().HasCoin()){
					instance.roadCars[c].GetComponent<Car>().HandleTouch();
				}
			}
			for(int p=0; p<instance.airPlanes.Count; p++){
				if(instance.airPlanes[p].GetComponent<Airplane>().HasCoin()){
					instance.airPlanes[p].GetComponent<Airplane>().HandleTouch();
				}
			}
			for(int b=0; b<instance.boats.Count; b++){
				if(instance.boats[b].GetComponent<Boat>().HasCoin()){
					instance.boats[b].GetComponent<Boat>().HandleTouch();
				}
			}
			// An automated run ends when the population equals the cap exactly; the dialog reports
			// elapsed seconds, ten times that figure, total lot spending and the highest lot
			// level.
			if(GetPopulation()==City.popLimits[Player.cityLvl-1]){
				AUTOMATE = false;

				int maxLotLvl = 0;
				for(int lotIndex = 0; lotIndex < instance.lots.Length; lotIndex++)
				{
					if(instance.lots[lotIndex].lotLvl>maxLotLvl)
						maxLotLvl = instance.lots[lotIndex].lotLvl;
				}
				double seconds = ((System.DateTime.Now.Ticks-AUTOSTARTTIME.Ticks)/System.TimeSpan.TicksPerSecond);
				string alertMSg = "Sim Time: "+seconds.ToString("n0")+" ("+NBUtils.secondsToString((int)seconds)+")";
				alertMSg+= "\nRJE Time: "+(seconds*10).ToString("n0")+" ("+NBUtils.secondsToString((int)seconds*10)+")";
				alertMSg+= "\nLot Costs: "+Hud.PreSufStr(AUTOLotCosts)+Hud.NumSuffix(AUTOLotCosts);
				alertMSg+= "\nMax Lot Lvl: "+maxLotLvl;
				NBSoundManager.PlaySound("cheer");
				NavController.ShowDialog("城市"+Player.cityLvl+" 已完成", alertMSg, "", "继续");
			}
		}

		// Outside the PrettyCity view the look point is clamped into the scroll box, and the
		// camera is only moved when clamping changed it.
		if(!PrettyCity.IsActive())
		{
			Vector3 lookCenter = TouchCamera.LookingAtXZ ();
			Vector3 adjCenter = new Vector3(lookCenter.x, lookCenter.y, lookCenter.z);
			adjCenter.x = Mathf.Clamp(adjCenter.x, minScroll.x, maxScroll.x);
			adjCenter.z = Mathf.Clamp(adjCenter.z, minScroll.z, maxScroll.z);
			if(adjCenter != lookCenter)
			{
				TouchCamera.CenterOn(adjCenter);
			}
		}

	}

	/// <summary>
	/// Not shown over another dialog. The restart button label is left empty while a menu is open.
	/// </summary>
	private void DoubleTimeExpired()
	{
		if(NavController.IsShowingDialog())
		{
			return;
		}
		string btnPrompt = Hud.instance.showingMenu == null ? "重新开始" : string.Empty;
		NavController.ShowDialog("双倍加速到期！", "随时访问加成菜单重新开始！",
			btnPrompt, "继续", HandleDoubleTimeExpiredDialog);
	}

	/// <summary>
	/// Button 0 opens the boost menu and, if it opened, starts double time from it.
	/// </summary>
	private void HandleDoubleTimeExpiredDialog(int buttonIndex, DlgStub dlg){
		if(buttonIndex != 0)
		{
			return;
		}
		Hud.ShowBoostMenu();
		if(Hud.instance.showingMenu != null)
		{
			BoostMenu boostMenu = Hud.instance.showingMenu.GetComponent<BoostMenu>();
			if(boostMenu != null)
			{
				boostMenu.DoubleTimeTapped();
			}
		}
	}
	/// <summary>
	/// Lots whose construction time is still in the future are counted as under construction.
	/// </summary>
	public int constructionCount(){
		int result =0;
		DateTime now = System.DateTime.Now;
		for(int i = 0; i < lots.Length; i++)
		{
			if(lots[i].constructTime > now)
			{
				result+= 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Population the power lot supports: (5 * L^2 + 5) * 1000, so level 1 gives 10000 and level 3
	/// gives 50000. From level 16 on it returns population + 1, which the population can never
	/// exceed. Returns 0 without a city or power lot.
	/// </summary>
	private static double RawPowerPopLimit()
	{
		if (instance == null || instance.powerLot == null){
			return 0;
		}else{
			if (instance.powerLot.lotLvl >= 16)
			{
				return instance.GetPopulation()+1;
			}
        }
        return (5*instance.powerLot.lotLvl*instance.powerLot.lotLvl+5)*popPerSmallLot;
	}

	public static double PowerPopLimit()
	{
		return RawPowerPopLimit();
	}
	/// <summary>
	/// Level L gives L^1.5 * 200 lot levels, so level 4 gives 1600; from level 16 on it returns
	/// totalLotLvls + 1, which can never be reached.
	/// </summary>
	public static double PowerLotLimit ()
	{
		if(instance.powerLot==null){
			return 0;
		}else{
			if (instance.powerLot.lotLvl >= 16)
			{
				return instance.totalLotLvls+1;
			}
			return Mathf.Pow(instance.powerLot.lotLvl, 1.5f)*200; //arb hand picked
		}
	}

	/// <summary>
	/// Returns positive infinity for any level, so the power purchase branch in AUTOTryBuildLot
	/// never passes and it goes to its build branch instead.
	/// </summary>
	public static double PowerUpgradePrice(int lvlAdj = 0)
	{
		return double.PositiveInfinity;
	}

	/// <summary>
	/// lvlAdjust lets callers preview earnings at another power level. Returns 0 without a power
	/// lot.
	/// </summary>
	public static double PowerEarningPerLot(int lvlAdjust = 0)
	{

		if(instance.powerLot == null){
			return 0;
		}
        int lvl = instance.powerLot.lotLvl+lvlAdjust;
		double income = (5*lvl+Mathf.Pow(lvl, 1.85f))*100;

		if (lvl==1)
		{
			//some minor bonuses for super low level
			income = 10;
		}

        income *= 5;
        // The value used is level * 50 per owned lot: level 3 with 10 owned lots gives 1500,
        // before the two power multipliers.
        income = lvl * 50 * (instance.smallLotsOwned + instance.largeLotsOwned);

        return income * (1 + UpgradeDefs.GetVar(UpgradeVar.PowerLotMult))
            * (1+UpgradeDefs.GetVar(UpgradeVar.EpicPowerLotMult));
	}

    /// <summary>
    /// Multiplies by the owned-lot count a second time: 2 seconds at 1500 with 10 owned lots gives
    /// 30000.
    /// </summary>
    public static double PowerEarningForTime(double seconds)
    {
        return seconds *  PowerEarningPerLot(0) * (instance.smallLotsOwned+instance.largeLotsOwned);
    }

	/// <summary>
	/// Counts occupied normal lots as small units (a large lot counts 4), then sums (units + i +
	/// 1)^3.4 * 2000 for each unit the new lot takes. With nothing occupied a small lot costs 2000;
	/// with 2 units occupied it costs about 3^3.4 * 2000 = 83800, minus 15000 = 68800, before the
	/// world and epic multipliers.
	/// </summary>
	public static double LotPurchasePrice(Lot l)
	{
		int totalOccupiedSmall = 0;
		for(int lotInd = 0; lotInd < instance.lots.Length;lotInd++)
		{
			if (!instance.lots[lotInd].IsSpecial())
			{
				if(instance.lots[lotInd].isBuilding() || !instance.lots[lotInd].IsEmpty())
				{
					totalOccupiedSmall+=instance.lots[lotInd].lotSize <=32 ? 1 : 4;
				}
			}
		}

		double total = 0;
		for(int i = 0; i < (l.lotSize <= 32 ? 1 : 4); i++)
		{
			total +=Mathf.Pow(totalOccupiedSmall+i+1, 3.4f)*2000;
		}
		if (total>15000)
			total -= 15000;
		total *= WorldCostMult()*(1+UpgradeDefs.GetVar(UpgradeVar.EpicLotCostMult));
		return total;
    }

	/// <summary>
	/// Simulates buying empty normal lots of l's size one after another with the player's coins,
	/// each purchase raising the occupied units and so the next price. Stops at the first lot it
	/// cannot afford and returns "count" (int) and "cost" (double); both are 0 when even the first
	/// lot is too expensive.
	/// </summary>
	public static DSO AffordableLotsForSize(Lot l){
		DSO result = new DSO();
		result["count"] = 0;
		result["cost"] = 0.0;
		if(Player.coins < LotPurchasePrice(l)){
			return result;
		}
		int totalOccupiedSmall = 0;
		for(int lotInd = 0; lotInd < instance.lots.Length;lotInd++)
		{
			if (!instance.lots[lotInd].IsSpecial())
			{
				if(instance.lots[lotInd].isBuilding() || !instance.lots[lotInd].IsEmpty())
				{
					totalOccupiedSmall+=instance.lots[lotInd].lotSize <=32 ? 1 : 4;
				}
			}
		}
		int totalLots = 0;
		double costSum = 0;
		for(int lotInd = 0; lotInd < instance.lots.Length;lotInd++)
		{
			Lot curLot = instance.lots[lotInd];
			if(curLot.IsSpecial() || !curLot.IsEmpty() || curLot.isBuilding() || curLot.lotSize != l.lotSize){
				continue;
			}
			int slotSize = curLot.lotSize <= 32 ? 1 : 4;

			double total = 0;
			for(int i = 0; i < (l.lotSize <= 32 ? 1 : 4); i++)
			{
				total +=Mathf.Pow(totalOccupiedSmall+i+1, 3.4f)*2000;
			}
			if (total>15000)
				total -= 15000;
			total *= WorldCostMult()*(1+UpgradeDefs.GetVar(UpgradeVar.EpicLotCostMult));
			if (Player.coins >= costSum+total){
				totalOccupiedSmall += slotSize;
				costSum += total;
				totalLots++;
			}else{
				result["cost"] = costSum;
				result["count"] = totalLots;
				return result;
			}
		}
		result["cost"] = costSum;
		result["count"] = totalLots;
		return result;
	}


	/// <summary>
	/// Base share, in percent, of offline earnings paid on return.
	/// </summary>
	private static double RawBankPercentage(){
		return 10;
	}

	public static double RegionalBranchProfitRate()
	{
		return 0.01;
	}

	/// <summary>
	/// seconds * Player.earnRate * 0.01 * (1 + 0.002 * bank level); with an earn rate of 1000 and
	/// bank level 5, one second gives 1000 * 0.01 * 1.01 = 10.1. Needs a bank lot.
	/// </summary>
	public static double CurrentBranchProfit(double seconds)
	{
		return seconds*Player.earnRate*RegionalBranchProfitRate()*(1+(0.002*instance.bankLot.lotLvl));
	}

	/// <summary>
	/// EpicIEMult is added in percentage points here, not multiplied: 0.2 gives 10.2 percent.
	/// </summary>
	public static double BankPercentage()
	{
		return RawBankPercentage()+UpgradeDefs.GetVar(UpgradeVar.EpicIEMult);
	}

	/// <summary>
	/// Offline minutes the bank holds: 15 per bank level, so level 4 caps an absence at 60 minutes.
	/// </summary>
	private static int RawBankMinCap(){
		if (instance == null || instance.bankLot == null){
			return 0;
		}
		return 15*instance.bankLot.lotLvl;
	}

	public static int BankMinCap()
	{
		return (int)(RawBankMinCap()*(1+UpgradeDefs.GetVar(UpgradeVar.EpicBankCapMult)));
	}

	/// <summary>
	/// (10 * level)^4.5 computed in float; level 1 gives about 31623.
	/// </summary>
	private static double RawBankCapacity(int lvlAdj = 0)
	{

		if (instance == null || instance.bankLot == null){
			return 0;
		}
		return Mathf.Pow(  (float)(10*(instance.bankLot.lotLvl+lvlAdj)), 4.5f  );
	}

	public static double BankCapacity(int lvlAdj = 0)
	{
		return RawBankCapacity(lvlAdj)*(1+UpgradeDefs.GetVar(UpgradeVar.EpicBankCapMult));
	}

	/// <summary>
	/// 10^(4 + level / 2) times the world multiplier: level 2 costs 100000 in world 0.
	/// </summary>
	public static double BankUpgradePrice(int lvlAdj = 0)
	{
		return Mathf.Pow(10f,   4f +((float)instance.bankLot.lotLvl/2.0f)      )*WorldCostMult();
	}

	/// <summary>
	/// Counts owned normal lots (level above 1) in small units, turns each zone's count into a
	/// share of the total and maps each share to a demand category. With 20 units of which 2 are
	/// residential, the residential share is 0.1 and its category -2.
	/// </summary>
	public static void CalculateZoneDemands()
	{
		if (instance == null || instance.lots == null){
			return;
		}
		instance.demandBus= instance.demandRes= instance.demandServ = 0;
		float totalLots = 0;
		float totalRes = 0;
		float totalBus = 0;
		float totalServ = 0;
		float lotUnits = 0;
		for(int idx = 0; idx < instance.lots.Length; idx++)
		{
			Lot curLot = instance.lots[idx];
			if (curLot.IsSpecial() || curLot.rawLotLvl<=1)
			{
				continue;
			}
			lotUnits = 1;
			if (curLot.lotSize > 32)
			{
				lotUnits = 4;
			} 
			totalLots+=lotUnits;
			if (curLot.type==ZoneType.Residential)
			{
				totalRes+=lotUnits;
			}else if (curLot.type==ZoneType.Business)
			{
				totalBus+=lotUnits;
			}else if (curLot.type==ZoneType.Service)
			{
				totalServ+=lotUnits;
			}
		}
		if (totalBus == 0)
		{
			instance.percentBus = 0;
		}else
		{
			instance.percentBus = totalBus / totalLots;
		}
		if (totalRes == 0)
		{
			instance.percentRes = 0;
		}else
		{
			instance.percentRes = totalRes / totalLots;
		}
		if (totalServ == 0)
		{
			instance.percentServ = 0;
		}else
		{
			instance.percentServ = totalServ / totalLots;
		}
		instance.demandRes =  demandCatForPercentage(instance.percentRes, totalLots);
		instance.demandBus = demandCatForPercentage(instance.percentBus, totalLots);
		instance.demandServ = demandCatForPercentage(instance.percentServ, totalLots);
	}

	/// <summary>
	/// Fewer than 6 owned units gives 0 for every zone. Otherwise a share up to 0.14 gives -2, up
	/// to 0.28 gives -1, up to 0.38 gives 0, up to 0.62 gives 1 and anything above gives 2, so a
	/// scarce zone gets a negative category.
	/// </summary>
	private static int demandCatForPercentage(float p, float totalOwned){
		if (totalOwned < 6)
		{
			return 0;
		}
		if (p <= 0.14f){
			return -2;
		}else if (p <= 0.28f)
		{
			return -1;
		}else if (p <= 0.38f)
		{
			return 0;
		}else if (p <= 0.62f)
		{
			return 1;
		}else if (p > 0.62f)
		{
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Any category outside -2 to 2 gives "UNAVAIL".
	/// </summary>
	public static string DemandStringForZone(ZoneType z){
		switch (DemandCatForZone(z)) {
			case -2:
			return "很高";
		case -1:
			return "高";
		case 0:
			return "一般";
		case 1:
			return "低";
		case 2:
			return "很低";
		}
		return "UNAVAIL";
	}

	/// <summary>
	/// Category 0 and anything unmatched get the grey colour.
	/// </summary>
	public static string DemandColorForZone(ZoneType z){
		switch (DemandCatForZone(z)) {
			case -2:
			return "#32d400";
		case -1:
			return "#81af14";
		case 1:
			return "#c67516";
		case 2:
			return "#bf3915";
		}
		return "#666666";
	}

	/// <summary>
	/// Only business, residential and service have demand; every other zone reports 0.
	/// </summary>
	public static int DemandCatForZone(ZoneType z){
		switch (z) {
			case ZoneType.Business:
				return instance.demandBus;
			case ZoneType.Residential:
				return instance.demandRes;
			case ZoneType.Service:
				return instance.demandServ;
		}
		return 0;
	}

	/// <summary>
	/// (20000 + 1500^(1 + 0.17 * index)) * 0.62 with the epic and world multipliers; the first car
	/// costs (20000 + 1500) * 0.62 = 13330 in world 0.
	/// </summary>
	public static  double CarCost(int carIndex){
		return (20000+Mathf.Pow(1500f,1f+0.17f*carIndex))*(0.62*(1+UpgradeDefs.GetVar(UpgradeVar.EpicCarCostMult)))*WorldCostMult();
	}

	/// <summary>
	/// 0.8 * 740^(3 + 0.5 * index); the first boat costs 0.8 * 405224000 = 324179200 before
	/// multipliers.
	/// </summary>
	public static  double BoatCost(int boatIndex){
		return 0.8*Mathf.Pow(740f,1f+0.5f*boatIndex+2f)*WorldCostMult()*(1+UpgradeDefs.GetVar(UpgradeVar.EpicBoatCostMult));
	}

	private void CheckCarSpawn(){
		// The car cap is the unlocked count times the city's place within its world, so city 3
		// allows 3 cars per unlocked type and city 10 allows 2. A 1 in 10 draw per frame spaces
		// out spawns.
		if(roadCars.Count < carsUnlocked*(((Player.cityLvl-1)%8)+1) && RXRandom.Int() % 10 == 0){
			TrySpawnCar();
		}
	}

	private void CheckPlaneSpawn(){
		if(airPlanes.Count<planesUnlocked && RXRandom.Int() % 10 == 0){
			TrySpawnPlane();
		}
	}

	private void CheckBoatSpawn(){
		if(boats.Count<boatsUnlocked && RXRandom.Int() % 10 == 0){
			TrySpawnBoat();
		}
	}

	/// <summary>
	/// 755^(1 + 0.5 * (index + 2)); the first plane costs 755^2 = 570025 before multipliers.
	/// </summary>
	public static  double PlaneCost(int planeIndex){
		return Mathf.Pow(755f,1f+0.5f*(planeIndex+2))*WorldCostMult()*(1+UpgradeDefs.GetVar(UpgradeVar.EpicPlaneCostMult));
	}

	/// <summary>
	/// When affordable, recounts owned lots and standing special buildings, then upgrades the owned
	/// normal lot that is not under construction and has the oldest construction time, unless
	/// forceLot names another. A non-historical lot gets a new random building, rerolled up to 10
	/// times to differ from the current one; a historical lot keeps its building. instant builds at
	/// once, otherwise construction starts. Without an owned lot it returns, after a hint in city
	/// 1. The power check at the end runs on both the affordable and unaffordable paths, but not
	/// after that early return.
	/// </summary>
	public void DoBuildingUpgrade(bool playSound = true, Lot forceLot = null, bool instant = false){
		if (Player.coins >= nextUpgradeCost) {
			long earliestConTime = long.MaxValue;
			Lot earliestLot = null;
			smallLotsOwned = largeLotsOwned = 0;
			builtUnlockedBuildings.Clear();
			for(int i = 0; i < lots.Length; i++)
			{
				if (!lots[i].IsSpecial() && lots[i].rawLotLvl>1){
					if (lots[i].lotSize > 32)
					{
						largeLotsOwned++;
					}else
					{
						smallLotsOwned++;
					}
				}
				if (!lots[i].IsSpecial() && lots[i].rawLotLvl > 1){
					string curFab = null;
					if(lots[i].isBuilding()){
						curFab = (string)lots[i].toBuildInfo()["fab"];
					}else if(lots[i].buildingInfo != null )
					{
						curFab = (string)lots[i].buildingInfo["fab"];
					}
					if(curFab != null && Player.buildings.ContainsKey(curFab))
					{
						builtUnlockedBuildings[curFab] = true;
					}
				}
				// The oldest construction time picks the lot that has waited longest, so repeated
				// upgrades cycle through all owned lots.
				if (!lots[i].IsSpecial() && lots[i].rawLotLvl > 1 && !lots[i].isBuilding() && lots[i].constructTime.Ticks < earliestConTime){
					earliestConTime = lots[i].constructTime.Ticks;
					earliestLot = lots[i];
				}
			}
			if (earliestLot == null)
			{
				if(Player.cityLvl==1)
				{
					Debug.Log("TotalLotLvls: "+totalLotLvls);
					NavController.ShowDialog("购买土地", "点击购买土地开始建造建筑。", "", "继续");
				}
				return;
			}
			Lot lotToBuild = earliestLot;
			if (forceLot != null)
			{
				lotToBuild = forceLot;
			}

			DSO newInfo = lotToBuild .buildingInfo;
			if (!lotToBuild.historical){
				newInfo = BuildingDefs.randInfo(lotToBuild.lotSize, lotToBuild.type, lotToBuild.lotLvl, builtUnlockedBuildings);

				int attemptCount = 10;
				if(!lotToBuild.IsEmpty()){
					while(attemptCount > 0 && newInfo["fab"].ToString() == lotToBuild.building.name){
						attemptCount--;
						newInfo = BuildingDefs.randInfo(lotToBuild.lotSize, lotToBuild.type, lotToBuild.lotLvl, builtUnlockedBuildings);
					}
				}
			}

			lotToBuild.lotLvl = lotToBuild.rawLotLvl+1;

			lotToBuild.MakeEmpty();
			if(instant){
				lotToBuild.SetBuilding(newInfo);
				lotToBuild.constructTime = DateTime.Now;
				// An instant build immediately recounts lots holding the mission's fab and sets
				// that count as progress.
				if(MissionDefs.CurMissionType()==MissionType.HaveNumFabs){
					string missionFab = (string)MissionDefs.CurrentMission()["fab"];
					if(missionFab==(string)newInfo["fab"]){
						int count = 0;
						for(int i = 0; i < instance.lots.Length; i++)
						{
							if(instance.lots[i].buildingInfo != null && (string)instance.lots[i].buildingInfo["fab"]==missionFab)
							{
								count+=1;
							}
						}
						MissionDefs.SetProgress(count);
					}
				}
			}else{
				lotToBuild.StartConstruction(newInfo);
			}
			// A lot holding a special building the player owns becomes historical, so later
			// upgrades keep that building.
			if (Player.buildings.ContainsKey((string)newInfo["fab"]))
			{
				lotToBuild.historical = true;
			}
			NBSocial.IncrementEvent(NBSocial.Evt_BuildingsConstructed, 1);
			totalLotLvls++;

			// BuildUpgradeMult sets the level to the raw level plus that amount, and totalLotLvls
			// grows by it on top of the 1 added above.
			if (UpgradeDefs.GetVar(UpgradeVar.BuildUpgradeMult)>0){
				int plusLevel = (int)UpgradeDefs.GetVar(UpgradeVar.BuildUpgradeMult);
				lotToBuild.lotLvl = lotToBuild.rawLotLvl+plusLevel;
				totalLotLvls+=plusLevel;
			}
			Player.coins -= nextUpgradeCost;
			nextUpgradeCost = 0;

			if (playSound)
			{
				NBSoundManager.PlaySound("建筑");
			}

			if (MissionDefs.CurMissionType() == MissionType.BuildingsConstructed){
				MissionDefs.AddProgress(1);
			}else if(MissionDefs.CurMissionType()==MissionType.BuildLvlLot && MissionDefs.curMissionProg < lotToBuild.lotLvl)
			{
				MissionDefs.SetProgress(lotToBuild.lotLvl);
			}

			if (playSound)
			{
				// Only sound-playing upgrades save, and at most once every 10 seconds.
				if(DateTime.Now.Ticks-Player.LastSaveTicks>System.TimeSpan.TicksPerSecond*10){
					Player.Save();
				}
			}
			// In city 1, right after the tutorial, with no boost or keys, a double-time demo is
			// offered once just two empty normal lots remain.
			if(Player.boostLeft == 0 && Player.keys == 0 && Player.cityLvl == 1 && Player.tutStep == -1)
			{
				int numEmpty = 0;
				for(int i = 0; i < lots.Length; i++)
				{
					if(!lots[i].IsSpecial() && lots[i].IsEmpty()){
						numEmpty += 1;
					}
				}
				if(numEmpty == 2){
					NavController.ShowDialog("双倍加速演示", "双倍加速可以通过访问绿色<b>加速</b>菜单获取。这是一个演示！", "", "双倍加速", HandleDoubleTimeDemoDlg);
				}
			}
		}
		// When population outgrows the power limit, the power lot goes up one level with a
		// building chosen by the level key 1000 * WorldNum() + level + 1, and stays unchanged if
		// no such building exists.
		if (instance.GetPopulation() > PowerPopLimit()){
			DSO newInfo = BuildingDefs.randInfo(instance.powerLot.lotSize, instance.powerLot.type, 1000*WorldNum()+instance.powerLot.lotLvl+1, null);
			Debug.Log("newInfo: "+(newInfo != null ? newInfo["fab"] : null));
			if(newInfo!=null){
				instance.powerLot.lotLvl+=1;
				instance.powerLot.MakeEmpty();
				instance.powerLot.SetBuilding(newInfo);
			}
		}
	}

	/// <summary>
	/// Any button grants a full double-time boost of dtDuration minutes, stored in seconds.
	/// </summary>
	public void HandleDoubleTimeDemoDlg(int btnIndex, DlgStub dlg){
		Player.boostLeft = BoostMenu.dtDuration*60;
	}

	public long GetLastEarnTime(){
		return lastEarningsTime;
	}

	public int NormalLotCount(){
		int count = 0;
		for(int i = 0; i < lots.Length; i++)
		{
			if (!lots[i].IsSpecial())
				count+=1;
		}
		return count;
	}

	public double NextUpgradeCost(){
		return nextUpgradeCost;
	}

	public int NextLotUpgradeLvl(){
		return nextLotUpgradeLvl;
	}
    /// <summary>
    /// Adds lot earnings, flat per-vehicle, population and power-level amounts and power-lot
    /// earnings, then 1 percent per key held or spent: 1000 with 5 keys becomes 1050. Regional and
    /// current branch profit are added after that bonus, so keys do not scale them.
    /// </summary>
    private double GetEarnings(float seconds){
		double total = 0;

		for(int i = 0; i < lots.Length; i++)
		{
			total+=lots[i].EarningsForSeconds(seconds);
		}
		total+= carsUnlocked*UpgradeDefs.GetVar(UpgradeVar.CarEarnAmt)*seconds*(1+UpgradeDefs.GetVar(UpgradeVar.CarEarnMult))*(1+UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult));
		total+= planesUnlocked*UpgradeDefs.GetVar(UpgradeVar.PlaneEarnAmt)*seconds*(1+UpgradeDefs.GetVar(UpgradeVar.PlaneEarnMult)) *(1+UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult));
		total+= boatsUnlocked*UpgradeDefs.GetVar(UpgradeVar.BoatEarnAmt)*seconds*(1+UpgradeDefs.GetVar(UpgradeVar.BoatEarnMult))*(1+UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult));
		total+= GetPopulation()*UpgradeDefs.GetVar(UpgradeVar.PopEarnAmt)*seconds;
		if (powerLot != null)
		{
			total+= powerLot.lotLvl*UpgradeDefs.GetVar(UpgradeVar.PowerEarnAmt)*seconds;
			total+= PowerEarningForTime(seconds);
		}
		total+=total*(Player.keysSpent+Player.keys)/100;

		total += seconds * _regionBankEarn * RegionalBranchProfitRate();
		
		return total + CurrentBranchProfit(seconds);
	}

	/// <summary>
	/// 1000 per owned small lot and 4000 per owned large lot: 3 small and 1 large give 7000.
	/// </summary>
	public double GetPopulation(){
		return (smallLotsOwned*popPerSmallLot)+(largeLotsOwned*popPerLargeLot);
        
	}

	/// <summary>
	/// One unit per 10000 coins, rounded down: 25000 gives 2.
	/// </summary>
	public double PopGrowth(double awayEarning){
		return Mathf.Floor((float)awayEarning/10000f);
	}

	/// <summary>
	/// Negative coins are reset to zero before paying. The earn rate is stored per second for
	/// CurrentBranchProfit and the HUD, and an active investment gets InvestRate of each payout.
	/// </summary>
	private void DoEarnings(float seconds){
		if (Player.coins < 0)
		{
			Player.coins = 0;
		}
		double earn = GetEarnings(seconds);

        Player.coins += earn;
		Player.earnRate = earn/seconds;
		totalEarn+= earn;
		if(bankEarn>0)
		{
			bankEarn+= earn*InvestRate;
		}

		lastEarningsTime = System.DateTime.UtcNow.Ticks;

	}

	/// <summary>
	/// Ignores taps while a dialog or menu is open or within 5000000 ticks (half a second) of a HUD
	/// toggle. Among the hits, road markers are skipped, the first plane, car or boat carrying a
	/// coin wins at once, and otherwise the last lot hit is used; with neither, the first hit stays
	/// the target. Lots only react outside the photo view and when no plane or car was hit.
	/// </summary>
	private void HandleRayHits(RaycastHit[] hits){
		if(hits.Length == 0 || NavController.IsShowingDialog() ||
		   Hud.instance.showingMenu != null || (DateTime.Now.Ticks-Hud.instance.lastToggleTicks)<(5000000))
		{
			return;
		}
		RaycastHit targetHit = hits[0];
		for(int i = 0; i < hits.Length; i++)
		{
			RaycastHit curHit = hits [i];
			if(curHit.transform.GetComponentInParent<CarPoint>()!=null){
				continue;
			}
			if(curHit.transform.GetComponentInParent<Airplane>()!=null && curHit.transform.GetComponentInParent<Airplane>().HasCoin()){
				targetHit = curHit;
				break;
			}
			if(curHit.transform.GetComponentInParent<Car>()!=null && curHit.transform.GetComponentInParent<Car>().HasCoin()){
				targetHit = curHit;
				break;
			}
			if(curHit.transform.GetComponentInParent<Boat>()!=null && curHit.transform.GetComponentInParent<Boat>().HasCoin()){
				targetHit = curHit;
				break;
			}
			if(curHit.transform.GetComponentInParent<Lot>()!=null){
				targetHit = curHit;
			}
		}
		Lot hitLot = targetHit.transform.GetComponentInParent<Lot>();
		Car hitCar = targetHit.transform.GetComponentInParent<Car>();
		Boat hitBoat = targetHit.transform.GetComponentInParent<Boat>();
		Airplane hitAir = targetHit.transform.GetComponentInParent<Airplane>();

		if(hitAir != null){
			hitAir.HandleTouch();
		}
		if(hitCar != null){
			hitCar.HandleTouch();
		}
		if(hitBoat != null){
			hitBoat.HandleTouch();
		}
		if(!bokeh && hitAir == null && hitCar == null && hitLot != null){
			hitLot.HandleTouch(touchStartTime);
		}

	}

	/// <summary>
	/// Starts at a random road turn point and gives up for this frame if any car is within 15
	/// units, leaving CheckCarSpawn to try again later. The car type index is the car count divided
	/// by the per-type copies allowed in this city, so copies fill in one type at a time. Every
	/// child goes on the "MoneyShot" layer.
	/// </summary>
	private void TrySpawnCar(){
		Car.CheckPoints ();
		GameObject targetCarPoint = Car.turnPoints[RXRandom.Range(0, Car.turnPoints.Length)];
		CarPoint cp = targetCarPoint.GetComponent<CarPoint> ();
		for(int carInd = 0; carInd < roadCars.Count; carInd++){
			GameObject curCar = roadCars[carInd];
			if((targetCarPoint.transform.position-curCar.transform.position).magnitude < 15){
				return;
			}
		}

		string carFab = (string)CarDefs.infos[roadCars.Count/(((Player.cityLvl-1)%8)+1)]["fab"];
		Quaternion spawnRotation = new Quaternion();
		spawnRotation.SetLookRotation (-cp.vectorFromDir(cp.GetTurn()), Vector3.up);
		GameObject instance = Instantiate(Resources.Load("Prefabs/"+carFab), targetCarPoint.transform.position,spawnRotation )  as GameObject;
		instance.transform.SetParent(carContainer.transform, true);
		instance.GetComponent<Car>().lastTurnPoint = targetCarPoint;

		Transform[] trans = instance.GetComponentsInChildren<Transform>( true );
		
		foreach( Transform t in trans ){
			t.gameObject.layer = LayerMask.NameToLayer( "MoneyShot" );
		}

		roadCars.Add(instance);
		
	}

	/// <summary>
	/// The plane type is the next index after those spawned; its fab and speed keys carry the world
	/// number, so world 1 reads "fab1" and "speed1".
	/// </summary>
	private void TrySpawnPlane(){
		string airPlaneFab = (string)PlaneDefs.infos[airPlanes.Count]["fab"+WorldNum()];
		float spd = (float)(double)PlaneDefs.infos[airPlanes.Count]["speed"+WorldNum()];
		GameObject instance = Instantiate(Resources.Load("Prefabs/"+airPlaneFab))  as GameObject;
		instance.GetComponent<Airplane>().SetSpeed(spd);
		instance.GetComponent<Airplane>().Respawn();

		instance.transform.SetParent(this.gameObject.transform, true);
		
		Transform[] trans = instance.GetComponentsInChildren<Transform>( true );
		foreach( Transform t in trans ){
			t.gameObject.layer = LayerMask.NameToLayer( "MoneyShot" );
		}
		airPlanes.Add(instance);
		
	}

	/// <summary>
	/// The start point is drawn with an upper bound of Length-2 on the boat turn points, and a
	/// spawn is skipped if any boat is within 300 units.
	/// </summary>
	private void TrySpawnBoat(){
		Boat.CheckPoints ();
		GameObject targetBoatPoint = Boat.turnPoints[RXRandom.Range(0, Boat.turnPoints.Length-2)];
		for(int boatInd = 0; boatInd < boats.Count; boatInd++){
			GameObject curBoat = boats[boatInd];
			if((targetBoatPoint.transform.position-curBoat.transform.position).magnitude < 300){
				return;
			}
		}
		string boatFab = (string)BoatDefs.infos[boats.Count]["fab"+WorldNum()];
		float spd  = (float)(double)BoatDefs.infos[boats.Count]["speed"+WorldNum()];
		GameObject instance = Instantiate(Resources.Load("Prefabs/"+boatFab))  as GameObject;
		instance.GetComponent<Boat>().SetSpeed(spd);
		instance.GetComponent<Boat>().Respawn(targetBoatPoint);
		
		instance.transform.SetParent(this.gameObject.transform, true);
		
		Transform[] trans = instance.GetComponentsInChildren<Transform>( true );
		
		foreach( Transform t in trans ){
			t.gameObject.layer = LayerMask.NameToLayer( "MoneyShot" );
		}
		
		boats.Add(instance);
		
	}

	/// <summary>
	/// On pause, notifications are rescheduled (bank full after BankMinCap minutes, matching the
	/// cap HandleAbsence uses, and a special-building gift after 7 days when one is available),
	/// then the game saves and pushes to the server. On resume the absence since the last earning
	/// is paid and the save is fetched if needed.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {


		Debug.Log("OnApplicationPause: "+pauseStatus);
		if(pauseStatus){
			NBNotificationManager.CancelAllNotifications();
			NBNotificationManager.ScheduleNotification(System.DateTime.UtcNow.AddSeconds(BankMinCap()*60), "银行已满！", "您的城市银行金库已满！", "城市改造王", 1);
			if (BuildingDefs.BuildingInfoList(true, false).Count > 0)
			{
				NBNotificationManager.ScheduleNotification(System.DateTime.UtcNow.AddDays(7), "特殊建筑礼物！", "你获得了一个新的特殊建筑！", "城市改造王", 1);
			}
			Player.Save();
			NBSync.pushToServer();
		}else{
			_awakeTime = DateTime.Now.Ticks;
			NBNotificationManager.CancelAllNotifications();
			HandleAbsence(lastEarningsTime);
			//update stats
			NBSync.getSaveIfNeeded();
			Resources.UnloadUnusedAssets();
		}
	}


	public static long AwakeTickTime(){
		if(instance == null)
		{
			return 0;
		}
		return DateTime.Now.Ticks-instance._awakeTime;
	}
	/// <summary>
	/// Whole seconds away, capped at the bank's minutes, are paid at BankPercentage percent of
	/// normal earnings: away 3 hours with bank level 4 gives 3600 seconds at 10 percent. Whole days
	/// away of 7 or more grant a random special building. A minute or more with a positive payout
	/// shows the collect dialog, which pays later; shorter absences pay at once. A new day of the
	/// year picks a new sale building.
	/// </summary>
	public void HandleAbsence(long leftTicks){

		// Integer tick division runs before the conversion to float, so both values are whole
		// units.
		float secsAway = ((System.DateTime.UtcNow.Ticks-leftTicks)/System.TimeSpan.TicksPerSecond);

		float dayAway = ((System.DateTime.UtcNow.Ticks-leftTicks)/System.TimeSpan.TicksPerDay);

		if (secsAway> BankMinCap()*60)
		{
			secsAway = BankMinCap()*60;
		}

		double awayCoins = GetEarnings(secsAway)*BankPercentage()/100.0;

		Debug.Log("secsAway = "+secsAway);
		Debug.Log("awayCoins = "+awayCoins);

		totalEarn += awayCoins;

		if (dayAway >= 7)
		{
			List<DSO> bldInfos = BuildingDefs.BuildingInfoList(true, false);
			if (bldInfos.Count > 0){
				DSO randInfo = bldInfos[RXRandom.Range(0, bldInfos.Count)];
				Player.buildings[(string)randInfo["fab"]] =  1;

				NavController.ShowDialog("", "Special Building Gift!\n<b>"+randInfo["name"]+"</b> 已解锁！",
					"", "继续", null, null, (string)randInfo["fab"]);
			}
		}

		if (secsAway >= 60 && awayCoins > 0){
			double bankishE = 0;
			string centerStr = string.Empty;
			if(bankishE > 1){
				centerStr = "\n<sprite=0>" + Hud.PreSufStr(bankishE)+Hud.NumSuffix(bankishE);
			}
			NavController.ShowDialog("欢迎回来！", "离开时你的城市获取了\n\n<size=+10><sprite=1><b>"+Hud.PreSufStr(awayCoins)+Hud.NumSuffix(awayCoins)+centerStr+"\n<size=-8><color=#777777>升级银行存储更多金钱！", "双倍收集！ <size=-8>(视频)", "收集", HandleAbsenceDialog, awayCoins);
		}else{
			Player.coins += awayCoins;

		}

		int lastSaleDay = -1;
		if(PlayerPrefs.HasKey("sbsaleday"))
		{
			lastSaleDay = PlayerPrefs.GetInt("sbsaleday");
		}
		if(lastSaleDay != System.DateTime.Now.DayOfYear){
			PlayerPrefs.SetInt("sbsaleday", System.DateTime.Now.DayOfYear);
			//clear sbsaleFab
			PlayerPrefs.DeleteKey("sbsalefab");

			List<DSO> bldInfos = BuildingDefs.BuildingInfoList(true, false);
			if (bldInfos.Count > 0){
				DSO randInfo = bldInfos[RXRandom.Range(0, bldInfos.Count)];
				PlayerPrefs.SetString("sbsalefab", (string)randInfo["fab"]);
			}
		}
	}
	/// <summary>
	/// Every button pays the away coins once; button 0 also plays an ad, and its completion pays
	/// the same amount again.
	/// </summary>
	public void HandleAbsenceDialog(int btnIndex, DlgStub dlg){
		awayVidCoins = 0;
		double awayCoins = (double)dlg.data;
		Debug.Log("HandleDlg, awayCoins: "+awayCoins);
		Player.coins += awayCoins;
		NBSoundManager.PlaySound("银行");
		if(btnIndex == 0)
		{
			awayVidCoins = awayCoins;
			NBAdManager.PlayAd(AbsenceDoubleVideoFinished);
		}else{
			TryPigReminder();
		}
		Player.Save();
	}
	public void AbsenceDoubleVideoFinished()
	{
		Player.coins+=awayVidCoins;
		awayVidCoins = 0;
		NBSoundManager.PlaySound("银行");
		TryPigReminder();
	}

	private void TryPigReminder(){
		TrySpecialBldSale();
	}
	private void HandlePigRemindDlg(int btnIndex, DlgStub dlg){
		if(btnIndex == 1)
		{
			Hud.ShowIAPShop();
		}
	}

	/// <summary>
	/// Needs a sale building picked by HandleAbsence and shows its offer at most once per day of
	/// the year.
	/// </summary>
	private void TrySpecialBldSale(){
		if(PlayerPrefs.HasKey("sbsalefab") == false){
			return;
		}
		if(PlayerPrefs.GetInt("sbsaleshownday", -1)!=System.DateTime.Now.DayOfYear){
			DSO bInfo = BuildingDefs.infoWithFab(PlayerPrefs.GetString("sbsalefab"));
			if(bInfo != null){
				PlayerPrefs.SetInt("sbsaleshownday", System.DateTime.Now.DayOfYear);
				NavController.ShowDialog("", "特殊建筑特卖！\n<b>"+bInfo["name"]+"</b> 只在今日享受25%折扣！",
					"继续", "查看", HandleSpecialBldSaleDlg, bInfo, (string)bInfo["fab"]);
			}
		}
	}
	private void HandleSpecialBldSaleDlg(int btnIndex, DlgStub dlg){
		if(btnIndex == 1)
		{
			//go to sale
			Hud.ShowBuildingShop(true, false, (DSO)dlg.data);
		}
	}

	/// <summary>
	/// Pays the amount carried by the dialog, puts the investment back to inactive and saves;
	/// button 0 then focuses the bank lot.
	/// </summary>
	public void HandleInvestmentProfitDialog(int btnIndex, DlgStub dlg){
		double coins = (double)dlg.data;
		Debug.Log("HandleInvestmentProfitDialog, giveCoins: "+coins);
		Player.coins += coins;

		bankEarn = double.MinValue;
		Player.Save();
		if(btnIndex == 0){
			Hud.ShowBuildingFocus(bankLot);
		}
	}

	/// <summary>
	/// Buys the first unowned normal lot (raw level 1) the player can afford, records its price and
	/// builds on it at once.
	/// </summary>
	private static void AUTOTryBuyLot(){
		Lot toBuy = null;
		for (int lotInd = 0; lotInd < instance.lots.Length; lotInd++)
		{
			Lot curLot = instance.lots[lotInd];
			if (!curLot.IsSpecial() && curLot.rawLotLvl == 1 && Player.coins >= LotPurchasePrice(curLot))
			{
				toBuy = curLot;
				break;
			}
		}

		if(toBuy != null && Player.coins >= LotPurchasePrice(toBuy)){
			AUTOLotCosts+=LotPurchasePrice(toBuy);
			Player.coins-=LotPurchasePrice(toBuy);
			toBuy.lotLvl+=1;
			instance.totalLotLvls+=1;
			instance.DoBuildingUpgrade(true, null, false);
			AUTOInteractions++;
		}
	}

	/// <summary>
	/// With the power price infinite this always takes the build branch, which starts another
	/// construction only while fewer than owned lots minus one are under construction: 5 owned lots
	/// allow up to 4.
	/// </summary>
	private static void AUTOTryBuildLot(){
		if (Player.coins > PowerUpgradePrice(0))
		{
			Lot powerLot = instance.powerLot;
			DSO newInfo = BuildingDefs.randInfo(powerLot.lotSize, powerLot.type, powerLot.lotLvl+1, null);
			if(newInfo!=null){
				Player.coins-=PowerUpgradePrice(0);
				powerLot.lotLvl+=1;
				powerLot.MakeEmpty();
				powerLot.SetBuilding(newInfo);
				AUTOInteractions++;
			}
		}else if(Hud.IsBuildEnabled()){
			if(instance.constructionCount()< (instance.smallLotsOwned+instance.largeLotsOwned - 1)){
				instance.DoBuildingUpgrade(true, null, false);
			}
		}
	}

	/// <summary>
	/// Items with "t" of 0 are skipped; otherwise "t" is the city an item needs and the pig amount
	/// it gives. Price is (bcp * RefAmt)^(1 + (count + 1) * eD): with bcp * RefAmt 100, eD 0.1 and
	/// none bought it is 100^1.1, about 158. At most one upgrade is bought per call.
	/// </summary>
	private static void AUTOTryBuyUpgrade(){
		lastAutoUpgrade = System.DateTime.Now.Ticks;
		for(int i = 0; i < UpgradeDefs.items.Count; i++)
		{
			DSO info = UpgradeDefs .items[i];
			if(info.ContainsKey("t") && (int)info["t"]==0){
				continue;
			}
			if(info.ContainsKey("id")){
				int plusPig = (int)info["t"];
				string upID = (string)info["id"];
				int upCount = 0;
				if(UpgradeDefs.uCounts.ContainsKey(upID)){
					upCount = UpgradeDefs.uCounts[upID];
				}
				int maxCount = (int)info["max"];
				double stCost = (double)info["bcp"];
				double stExpDelta = (double)info["eD"];
				UpgradeVar v = (UpgradeVar)info["var"];
				double varDelta = (double)info["varDelta"];

				if(upCount < maxCount && plusPig <= Player.cityLvl){
                    double curPrice = Mathf.Pow((float)(stCost * UpgradeDefs.RefAmt), (float)(1 + (upCount + 1) * stExpDelta));
					if(Player.coins > curPrice ){
						Player.coins -= curPrice;
						upCount+=1;
						UpgradeDefs.uCounts[upID] = upCount;
						UpgradeDefs.IncVar(v, varDelta);
						Player.pig+=plusPig;
						NBSoundManager.PlaySound("upgrade");
						AUTOInteractions++;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Buys the next car type while coins exceed its price and types remain in CarDefs.
	/// </summary>
	private static void AUTOTryBuyCar(){
		if(Player.coins > CarCost(carsUnlocked) && carsUnlocked < CarDefs.infos.Count)
		{
			Player.coins-= CarCost(carsUnlocked);
			carsUnlocked+=1;
			AUTOInteractions++;
		}
	}

	/// <summary>
	/// Planes and boats are only bought in cities that have an airport or port lot.
	/// </summary>
	private static void AUTOTryBuyPlane(){
		if(instance.airLot == null)
		{
			return;
		}
		if(Player.coins > PlaneCost(planesUnlocked) && planesUnlocked < PlaneDefs.infos.Count)
		{
			Player.coins-= PlaneCost(planesUnlocked);
			planesUnlocked+=1;
			AUTOInteractions++;
		}
	}
	private static void AUTOTryBuyBoat(){
		if(instance.boatLot == null)
		{
			return;
		}
		if(Player.coins > BoatCost(boatsUnlocked) && boatsUnlocked < BoatDefs.infos.Count)
		{
			Player.coins-= BoatCost(boatsUnlocked);
			boatsUnlocked+=1;
			AUTOInteractions++;
		}
	}
}
