using UnityEngine;
using System;
using Device;

/// <summary>
/// Rewarded videos from the ad network. onFinished runs only when the video played to its end.
/// With video offers turned off (adsDisabled, kept in PlayerPrefs) no video is requested or played.
/// </summary>
public class NBAdManager {
	static string _disabledKey = "adsDisabled";
	
	public static bool adsDisabled {
		get { return PlayerPrefs.GetInt(_disabledKey) == 1; }
		set { PlayerPrefs.SetInt(_disabledKey, value ? 1 : 0); }
	}
	
	public static void Init() {
		AdNetwork.Init();
		TryCache();
	}
	
	// Keeps a video cached, so that it can play at once when asked.
	public static void TryCache() {
		if(!adsDisabled && !AdNetwork.ready)
			AdNetwork.Cache();
	}
	
	// Called each frame while a video offer is on screen.
	public static void Update() {
		TryCache();
	}
	
	public static void PlayAd(Action onFinished) {
		if(adsDisabled) {
			Debug.Log("NBAdManager: video offers are turned off");
			return;
		}
		TryCache();
		AdNetwork.Show(delegate(bool finished) {
			if(finished && onFinished != null)
				onFinished();
		});
	}
}
