/*
 * Each method hands its arguments straight to GameCenter and keeps no state of its own; the string
 * constants are ids for the service's achievements, leaderboard and events.
 */
using UnityEngine;
using System;
using Device;

/// <summary>
/// Sign-in, achievements, events and leaderboards on the platform's service. The service keeps
/// reports only from a signed-in player.
/// </summary>
public class NBSocial {
	/// <summary>
	/// Each id's value is the same text as its constant's name.
	/// </summary>
	public const string Ach_City3 = "Ach_City3";
	public const string Ach_City4 = "Ach_City4";
	public const string Ach_City5 = "Ach_City5";
	public const string Ach_City6 = "Ach_City6";
	public const string Ach_City7 = "Ach_City7";
	public const string Ach_City8 = "Ach_City8";
	
	public const string BoardIdKeys = "BoardIdKeys";
	
	public const string Evt_BuildingsConstructed = "Evt_BuildingsConstructed";
	public const string Evt_CarBonusesCollected = "Evt_CarBonusesCollected";
	public const string Evt_PlaneBonusesCollected = "Evt_PlaneBonusesCollected";
	public const string Evt_BoatBonusesCollected = "Evt_BoatBonusesCollected";
	public const string Evt_DoubleTimesStarted = "Evt_DoubleTimesStarted";
	public const string Evt_KeysCollected = "Evt_KeysCollected";
	
	// the platform's id of the signed-in player, null when signed out
	internal static string socialID { get { return GameCenter.localUserId; } }
	
	public static void Init(Action<bool> onAuth) {
		// Authenticate answers at once with a bool, so onAuth runs before Init returns; a null
		// onAuth is skipped and the result is only logged.
		bool signedIn = GameCenter.Authenticate();
		Debug.Log("NBSocial signed in: " + signedIn);
		if(onAuth != null)
			onAuth(signedIn);
	}
	
	/// <summary>
	/// steps is unsigned, so an event's count can only grow.
	/// </summary>
	public static void IncrementEvent(string id, uint steps) {
		GameCenter.IncrementEvent(id, steps);
	}
	
	public static void SubmitAchievement(string id, double progress) {
		GameCenter.ReportProgress(id, progress);
	}
	
	public static void SubmitScore(long score, string boardId) {
		GameCenter.ReportScore(score, boardId);
	}
	
	public static void ShowNativeAchievementsUI() {
		GameCenter.ShowAchievementsUI();
	}
}
