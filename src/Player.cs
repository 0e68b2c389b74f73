/*
 * Holds the player's progress in static fields and moves it between those fields, a GameState
 * snapshot, JSON in PlayerPrefs and cloud saves. On Start the component loads the local save or a
 * fresh state, then creates the purchase manager and starts sync, whose delivered saves arrive at
 * HandleSyncSave. LoadState is where both the local and the synced saves end up: it copies a
 * GameState into the statics, feeds the upgrade and mission definitions, and rebuilds the city
 * prefab for the current level. Save runs only after a load has finished, and it checks its JSON
 * by parsing it back.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using TongjinSdk;
using System;
using System.Security.Cryptography;

// Main object that starts up all the various modules
// Holds onto player data
public class Player : MonoBehaviour {
	static NBUnityIAPManager _iapMan;
	
	public static double[] StartCoins = new double[] { 50000, 50000000, 2500000 };

	/// <summary>
	/// Seeded from StartCoins[0], so a game with no save begins at 50000 coins.
	/// </summary>
	static double _coins = StartCoins [0];
	public static double coins { get { return _coins; } set { _coins = value; } }
	
	static long _taps = 0;
	public static long taps { get { return _taps; } set { _taps = value; } }
	
	static double _bux = 0.0;
	public static double bux { get { return _bux; } set { _bux = value; } }
	
	static double _pig = 0.0;
	public static double pig { get { return _pig; } set { _pig = value; } }
	
	static double _keys = 0.0;
	public static double keys { get { return _keys; } set { _keys = value; } }
	
	public static double keysSpent = 0.0;
	
	static int _cityLvl = 1;
	public static int cityLvl { get { return _cityLvl; } set { _cityLvl = value; } }
	
	public static double boostLeft = 0.0;   // time remaining for transaction boost

	/// <summary>
	/// Set to DateTime.Now.Ticks only after a save passes validation, so it marks the last good
	/// save.
	/// </summary>
	public static long LastSaveTicks = 0;

	public static long completions = 0;
	
	public static int tutStep = 0;    // currently active tutorial step, -1 means finished
	public static bool infinite = false;
	
	public static Dictionary<string, double> pastEarnRates = new Dictionary<string, double>();
	
	/// <summary>
	/// PlayerPrefs key that both Save and LoadFromDisk use; changing it hides every existing local
	/// save.
	/// </summary>
	public static string SaveKey = "bitcity3";
	
	// unique ID, salt and meta info to handle local save games
	static string _playerI = null, _playerS = null, _playerR = null, _playerE = null;
	public static string playerID { get { return _playerI; } set { _playerI = value; } }
	public static string playerSalt { get { return _playerS; } set { _playerS = value; } }
	/// <summary>
	/// Kept as the string "1" or "0" to match the string fields of GameState; any other stored
	/// value, including null, reads as false.
	/// </summary>
	public static bool playerRegistered { get { return (_playerR == "1"); } set { _playerR = value ? "1" : "0"; } }
	public static string playerEmail { get { return _playerE; } set { _playerE = value; } }

	// keep track of buildings that were granted from within the unlock store (level based unlocks)
	public static Dictionary<string, int> builtInBuildings = new Dictionary<string, int> {
		// base highrise
		{ "64x067", 1 },
		{ "64x030", 1 }, 
		// base apartment
		{ "32x092", 1 },
		{ "32x091", 1 },
		{ "64x048", 1 }, 
		{ "64x046", 1 },
		{ "32x037", 1 },
		{ "64x068", 1 }, 
		{ "32x090", 1 },
		{ "32x089", 1 },
		// base sky
		{ "32x019", 1 },
		{ "32x072", 1 },
		{ "32x057", 1 }, 
		// base plaza
		{ "64x039", 1 },
		{ "32x099", 1 }, 
		{ "32x097", 1 },
		{ "32x096", 1 },
		{ "32x071", 1 }, 
		{ "32x052", 1 }, 
		{ "32x040", 1 }, 
		{ "32x023", 1 }, 
		{ "32x065", 1 }, 
		{ "32x095", 1 }, 
		{ "32x070", 1 }, 
		{ "32x100", 1 }, 
		{ "32x098", 1 }, 
		{ "32x009", 1 }, 
		// base resident
		{ "64x089", 1 },
		{ "32x033", 1 }, 
		{ "32x103", 1 }, 
		{ "32x102", 1 }, 
		{ "32x101", 1 }, 
		{ "64x059", 1 },
		{ "32x088", 1 }, 
		{ "32x087", 1 },
		{ "32x086", 1 },
		{ "32x085", 1 }, 
		{ "32x084", 1 },
		{ "32x083", 1 }, 
		{ "32x082", 1 },
		{ "32x081", 1 },
		{ "32x080", 1 }, 
		{ "32x079", 1 },
		{ "32x078", 1 }, 
		{ "32x077", 1 }, 
		{ "32x076", 1 }, 
		{ "32x075", 1 }, 
		{ "64x057", 1 }, 
		{ "64x055", 1 }, 
		{ "64x051", 1 }, 
		{ "64x047", 1 }, 
		{ "64x045", 1 }, 
		{ "32x073", 1 },
		{ "64x043", 1 }, 
		{ "64x042", 1 },
		{ "64x041", 1 },
		{ "32x069", 1 }, 
		// base luxury
		{ "64x044", 1 }, 
		{ "64x035", 1 },
		{ "64x036", 1 },
		{ "64x032", 1 },
		{ "32x068", 1 }, 
		{ "32x067", 1 },
		{ "32x066", 1 },
		{ "64x029", 1 },
		{ "64x028", 1 },
		{ "64x027", 1 },
		{ "64x026", 1 }, 
		// unlockables
		{ "32x064", 1 }, 
		{ "32x063", 1 }, 
		{ "32x062", 1 }, 
		{ "32x061", 1 }, 
		{ "32x059", 1 }, 
		{ "32x058", 1 }, 
		{ "32x055", 1 }, 
		{ "64x024", 1 },
		{ "64x021", 1 }, 
		{ "64x019", 1 }, 
		{ "32x050", 1 }, 
		{ "32x053", 1 }, 
		{ "32x054", 1 }, 
		{ "32x051", 1 }, 
		{ "32x026", 1 }, 
		{ "32x030", 1 }, 
		{ "32x049", 1 }, 
		{ "32x012", 1 },
		{ "32x047", 1 },
		{ "32x048", 1 },
		{ "32x043", 1 },
		{ "64x012", 1 },
		{ "64x013", 1 },
		{ "64x014", 1 },
		{ "64x015", 1 },
		{ "32x025", 1 },
		{ "32x006", 1 },
		{ "64x011", 1 },
		{ "64x004", 1 }, 
		{ "32x014", 1 }, 
		{ "32x017", 1 }, 
		{ "32x001", 1 }, 
		{ "32x002", 1 }, 
		{ "32x003", 1 }, 
		{ "32x004", 1 }, 
		{ "32x005", 1 }, 
		{ "32x010", 1 }, 
		{ "32x011", 1 }, 
		{ "32x015", 1 }, 
		{ "32x016", 1 }, 
		{ "32x018", 1 }, 
		{ "32x027", 1 }, 
		{ "32x028", 1 }, 
		{ "32x031", 1 }, 
		{ "32x032", 1 }, 
		{ "32x034", 1 }, 
		{ "32x035", 1 }, 
		{ "32x036", 1 }, 
		{ "32x038", 1 }, 
		{ "32x041", 1 }, 
		{ "32x042", 1 }, 
		{ "32x007", 1 }, 
		{ "32x020", 1 }, 
		{ "32x044", 1 }, 
		{ "32x045", 1 }, 
		{ "32x046", 1 }, 
		{ "64x005", 1 }, 
		{ "64x006", 1 }, 
		{ "64x008", 1 }, 
		{ "64x009", 1 }, 
		{ "64x010", 1 }, 
		{ "64x017", 1 }, 
		{ "64x018", 1 }, 
		{ "64x002", 1 }, 
		{ "64x003", 1 }, 
		{ "64x007", 1 }, 
	};
		
	// all the buildings we've placed that are not built-in
	public static Dictionary<string, int> buildings = new Dictionary<string, int>();
		
	public static double earnRate;     // for visualizing
		
	/// <summary>
	/// Creates and initializes the SDK singleton only when none exists yet, so a second Player does
	/// not create another.
	/// </summary>
	void Awake() {
		if(SdkService.Instance == null) {
			SdkService.Create();
			SdkService.Instance.init("YOUR_APP_ID", "YOUR_APP_SECRET");
		}
	}
		
	// Use this for initialization
	void Start() {
		// Local state is loaded first so that the GameState built in HandleSyncSave compares the
		// remote save against loaded data rather than against defaults.
		LoadFromDisk();
		
		_iapMan = new NBUnityIAPManager();
		
		NBSync.Init();
		// The handler is attached before the save is requested, so a save returned by
		// getSaveIfNeeded reaches HandleSyncSave.
		NBSync.SignalNewSave += HandleSyncSave;
		NBSync.getPlayerIDIfNeeded(); 
		NBSync.getSaveIfNeeded(); 
		
		BCSyncItems.Init();
	}
		
	// Update is called once per frame
	void Update() {
		// Counts a tap only for single-finger touches and only in the Began phase, so a held or
		// multi-finger touch adds nothing.
		if(Input.touchCount == 1) {
			var theTouch = Input.GetTouch(0);
			if(theTouch.phase == TouchPhase.Began) {
				taps++;
			}
		}
	}
		
	public static void Save() {
		// Saving before LoadFromDisk has finished would write default fields over the stored game.
		if(!_didLoad) {
			Debug.Log("We haven't loaded yet, DON'T SAVE!");
			return;
		}
		// Saving is also skipped until City.AwakeTickTime() reaches 30000000.
		if(City.AwakeTickTime() < 30000000) {
			Debug.Log("We've only been awake " + City.AwakeTickTime() + " ticks, DON'T SAVE!");
			return;
		}
		// A new GameState snapshots the current statics; it is serialized, parsed back and checked
		// before anything is written.
		GameState gs = new GameState();
		JsonSerializer serializer = new JsonSerializer();
		string saveJSON = JsonConvert.SerializeObject(gs);
		GameState gfr = JsonConvert.DeserializeObject<GameState>(saveJSON);
		// The check needs at least one tap and equal integer parts for bux, keys and keysSpent;
		// for example, bux 12.7 against a parsed 12.2 passes, because both truncate to 12. A
		// failed check writes nothing and leaves LastSaveTicks unchanged.
		if(gfr.pTaps > 0 && (int)gfr.pBux == (int)bux && (int)gfr.pKeys == (int)keys && (int)gfr.pKeysSpent == (int)keysSpent) {
			Debug.Log("Save JSON validated");
			if(Application.isEditor) {
				Debug.Log(saveJSON);
			}
			PlayerPrefs.SetString(SaveKey, saveJSON);
			LastSaveTicks = System.DateTime.Now.Ticks;
		} else {
			Debug.Log("Save JSON FAILED VALIDATION!");
			Debug.Log("pBux(" + (int)gfr.pBux + "," + (int)bux + ") pKeys(" + (int)gfr.pKeys + "," + (int)keys + ") pKeysSpent(" + (int)gfr.pKeysSpent + "," + (int)keysSpent + ") cLots(" + gfr.cLots.Count + "," + City.instance.lots.Length + ")");
		}
	}
		
	static bool _didLoad = false;
	/// <summary>
	/// Reads the JSON under SaveKey. A stored but empty string loads nothing, yet the load is still
	/// marked done, so Save is allowed afterwards.
	/// </summary>
	public static void LoadFromDisk() {
		// pick up saved state or create a new one
		if(PlayerPrefs.HasKey(SaveKey)) {	
			string str = PlayerPrefs.GetString(SaveKey);
			if(!string.IsNullOrEmpty(str)) {
				GameState gs = JsonConvert.DeserializeObject<GameState>(str);
				LoadState(gs);
				// A city level above 1 means the tutorial is treated as finished.
				if(cityLvl > 1)
					tutStep = -1;
				// clean up any duplicate/excess buildings from a bug early on
				string[] bldgKeys = buildings.Keys.ToArray();
				for(int i = 0; i < bldgKeys.Length; i++) {
					DSO bldgInfo = BuildingDefs.infoWithFab(bldgKeys[i]);
					if(bldgInfo != null && !bldgInfo.ContainsKey("boost")) {
						buildings.Remove(bldgKeys[i]);
					}
				}
				Hud.instance.HideButtons(false);
			}
		} else {
			// With no save yet, a GameState built from the current fields, which still hold their
			// initial values, goes through LoadState just like a real save.
			GameState gs = new GameState();
			LoadState(gs);
			// The tutorial prompt is shown only if the fresh state starts at step 0.
			if(tutStep == 0)
				Hud.ShowCurrentTutStep();
		}
		_didLoad = true;
	}
		
	/// <summary>
	/// Copies every field from gs into the statics. The dictionaries are assigned, not copied, so
	/// later changes to buildings also change gs.pBuildings.
	/// </summary>
	public static void LoadState(GameState gs) {
		coins = gs.pCoins;
		taps = gs.pTaps;
		keys = gs.pKeys;
		keysSpent = gs.pKeysSpent;
		bux = gs.pBux;
		pig = gs.pPig;
		cityLvl = gs.pCityLvl;
		boostLeft = gs.pBoostLeft;
		completions = gs.pCompls;
		tutStep = gs.pTutStep;
		infinite = gs.pInfinite;
		pastEarnRates = gs.pPastEarnRates;
		buildings = gs.pBuildings;
		playerID = gs.playerI;
		playerSalt = gs.playerS;
		playerRegistered = gs.playerR == "1" ? true : false;
		playerEmail = gs.playerE;
		
		UpgradeDefs.LoadCounts(gs.uCounts);
		MissionDefs.LoadCompleted(gs.cComplMiss);
		// The current mission is looked up only when an ID is stored; its progress is set either
		// way.
		if(!string.IsNullOrEmpty(gs.cMissId)) {
			MissionDefs.FindCurMission(gs.cMissId);
		}
		MissionDefs.curMissionProg = gs.cMissProg;
		
		// The old city is destroyed immediately, so it is gone before the level prefab is
		// instantiated below.
		if(City.instance != null) {
			DestroyImmediate(City.instance.gameObject);
		}
		
		Debug.Log("instantiate city: " + "Prefabs/city" + cityLvl);
		
		// City statics are filled before Instantiate so they are already in place when the new
		// city object starts.
		City.carsUnlocked = (int) gs.cCarsUnlocked;
		City.planesUnlocked = (int) gs.cPlanesUnlocked;
		City.boatsUnlocked = (int) gs.cBoatsUnlocked;
		
		City.loadLots = gs.cLots;
		City.totalEarn = gs.cTotalEarn;
		City.bankEarn = gs.cBankEarn;
		City.loadAbsenceFromTicks = gs.cLastEarnTime;
		
		// Loads the prefab by level; for example, cityLvl 3 gives Prefabs/city3.
		GameObject g = Instantiate(Resources.Load("Prefabs/city" + cityLvl)) as GameObject;
	}
		
	/// <summary>
	/// Called by NBSync with a cloud save and its version number; an empty string is ignored.
	/// </summary>
	public static void HandleSyncSave(string saveStr, int saveVersion) {
		if(string.IsNullOrEmpty(saveStr)) {
			return;
		}
		
		GameState gsLocal = new GameState(); // extract local save game meta
		GameState gsRemote = JsonConvert.DeserializeObject<GameState>(saveStr);
		
		// Refuses a save from a newer app version, comparing integers from
		// NBUtils.versionStrToInt, and leaves NBSync.saveVersion untouched in that case.
		if(NBUtils.versionStrToInt(gsRemote.pVer) > NBUtils.versionStrToInt(AppUtil.VersionString())) {
			NavController.ShowDialog("", "Your cloud save is from a newer version of the game (" + gsRemote.pVer + "). Check for an available update on this device to enable cloud sync!", "", "OK");
			return;
		}
		
		// When the remote save wins, dialogs, queued stubs and cached menus are cleared before
		// LoadState rebuilds the city. Both branches record saveVersion.
		if(gsRemote.isBetterThan(gsLocal)) {
			NavController.ClearCurrentDialog(false);
			NavController.EmptyStubQueue();
			if(Hud.instance.showingMenu != null)
				DestroyImmediate(Hud.instance.showingMenu);
			Hud.instance.ClearMenuCache();
			Debug.Log("NBSync Loading from save: " + saveVersion);
			NBUtils.Log("NBSync use server version");
			LoadState(gsRemote);
			Hud.instance.HideButtons(false);
			NBSync.saveVersion = saveVersion;
			Hud.ClearMenuCaches();
		} else {
			NBUtils.Log("NBSync stick with local version");
			NBSync.saveVersion = saveVersion;
		}
	}
		
	/// <summary>
	/// Offers a restore only when the social save beats the local snapshot; the player ID and the
	/// save text travel with the dialog as its data.
	/// </summary>
	public static void HandleHasSocialSave(string pID, string pSave) {
		GameState gsLocal = new GameState();
		GameState gsSocial = JsonConvert.DeserializeObject<GameState>(pSave);
		
		if(gsSocial.isBetterThan(gsLocal)) {
			Dictionary<string, string> data = new Dictionary<string, string> {{"p", pID}, {"d", pSave}};
			NavController.ShowDialog("", "A legacy save game has been found on the server.", "取消", "Restore", HandleDlgSocialSave, data);
		}
	}
		
	/// <summary>
	/// Button index 0 keeps the local game and sends the social ID; any other index swaps to the
	/// player ID stored in the dialog data.
	/// </summary>
	public static void HandleDlgSocialSave(int btnInx, DlgStub dlg) {
		if(btnInx == 0) {
			NBSync.sendSocialIDIfNeeded();
		} else {
			Dictionary<string, string> data = (Dictionary<string, string>)dlg.data;
			NBSync.socialSwapID(data["p"]);
		}
	}
}
