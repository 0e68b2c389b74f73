/*
 * Captures the live game into one object that can be saved or compared. The constructor reads
 * player totals, city unlock and earning values, per-lot building data, upgrade counts and mission
 * progress from static sources, so those must be loaded first. Each lot is packed into a
 * short-keyed DSO map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UIE = UnityEngine.EventSystems.IEventSystemHandler;
using PED = UnityEngine.EventSystems.PointerEventData;

public class GameState {
	public double pCoins;
	public double pBux;
	public double pPig;
	public double pKeys;
	public double pKeysSpent;
	public double pBoostLeft;
	public long pTaps;
	public int pCityLvl;
	public int pTutStep;

	public Dictionary<string,int> pBuildings;
	public Dictionary<string,double> pPastEarnRates = new Dictionary<string,double>();

	public string pVer;
	public long pCompls;
	public bool pInfinite;

	public long cCarsUnlocked;
	public long cPlanesUnlocked;
	public long cBoatsUnlocked;
	public long cLastEarnTime;
	public double cTotalEarn;
	public double cBankEarn;

	public Dictionary<string,DSO> cLots;

	public Dictionary<string,int> uCounts;

	public Dictionary<string,int> cComplMiss;
	public string cMissId;
	public double cMissProg;

	public static long RefDateTicks;
	public string playerI;
	public string playerS;
	public string playerR;
	public string playerE;

	public GameState() {
		// Reset on every construction. Lot build times are stored as ticks elapsed since this
		// reference.
		RefDateTicks = new DateTime(2016,11,1).Ticks;
		pCoins = Player.coins;
		pTaps = Player.taps;
		pBux = Player.bux;
		pPig = Player.pig;
		pKeys = Player.keys;
		pKeysSpent = Player.keysSpent;
		pCityLvl = Player.cityLvl;
		pBoostLeft = Player.boostLeft;
		pCompls = Player.completions;
		pTutStep = Player.tutStep;
		// Unlike pBuildings, which is copied, this shares the same dictionary, so later changes to
		// it appear in the snapshot.
		pPastEarnRates = Player.pastEarnRates;
		pInfinite = Player.infinite;
		pBuildings = new Dictionary<string,int>(Player.buildings);
		pVer = AppUtil.VersionString();
		playerI = Player.playerID;
		playerS = Player.playerSalt;
		// The registered flag is stored as the string "1" or "0".
		playerR = Player.playerRegistered?"1":"0";
		playerE = Player.playerEmail;

		cCarsUnlocked = City.carsUnlocked;
		cPlanesUnlocked = City.planesUnlocked;
		cBoatsUnlocked = City.boatsUnlocked;
		// Without a city instance the last earn time is 0.
		cLastEarnTime = (City.instance == null)? 0L : City.instance.GetLastEarnTime();
		cTotalEarn = City.totalEarn;
		cBankEarn = City.bankEarn;

		cLots = new Dictionary<string,DSO>();
		if(City.instance != null) {
			for(int i=0; i<City.instance.lots.Length; i++) {
				Lot lot = City.instance.lots[i];

				int lvl = lot.rawLotLvl;
				string building = (lot.building == null) ? string.Empty : (string)lot.buildingInfo["fab"];
				float rot = lot.bRot;
				long bTime = lot.constructTime.Ticks - RefDateTicks;
				// A construct time before the reference, such as a default DateTime with 0 ticks,
				// gives a negative offset and is stored as 0.
				if(bTime < 0L) bTime = 0L;
				bool hist = lot.historical;
				int type = (int)lot.type;
				
				// Keyed by lot name, so a repeated name overwrites the earlier entry; an empty "f"
				// means the lot has no building.
				cLots[lot.name] = new DSO{{"l",lvl},{"z",type},{"f",building},{"r",rot},{"b",bTime},{"h",hist}};
			}
		}

		uCounts = UpgradeDefs.uCounts;

		cComplMiss = MissionDefs.completed;
		cMissProg = MissionDefs.curMissionProg;
		// With no current mission the id is empty.
		cMissId = (MissionDefs.CurrentMission() == null)? string.Empty : (string)(MissionDefs.CurrentMission()["id"]);
	}

	public bool isBetterThan(GameState gs) {
		// Only tap counts are compared, strictly; equal counts return false.
		return (pTaps > gs.pTaps);
	}
}

[Obsolete("GameThive is now called OneSignal. Please rename places where you use GameThrive to OneSignal including your AndroidManifest.xml if your app is for Android.")]
public class GameThrive : OneSignal {}
