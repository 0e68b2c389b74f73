// Stand-in for the studio's game server that NBSync and NBSyncItems talk to: player ids and salts,
// cloud saves with versions, e-mail activation codes, social ids and gift items. In-process, no
// network, no address: its state is a JSON file in dataFolder (Application.persistentDataPath
// unless the host or a test points it elsewhere), so two data folders share one server only when
// pointed at the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

public static class GameServer {
	public class PlayerRecord {
		public string id, salt;
		public string email;        // set once an activation code for it was used
		public string save;
		public int version;
		public string socialId;
		public List<GiftItem> gifts = new List<GiftItem>();
	}
	
	public class GiftItem {
		public string itemStr, itemFrom;
	}
	
	public class CodeRecord {
		public string code, email, playerId;
		public DateTime issued;
		public bool used;
	}
	
	// A "sent" activation mail.
	public class Mail {
		public string to, code, body;
		public DateTime sent;
	}
	
	class State {
		public Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();
		public List<CodeRecord> codes = new List<CodeRecord>();
		public List<Mail> outbox = new List<Mail>();
	}
	
	public static string dataFolder;                        // null: Application.persistentDataPath
	public static Func<DateTime> clock = () => DateTime.UtcNow;  // a test may move the server's clock
	public static readonly TimeSpan CodeLifetime = TimeSpan.FromHours(24);
	
	const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789";  // no letter O or I: the game reads O as 0
	
	static string FilePath { get { return Path.Combine(dataFolder ?? Application.persistentDataPath, "gameserver.json"); } }
	
	static State Load() {
		string path = FilePath;
		if(!File.Exists(path))
			return new State();
		return JsonConvert.DeserializeObject<State>(File.ReadAllText(path)) ?? new State();
	}
	
	static void Store(State s) {
		string path = FilePath;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(s, Formatting.Indented));
	}
	
	static string RandomStr(string chars, int len) {
		char[] c = new char[len];
		for(int i = 0; i < len; i++)
			c[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
		return new string(c);
	}
	
	static PlayerRecord Auth(State s, string id, string salt) {
		PlayerRecord p;
		if(id == null || !s.players.TryGetValue(id, out p) || p.salt != salt)
			return null;
		return p;
	}
	
	static string NormEmail(string email) {
		return (email ?? "").Trim().ToLowerInvariant();
	}
	
	// A new player: its id (the "player code") and the salt that proves it.
	public static void NewPlayer(out string id, out string salt) {
		State s = Load();
		do {
			id = RandomStr(Alphabet, 8);
		} while(s.players.ContainsKey(id));
		salt = RandomStr("0123456789abcdef", 16);
		s.players[id] = new PlayerRecord { id = id, salt = salt };
		Store(s);
	}
	
	// Stores a save made on top of the server's current version; gives the new version.
	// A save made on top of an older version is refused: the client must pull first.
	public static bool PushSave(string id, string salt, string save, int baseVersion, out int version) {
		State s = Load();
		PlayerRecord p = Auth(s, id, salt);
		version = p == null ? 0 : p.version;
		if(p == null || string.IsNullOrEmpty(save) || baseVersion < p.version)
			return false;
		p.save = save;
		version = ++p.version;
		Store(s);
		return true;
	}
	
	public static bool GetSave(string id, string salt, out string save, out int version) {
		PlayerRecord p = Auth(Load(), id, salt);
		save = p == null ? null : p.save;
		version = p == null ? 0 : p.version;
		return p != null;
	}
	
	public static bool GetDetails(string id, string salt, out string email) {
		PlayerRecord p = Auth(Load(), id, salt);
		email = p == null ? null : p.email;
		return p != null;
	}
	
	// Issues a single-use code for the e-mail, valid 24 h, and "sends" it to the outbox. A newer code
	// for the same e-mail replaces the older one. newDevice: the e-mail belongs to another player.
	public static bool RequestCode(string id, string salt, string email, out bool newDevice) {
		State s = Load();
		newDevice = false;
		email = NormEmail(email);
		int at = email.IndexOf('@');
		if(Auth(s, id, salt) == null || at <= 0 || at == email.Length - 1)
			return false;
		PlayerRecord owner = s.players.Values.FirstOrDefault(p => p.email == email);
		newDevice = owner != null && owner.id != id;
		s.codes.RemoveAll(c => c.email == email);
		string code;
		do {
			code = RandomStr(Alphabet, 6);
		} while(s.codes.Any(c => c.code == code));
		DateTime now = clock();
		s.codes.Add(new CodeRecord { code = code, email = email, playerId = id, issued = now });
		s.outbox.Add(new Mail { to = email, code = code, sent = now, body = "Your activation code: " + code + " (valid for 24 hours, single use)" });
		Store(s);
		return true;
	}
	
	// Uses up a code and resolves it to its player: the one that owns the e-mail, else the player
	// that asked for the code, who then owns it.
	public static bool RedeemCode(string code, out string id, out string salt, out string email) {
		State s = Load();
		id = salt = email = null;
		string key = (code ?? "").Trim().ToUpperInvariant();
		CodeRecord rec = s.codes.FirstOrDefault(c => c.code == key);
		if(rec == null || rec.used || clock() - rec.issued > CodeLifetime)
			return false;
		rec.used = true;
		PlayerRecord owner = s.players.Values.FirstOrDefault(p => p.email == rec.email);
		if(owner == null) {
			if(!s.players.TryGetValue(rec.playerId, out owner)) {
				Store(s);
				return false;
			}
			owner.email = rec.email;
		}
		Store(s);
		id = owner.id;
		salt = owner.salt;
		email = owner.email;
		return true;
	}
	
	// One player per social id: giving it to this player takes it from any other.
	public static bool SetSocialId(string id, string salt, string socialId) {
		State s = Load();
		PlayerRecord p = Auth(s, id, salt);
		if(p == null || string.IsNullOrEmpty(socialId))
			return false;
		foreach(PlayerRecord o in s.players.Values) {
			if(o.socialId == socialId)
				o.socialId = null;
		}
		p.socialId = socialId;
		Store(s);
		return true;
	}
	
	// Another player with this social id and a save: its id and save.
	public static bool FindSocialSave(string socialId, string notId, out string id, out string save) {
		PlayerRecord p = Load().players.Values.FirstOrDefault(o => o.socialId == socialId && o.id != notId && !string.IsNullOrEmpty(o.save));
		id = p == null ? null : p.id;
		save = p == null ? null : p.save;
		return p != null;
	}
	
	// The signed-in social player takes over the player that holds its social id.
	public static bool SocialSwap(string socialId, string id, out string salt, out string email) {
		PlayerRecord p;
		salt = email = null;
		if(string.IsNullOrEmpty(socialId) || id == null || !Load().players.TryGetValue(id, out p) || p.socialId != socialId)
			return false;
		salt = p.salt;
		email = p.email;
		return true;
	}
	
	// The host's or a test's side: queue a gift for a player.
	public static void AddGift(string playerId, string itemStr, string itemFrom) {
		State s = Load();
		s.players[playerId].gifts.Add(new GiftItem { itemStr = itemStr, itemFrom = itemFrom });
		Store(s);
	}
	
	// Hands over the player's queued gifts once.
	public static List<GiftItem> TakeGifts(string id, string salt) {
		State s = Load();
		PlayerRecord p = Auth(s, id, salt);
		if(p == null)
			return null;
		List<GiftItem> gifts = p.gifts;
		p.gifts = new List<GiftItem>();
		if(gifts.Count > 0)
			Store(s);
		return gifts;
	}
	
	// The "sent" activation mails, oldest first.
	public static List<Mail> Outbox() {
		return Load().outbox;
	}
	
	public static PlayerRecord FindPlayer(string id) {
		PlayerRecord p;
		Load().players.TryGetValue(id ?? "", out p);
		return p;
	}
}
