/*
 * Creates one persistent object that fetches synced items at startup and again each time the app
 * resumes, and turns gift strings of the form "type:amount" into player rewards. Init must be
 * called for the component to exist. Items of type k, b or c open a dialog that carries the
 * amount, and the matching callback adds it to the player and saves. Type d takes effect
 * immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class BCSyncItems : MonoBehaviour {
	public static BCSyncItems instance;
	
    private static GameObject _gameObject;
    public static void Init()
	{
    	// Later calls find _gameObject already set and do nothing, so only one instance exists.
    	if (_gameObject == null) {
      		_gameObject = new GameObject("BC Sync Items");
      		// The object survives scene loads, so the subscription made in Start lasts for the
      		// whole session.
      		DontDestroyOnLoad(_gameObject);
      		instance = _gameObject.AddComponent<BCSyncItems>();
    	}
  	}
	
	public void Start() {
	    NBSyncItems.Init();
	    NBSyncItems.SignalSyncItemsReceived += HandleSyncItems;
		NBSyncItems.getSyncItems();
	}
	
	void OnApplicationPause(bool paused) {
		
		NBUtils.Log("Paused: " + paused);
		
		// Fetches only when resuming, not when pausing.
		if (!paused)
		{
			NBSyncItems.getSyncItems();
		}
	}
	
	
	public void HandleSyncItems(List<NBSyncItem> items)
	{
		for (var i = 0; i < items.Count; ++i)
		{
			NBSyncItem item = items[i];
			
				// Example: "b:500" splits into ["b","500"].
				string[] tag = item.itemStr.Split(':');
			
			// A bare "d" with no colon is skipped, because every type needs at least two parts;
			// types other than d, k, b and c are ignored.
			if (tag.Length > 1 && item.itemFrom == "1") //sent by velrebex, not friend
			{
				if (tag[0] == "d")
				{
					// The flag is set before the dialog opens, while the other types pay out only
					// through their dialog callback.
					Player.infinite = true;
					NavController.ShowDialog(string.Empty,"VelreBex sent you Infinite Double Time",string.Empty,"OK");	
				}
				else
				{							
					// int.Parse throws on text that is not an integer.
					int amount = int.Parse(tag[1]);
						
					string str = "VelreBex sent you " + amount.ToString("n0") + " ";
					
					string msg;
					
					if (tag[0] == "k")
					{
						msg = (amount == 1 ? str + "Key" : str + "Keys");
						NavController.ShowDialog(string.Empty,msg,string.Empty,"OK",keysDlg, amount);
					}
					else if (tag[0] == "b")
					{
						str += "Bux";
						NavController.ShowDialog(string.Empty,str,string.Empty,"OK",buxDlg, amount);
					}
					else if (tag[0] == "c")
					{
						msg = (amount == 1 ? str + "Coin" : str + "Coins");
						NavController.ShowDialog(string.Empty,msg,string.Empty,"OK",coinsDlg, amount);
					}
				}
			}			
		}
	}
	
	public void keysDlg(int btnIdx, DlgStub dlg)
	{
		// The amount comes from the dialog's data, and the button index is ignored.
		int amount = (int)dlg.data;
		Player.keys += amount;
		Player.Save();
	}
	
	public void buxDlg(int btnIdx, DlgStub dlg)
	{
		int amount = (int)dlg.data;
		Player.bux += amount;
		Player.Save();
	}
	
	public void coinsDlg(int btnIdx, DlgStub dlg)
	{
		int amount = (int)dlg.data;
		Player.coins += amount;
		Player.Save();
	}
}
