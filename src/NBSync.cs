using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Cloud save and player registration with the game server. The player's id, salt, e-mail and
/// registration live in Player (and its save); NBSync's names point at them. saveVersion is the
/// server version the local game last took in or pushed. Server answers reach their callbacks on a
/// later frame, as over the network.
/// </summary>
public class NBSync : MonoBehaviour {
	public static event Action<string, int> SignalNewSave;
	
	public static string playerID { get { return Player.playerID; } }
	public static bool playerRegistered { get { return Player.playerRegistered; } }
	
	static string _versionKey = "NBSync_saveVersion";
	public static int saveVersion { get { return PlayerPrefs.GetInt(_versionKey); } set { PlayerPrefs.SetInt(_versionKey, value); } }
	
	// the social id last linked to a player, so it is checked and sent once
	static string _socialKey = "NBSync_socialID";
	
	static NBSync _instance;
	static List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
	
	public static void Init() {
		SignalNewSave = null;
		_pending.Clear();
	}
	
	// Runs an answer on a later frame than the one that asked, after that frame's new objects have started.
	internal static void Later(Action answer) {
		if(_instance == null) {
			GameObject go = new GameObject("NBSync");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<NBSync>();
		}
		_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}
	
	// One at a time, so that a failing callback leaves the others for the next frame.
	void Update() {
		for(int n = _pending.Count; n > 0 && _pending.Count > 0 && _pending[0].Key < Time.frameCount; n--) {
			Action answer = _pending[0].Value;
			_pending.RemoveAt(0);
			answer();
		}
	}
	
	public static void getPlayerIDIfNeeded() {
		if(!string.IsNullOrEmpty(Player.playerID) && !string.IsNullOrEmpty(Player.playerSalt))
			return;
		string id, salt;
		GameServer.NewPlayer(out id, out salt);
		Player.playerID = id;
		Player.playerSalt = salt;
		Player.playerRegistered = false;
		Player.playerEmail = null;
		saveVersion = 0;
	}
	
	// Offers the server's save through SignalNewSave when it is newer than saveVersion.
	public static void getSaveIfNeeded() {
		string id = Player.playerID, save;
		int version;
		if(string.IsNullOrEmpty(id))
			return;
		if(GameServer.GetSave(id, Player.playerSalt, out save, out version) && version > saveVersion && !string.IsNullOrEmpty(save)) {
			Later(() => {
				if(SignalNewSave != null && id == Player.playerID)
					SignalNewSave(save, version);
			});
		}
	}
	
	// Sends the last stored local save; the server refuses it if it holds a version not yet taken in.
	public static void pushToServer() {
		string save = PlayerPrefs.GetString(Player.SaveKey);
		int version;
		if(string.IsNullOrEmpty(Player.playerID) || string.IsNullOrEmpty(save))
			return;
		if(GameServer.PushSave(Player.playerID, Player.playerSalt, save, saveVersion, out version)) {
			saveVersion = version;
		} else {
			NBUtils.Log("NBSync push refused, server is at version " + version);
		}
	}
	
	public static void registerEmail(string email, Action<bool, bool> onDone) {
		bool newDevice;
		bool ok = GameServer.RequestCode(Player.playerID, Player.playerSalt, email, out newDevice);
		Later(() => onDone(ok, newDevice));
	}
	
	public static void registerCode(string code, Action<bool, string, string, string> onDone) {
		string id, salt, email;
		bool ok = GameServer.RedeemCode(code, out id, out salt, out email);
		Later(() => {
			if(ok && id == Player.playerID) {
				Player.playerRegistered = true;
				Player.playerEmail = email;
				Player.Save();
			}
			onDone(ok, id, salt, email);
		});
	}
	
	public static void getUpdatePlayerDetails(Action<bool> onDone) {
		string email;
		bool ok = GameServer.GetDetails(Player.playerID, Player.playerSalt, out email);
		Later(() => {
			if(ok) {
				Player.playerEmail = email;
				Player.playerRegistered = (email != null);
			}
			onDone(ok);
		});
	}
	
	public static void switchRegisteredPlayer(string id, string salt, string email, bool registered, bool pullSave) {
		Player.playerID = id;
		Player.playerSalt = salt;
		Player.playerEmail = email;
		Player.playerRegistered = registered;
		saveVersion = 0;
		Player.Save();
		if(pullSave)
			getSaveIfNeeded();
	}
	
	public static bool shouldCheckIfSocialSave() {
		string socialID = NBSocial.socialID;
		return socialID != null && PlayerPrefs.GetString(_socialKey) != socialID;
	}
	
	// Another player linked to the signed-in social id, and its save.
	public static void checkIfSocialHasSave(Action<bool, string, string> onDone) {
		string id = null, save = null;
		bool found = NBSocial.socialID != null && GameServer.FindSocialSave(NBSocial.socialID, Player.playerID, out id, out save);
		Later(() => onDone(found, id, save));
	}
	
	public static void sendSocialIDIfNeeded() {
		string socialID = NBSocial.socialID;
		if(socialID == null || PlayerPrefs.GetString(_socialKey) == socialID)
			return;
		if(GameServer.SetSocialId(Player.playerID, Player.playerSalt, socialID))
			PlayerPrefs.SetString(_socialKey, socialID);
	}
	
	// Takes over the player that the signed-in social id is linked to.
	public static void socialSwapID(string id) {
		string socialID = NBSocial.socialID, salt, email;
		if(socialID != null && GameServer.SocialSwap(socialID, id, out salt, out email)) {
			PlayerPrefs.SetString(_socialKey, socialID);
			switchRegisteredPlayer(id, salt, email, email != null, true);
		}
	}
}
