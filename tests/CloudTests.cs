// The cloud menu's e-mail registration, switching device, cloud save on pause and resume,
// the deep link and the studio's gifts, through the game's own code and the game server's stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the cloud features through the game's menus, NBSync and GameServer. These cover e-mail
/// registration with a mailed code, moving a registered player to a second device, the save pushed
/// on pause and pulled on resume, registration by deep link, and gifts. The tests also call
/// GameServer directly to play another device. PushFromOtherDevice rewrites this player's server
/// save from a given base version, and AwakeFor backdates City's private _awakeTime before each
/// pause whose push is checked. Server saves carry a version number: a push names the version it
/// builds on, and the tests check which pushes are accepted and which save a resume keeps.
/// </summary>
public class CloudTests
{
	[Fact]
	public void CloudMenuRegistersAnEmailWithTheMailedCode()
	{
		var game = new TestGame();
		// The two closes clear the dialogs shown at start. The server already holds this player's
		// record.
		string menu = game.Run("press CloseTapped", "press CloseTapped", "press ShowCloudMenu", "show");
		Assert.Contains("pCodeLbl: " + Player.playerID, menu);
		Assert.NotNull(GameServer.FindPlayer(Player.playerID));

		// The e-mail button opens a dialog, its right button opens the keyboard, and the frames
		// let the request reach the server.
		string sent = game.Run("press EmailBtnTapped", "press RightButtonTapped", "type someone@example.com", "frames 15", "show");
		Assert.Contains("已经发送了一封激活邮件！", sent);
		// Single also checks that exactly one mail went out.
		GameServer.Mail mail = GameServer.Outbox().Single();
		Assert.Equal("someone@example.com", mail.to);
		Assert.Contains(mail.code, game.Run("outbox"));
		game.Run("press RightButtonTapped", "frames 6");

		// After the first mail, the e-mail button opens the keyboard for the code.
		string done = Enter(game, mail.code);
		Assert.Contains("注册完成", done);
		Assert.Contains("pEmailLbl: someone@example.com", done);
		Assert.True(Player.playerRegistered);
		Assert.Equal("someone@example.com", GameServer.FindPlayer(Player.playerID).email);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ExpiredWrongEmptyOrUsedCodeChangesNothing()
	{
		var game = new TestGame();
		string id = Player.playerID;
		game.Run("press CloseTapped", "press CloseTapped", "press ShowCloudMenu", "press EmailBtnTapped", "press RightButtonTapped",
			"type someone@example.com", "frames 15", "press RightButtonTapped", "frames 6");
		string expired = GameServer.Outbox().Last().code;
		// With the clock 25 hours ahead, the code is past its 24 hours and refused. The clock is
		// then put back.
		GameServer.clock = () => DateTime.UtcNow.AddHours(25);
		Assert.Contains("激活错误。", Enter(game, expired));
		GameServer.clock = () => DateTime.UtcNow;

		// Typing the address again requests a fresh code, which differs from the expired one.
		Enter(game, "someone@example.com");
		string code = GameServer.Outbox().Last().code;
		Assert.NotEqual(expired, code);
		Assert.Contains("激活错误。", Enter(game, "ZZZZZZ"));
		Assert.Contains("激活错误。", Enter(game, string.Empty));
		// The refused attempts leave the player's ID, registration and server e-mail unchanged.
		Assert.Equal(id, Player.playerID);
		Assert.False(Player.playerRegistered);
		Assert.Null(GameServer.FindPlayer(id).email);

		// The refused entries used nothing up: the code still works within its 24 hours, once.
		GameServer.clock = () => DateTime.UtcNow.AddHours(23);
		Assert.Contains("注册完成", Enter(game, code));
		// The same code used again by deep link is refused, and the registered e-mail stays.
		City.HandleUrl(URLScheme.URLPrefix + "://x/register/" + code);
		Assert.Contains("激活错误。", game.Run("frames 15", "show"));
		Assert.Equal("someone@example.com", Player.playerEmail);
	}

	[Fact]
	public void SecondDeviceSwitchesToTheRegisteredPlayerAndLoadsItsSave()
	{
		// The first device uses the server kept in the second device's data folder, where the second
		// one finds it by default: it takes a player there, registers it and pushes its save on pause.
		string secondDir = Path.Combine(Path.GetTempPath(), "citytest_" + Guid.NewGuid().ToString("N"));
		var first = new TestGame();
		GameServer.dataFolder = secondDir;
		// With the ID cleared, getPlayerIDIfNeeded takes a new player from the server in that
		// folder.
		Player.playerID = null;
		NBSync.getPlayerIDIfNeeded();
		string id = Player.playerID;
		bool newDevice;
		// The code is requested and redeemed straight through the server, and the matching local
		// fields are then set by hand.
		GameServer.RequestCode(id, Player.playerSalt, "same@example.com", out newDevice);
		string ignored;
		Assert.True(GameServer.RedeemCode(GameServer.Outbox().Last().code, out ignored, out ignored, out ignored));
		Player.playerRegistered = true;
		Player.playerEmail = "same@example.com";
		Player.taps = 5;
		AwakeFor(3);
		first.Run("pause");

		var second = new TestGame(secondDir);
		// The second device starts with its own new player.
		Assert.NotEqual(id, Player.playerID);
		second.Run("press CloseTapped", "press CloseTapped", "press ShowCloudMenu", "press EmailBtnTapped", "press RightButtonTapped",
			"type same@example.com", "frames 15", "press RightButtonTapped", "frames 6");
		// A code for an address already in use offers the switch (同步) instead of finishing
		// registration.
		string offer = Enter(second, GameServer.Outbox().Last().code);
		Assert.Contains("这个电邮地址已经被用于激活先前设备", offer);
		Assert.Contains("rightButtonLabel: 同步", offer);

		// Syncing adopts the first device's ID and its pushed save: 5 taps, save version 1.
		second.Run("press RightButtonTapped", "frames 15");
		Assert.Equal(id, Player.playerID);
		Assert.True(Player.playerRegistered);
		Assert.Equal("same@example.com", Player.playerEmail);
		Assert.Equal(5, Player.taps);
		Assert.Equal(1, NBSync.saveVersion);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PausePushesAndResumePullsABetterServerSave()
	{
		var game = new TestGame();
		Player.taps = 3;
		AwakeFor(3);
		game.Run("pause");
		GameServer.PlayerRecord rec = GameServer.FindPlayer(Player.playerID);
		// The first push creates version 1 with the 3 taps.
		Assert.Equal(1, rec.version);
		Assert.Equal(3, (int)JObject.Parse(rec.save)["pTaps"]);

		// The other device's push on version 1 becomes version 2 with 10 taps.
		Assert.Equal(2, PushFromOtherDevice(10, "1.0.0", 1));
		// With pTaps the only field changed, the server's 10 replaces the local 3, and version 2
		// is recorded.
		game.Run("resume", "frames 2");
		Assert.Equal(10, Player.taps);
		Assert.Equal(2, NBSync.saveVersion);
		Assert.NotNull(City.instance);
	}

	[Fact]
	public void WorseServerSaveIsKeptLocalAndAPushOnANewerOneIsRefused()
	{
		var game = new TestGame();
		Player.taps = 3;
		AwakeFor(3);
		game.Run("pause");
		PushFromOtherDevice(2, "1.0.0", 1);
		game.Run("resume", "frames 2");
		// Against the server's 2, the local 3 taps are kept, but the version is still taken as 2.
		Assert.Equal(3, Player.taps);
		Assert.Equal(2, NBSync.saveVersion);

		// Another device pushes on top; this one's push, made on the older version, is refused.
		PushFromOtherDevice(2, "1.0.0", 2);
		AwakeFor(3);
		// This device's push still names version 2, so it is refused and the server keeps 2 taps
		// at version 3.
		game.Run("pause");
		GameServer.PlayerRecord rec = GameServer.FindPlayer(Player.playerID);
		Assert.Equal(3, rec.version);
		Assert.Equal(2, (int)JObject.Parse(rec.save)["pTaps"]);

		// Once it has pulled (and kept its own), its push goes through.
		game.Run("resume", "frames 2");
		AwakeFor(3);
		game.Run("pause");
		rec = GameServer.FindPlayer(Player.playerID);
		Assert.Equal(4, rec.version);
		Assert.Equal(3, (int)JObject.Parse(rec.save)["pTaps"]);
	}

	[Fact]
	public void SaveFromANewerBuildIsRefusedWithItsDialog()
	{
		var game = new TestGame();
		Player.taps = 3;
		AwakeFor(3);
		game.Run("pause");
		// A save marked with a newer game version is shown in a dialog and not loaded, so the
		// local taps and version stay.
		PushFromOtherDevice(10, "9.0.0", 1);
		string shown = game.Run("resume", "frames 2", "show");
		Assert.Contains("newer version of the game (9.0.0)", shown);
		Assert.Equal(3, Player.taps);
		Assert.Equal(1, NBSync.saveVersion);
	}

	[Fact]
	public void DeepLinkStoredBeforeTheStartRegistersItsCodeOnce()
	{
		var game = new TestGame();
		Player.taps = 1;
		AwakeFor(3);
		game.Run("pause");
		string id = Player.playerID;
		bool newDevice;
		Assert.True(GameServer.RequestCode(id, Player.playerSalt, "link@example.com", out newDevice));
		string url = URLScheme.URLPrefix + "://x/register/" + GameServer.Outbox().Last().code;
		// The link is stored as if the app had been opened by it, and the restart handles it at
		// start.
		PlayerPrefs.SetString("URLScheme_url", url);

		string shown = game.Restart().Run("frames 2", "show");
		Assert.Contains("注册完成", shown);
		Assert.Equal(id, Player.playerID);
		Assert.True(Player.playerRegistered);
		Assert.Equal("link@example.com", Player.playerEmail);
		// The stored link is removed once handled.
		Assert.False(PlayerPrefs.HasKey("URLScheme_url"));

		PlayerPrefs.SetString("URLScheme_url", url);
		// The same link stored again is refused, because its code is used up.
		Assert.Contains("激活错误。", game.Restart().Run("frames 2", "show"));
	}

	[Fact]
	public void StudioGiftsShowAtStartAndOnResume()
	{
		var game = new TestGame();
		Player.taps = 1;
		AwakeFor(3);
		game.Run("pause");
		string id = Player.playerID;
		// Gifts are a kind letter and an amount (k keys, b bux, c coins, d double time).
		GameServer.AddGift(id, "k:5", "1");
		GameServer.AddGift(id, "k:7", "2");
		GameServer.AddGift(id, "b:100", "1");
		GameServer.AddGift(id, "c:1000", "1");
		GameServer.AddGift(id, "d:1", "1");

		var again = game.Restart();
		// Each gift opens its own dialog, and its right button collects it before the next one
		// shows.
		Assert.Contains("VelreBex sent you 5 Keys", again.Run("frames 2", "show"));
		again.Run("press RightButtonTapped", "frames 6");
		Assert.Equal(5, Player.keys);
		Assert.Contains("VelreBex sent you 100 Bux", again.Run("show"));
		again.Run("press RightButtonTapped", "frames 6");
		Assert.Equal(100, Player.bux);
		Assert.Contains("VelreBex sent you 1,000 Coins", again.Run("show"));
		double coins = Player.coins;
		again.Run("press RightButtonTapped", "frames 6");
		Assert.Equal(coins + 1000, Player.coins, 0);
		Assert.Contains("VelreBex sent you Infinite Double Time", again.Run("show"));
		Assert.True(Player.infinite);
		// No further dialog follows, and the keys stay at 5, so the k:7 gift neither showed nor
		// paid.
		Assert.DoesNotContain("dialog:", again.Run("press RightButtonTapped", "frames 6", "show"));
		Assert.Equal(5, Player.keys);

		GameServer.AddGift(id, "k:1", "1");
		// A gift added while the game runs arrives on the next pause and resume, and the server's
		// list is then empty.
		Assert.Contains("VelreBex sent you 1 Key", again.Run("pause", "resume", "frames 2", "show"));
		Assert.Empty(GameServer.FindPlayer(id).gifts);
	}

	[Fact]
	public void MalformedGiftStopsItsBatchAndLaterGiftsStillArrive()
	{
		var game = new TestGame();
		string id = Player.playerID;
		GameServer.AddGift(id, "k:2", "1");
		// This amount does not parse. The FormatException is recorded by the host, the key gift
		// before it still pays, and the bux gift after it does not.
		GameServer.AddGift(id, "c:1x5", "1");
		GameServer.AddGift(id, "b:9", "1");
		string shown = game.Run("pause", "resume", "frames 2", "show");
		Assert.Contains(EngineHost.Exceptions, e => e is FormatException);
		Assert.Contains("VelreBex sent you 2 Keys", shown);
		Assert.DoesNotContain("dialog:", game.Run("press RightButtonTapped", "frames 6", "show"));
		Assert.Equal(2, Player.keys);
		Assert.Equal(0, Player.bux);

		// A gift added later comes through on the next resume.
		GameServer.AddGift(id, "b:9", "1");
		Assert.Contains("VelreBex sent you 9 Bux", game.Run("pause", "resume", "frames 2", "show"));
	}

	/// <summary>Types TEXT on the cloud menu's keyboard (after the first e-mail, the e-mail button opens it) and shows the answer, then closes it.</summary>
	static string Enter(TestGame game, string text)
	{
		string shown = game.Run("press EmailBtnTapped", "type " + text, "frames 15", "show");
		// The answer dialog is closed so the next call starts again from the cloud menu.
		game.Run("press RightButtonTapped", "frames 6");
		return shown;
	}

	/// <summary>Another device of the same player pushes this player's server save with other taps and version string.</summary>
	static int PushFromOtherDevice(int taps, string ver, int baseVersion)
	{
		// The player's current server save is changed in two fields and pushed on top of
		// baseVersion. The push must be accepted, and the new version is returned.
		JObject save = JObject.Parse(GameServer.FindPlayer(Player.playerID).save);
		save["pTaps"] = taps;
		save["pVer"] = ver;
		int version;
		Assert.True(GameServer.PushSave(Player.playerID, Player.playerSalt, save.ToString(), baseVersion, out version));
		return version;
	}

	static void AwakeFor(double seconds)
	{
		// The private field is set to now minus the seconds in ticks, so 3 seconds sets it
		// 30,000,000 ticks back.
		typeof(City).GetField("_awakeTime", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(City.instance, DateTime.Now.Ticks - (long)(seconds * TimeSpan.TicksPerSecond));
	}
}
