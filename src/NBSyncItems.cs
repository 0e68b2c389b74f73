using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A gift the studio queued on the server for this player: itemStr is "type:amount" ("k:5" keys,
/// "b:100" bux, "c:1000" coins, "d:1" infinite double time), itemFrom the sender ("1" is the studio).
/// </summary>
public class NBSyncItem {
	public string itemStr;
	public string itemFrom;
}

/// <summary>
/// Fetches the player's gifts from the game server; each is handed over once, through
/// SignalSyncItemsReceived on a later frame.
/// </summary>
public class NBSyncItems {
	public static event Action<List<NBSyncItem>> SignalSyncItemsReceived;
	
	public static void Init() {
		SignalSyncItemsReceived = null;
	}
	
	public static void getSyncItems() {
		if(string.IsNullOrEmpty(Player.playerID))
			return;
		List<GameServer.GiftItem> gifts = GameServer.TakeGifts(Player.playerID, Player.playerSalt);
		if(gifts == null || gifts.Count == 0)
			return;
		List<NBSyncItem> items = new List<NBSyncItem>();
		foreach(GameServer.GiftItem gift in gifts) {
			items.Add(new NBSyncItem { itemStr = gift.itemStr, itemFrom = gift.itemFrom });
		}
		NBSync.Later(() => {
			if(SignalSyncItemsReceived != null)
				SignalSyncItemsReceived(items);
		});
	}
}
