// Stand-in for the device's outside services: the ad network, the app store, the platform's
// sign-in/achievements service, the notification centre and the share sheet. Plain and
// in-process, no network: each keeps what it was asked, so that a run or a test can read it back,
// and says what it kept on stderr (Debug.Log), so that a run shows it.
using System;
using System.Collections.Generic;

namespace Device {
	// The video ad network: a cached video "plays" at once, shows nothing and reports finished.
	public static class AdNetwork {
		// Fields left at their defaults get no initializer, so a re-run type initializer (a fresh
		// game in a test) would keep them: it starts from Reset instead, as do the services below.
		static AdNetwork() { Reset(); }
		
		public static bool initialized;
		public static bool ready;           // a video is cached
		public static int videosShown;      // how many videos "played"
		
		public static void Init() {
			initialized = true;
		}
		
		public static void Cache() {
			if(!initialized)
				return;
			ready = true;
		}
		
		// Plays the cached video; onResult(true) once it finished, onResult(false) when none was cached.
		public static void Show(Action<bool> onResult) {
			if(!ready) {
				onResult(false);
				return;
			}
			ready = false;
			videosShown++;
			UnityEngine.Debug.Log("AdNetwork: video " + videosShown + " played to the end");
			onResult(true);
		}
		
		public static void Reset() {
			initialized = ready = false;
			videosShown = 0;
		}
	}
	
	// The app store: knows its products' prices and answers every purchase UNPAID.
	public static class AppStore {
		static AppStore() { Reset(); }
		
		// Test-only: lets a test's own call make the store pay. Nothing in src/ or example/ sets it.
		public static bool testPays;
		
		public static Dictionary<string, string> prices = new Dictionary<string, string> {
			{ "bux_small", "¥6.00" },
			{ "bux_med", "¥30.00" },
			{ "bux_large", "¥68.00" },
			{ "pig", "¥12.00" },
		};
		public static List<string> purchases = new List<string>();    // "productId paid" / "productId unpaid"
		
		// The price strings of the asked products that the store sells.
		public static Dictionary<string, string> FetchProducts(string[] productIds) {
			Dictionary<string, string> found = new Dictionary<string, string>();
			foreach(string id in productIds) {
				if(prices.ContainsKey(id))
					found[id] = prices[id];
			}
			return found;
		}
		
		// True only when the payment went through.
		public static bool Purchase(string productId) {
			bool paid = testPays && prices.ContainsKey(productId);
			purchases.Add(productId + (paid ? " paid" : " unpaid"));
			UnityEngine.Debug.Log("AppStore: " + productId + (paid ? " paid" : " unpaid"));
			return paid;
		}
		
		// Every product is a consumable, so there is never anything to restore.
		public static List<string> Restore() {
			return new List<string>();
		}
		
		public static void Reset() {
			testPays = false;
			purchases.Clear();
		}
	}
	
	// The platform's sign-in, achievements, events and leaderboards. It answers sign-in as
	// signInAnswer says (signed out by default) and keeps reports only from a signed-in player.
	public static class GameCenter {
		static GameCenter() { Reset(); }
		
		public static bool signInAnswer = false;
		public static string userId = "G1000001";  // the platform's id of the signed-in player
		public static bool signedIn;
		public static Dictionary<string, double> achievements = new Dictionary<string, double>();
		public static Dictionary<string, long> events = new Dictionary<string, long>();
		public static Dictionary<string, long> scores = new Dictionary<string, long>();  // best score per board
		
		public static string localUserId { get { return signedIn ? userId : null; } }
		
		public static bool Authenticate() {
			signedIn = signInAnswer;
			return signedIn;
		}
		
		public static bool ReportProgress(string id, double progress) {
			if(!signedIn)
				return false;
			if(!achievements.ContainsKey(id) || achievements[id] < progress)
				achievements[id] = progress;
			UnityEngine.Debug.Log("GameCenter: achievement " + id + " " + achievements[id]);
			return true;
		}
		
		public static bool IncrementEvent(string id, uint steps) {
			if(!signedIn)
				return false;
			long cur;
			events.TryGetValue(id, out cur);
			events[id] = cur + steps;
			UnityEngine.Debug.Log("GameCenter: event " + id + " " + events[id]);
			return true;
		}
		
		public static bool ReportScore(long score, string board) {
			if(!signedIn)
				return false;
			if(!scores.ContainsKey(board) || scores[board] < score)
				scores[board] = score;
			UnityEngine.Debug.Log("GameCenter: score " + board + " " + scores[board]);
			return true;
		}
		
		public static void ShowAchievementsUI() {
			UnityEngine.Debug.Log("GameCenter: achievements UI shown");
		}
		
		public static void Reset() {
			signInAnswer = signedIn = false;
			achievements.Clear();
			events.Clear();
			scores.Clear();
		}
	}
	
	public class LocalNotification {
		public DateTime fireDate;
		public string title, body, appName;
		public int badge;
	}
	
	// The device's notification centre: keeps the scheduled local notifications.
	public static class NotificationCenter {
		static NotificationCenter() { Reset(); }
		
		public static List<LocalNotification> scheduled = new List<LocalNotification>();
		
		public static void Register() {
			UnityEngine.Debug.Log("NotificationCenter: registered");
		}
		
		public static void Schedule(DateTime fireDate, string title, string body, string appName, int badge) {
			scheduled.Add(new LocalNotification { fireDate = fireDate, title = title, body = body, appName = appName, badge = badge });
			UnityEngine.Debug.Log("NotificationCenter: scheduled \"" + title + "\" at " + fireDate.ToString("u") + " (" + scheduled.Count + " scheduled)");
		}
		
		public static void CancelAll() {
			scheduled.Clear();
			UnityEngine.Debug.Log("NotificationCenter: cancelled all (0 scheduled)");
		}
		
		public static void Reset() {
			scheduled.Clear();
		}
	}
	
	public class SharedItem {
		public string text, imagePath;
	}
	
	// The share sheet: keeps what it was handed.
	public static class ShareSheet {
		public static List<SharedItem> shared = new List<SharedItem>();
		
		public static void Share(string text, string imagePath) {
			shared.Add(new SharedItem { text = text, imagePath = imagePath });
			UnityEngine.Debug.Log("ShareSheet: \"" + text + "\" " + imagePath);
		}
	}
}
