// Stand-in for the publisher's SDK (Tongjin): service start-up, exit and contact, video ads,
// notch-screen layout and platform switches. Headless, nothing is shown; every call is recorded
// in its class's public Calls list so that a run can read what the game asked for.
using System.Collections.Generic;

namespace TongjinSdk
{
	/// <summary>The SDK's entry point; Instance stays null until Create().</summary>
	public class SdkService
	{
		public static SdkService Instance { get; private set; }
		public static readonly List<string> Calls = new List<string>();

		public string appId;
		public string appSecret;
		public bool initialized;

		public static void Create()
		{
			Calls.Add("Create");
			Instance = new SdkService();
		}

		public void init(string appId, string secret)
		{
			Calls.Add("init " + appId);
			this.appId = appId;
			appSecret = secret;
			initialized = true;
		}
	}

	/// <summary>Leaving the game and the publisher's contact page.</summary>
	public class SdkManager
	{
		public static readonly SdkManager Instance = new SdkManager();
		public static readonly List<string> Calls = new List<string>();

		public void exitGame()
		{
			Calls.Add("exitGame");
		}

		public void showContact()
		{
			Calls.Add("showContact");
		}
	}

	/// <summary>Video ads: always ready; showing one shows nothing.</summary>
	public class AdManager
	{
		public static readonly AdManager Instance = new AdManager();
		public static readonly List<string> Calls = new List<string>();

		public bool isAdReady(int slot)
		{
			Calls.Add("isAdReady " + slot);
			return true;
		}

		public void showAd(int slot)
		{
			Calls.Add("showAd " + slot);
		}
	}

	/// <summary>Screen shape: a headless screen has no notch.</summary>
	public class ScreenManager
	{
		public static readonly ScreenManager Instance = new ScreenManager();
		public static readonly List<string> Calls = new List<string>();

		public bool IsExtendedNotchScreen
		{
			get
			{
				Calls.Add("IsExtendedNotchScreen");
				return false;
			}
		}

		/// <summary>The SDK's own node registry is not here; the request is only recorded.</summary>
		public void removeNode(string path)
		{
			Calls.Add("removeNode " + path);
		}
	}

	/// <summary>Platform switches: this platform offers the contact button.</summary>
	public class PlatformManager
	{
		public static readonly PlatformManager Instance = new PlatformManager();
		public static readonly List<string> Calls = new List<string>();

		public bool showContactButton()
		{
			Calls.Add("showContactButton");
			return true;
		}
	}
}

namespace Tongjin.TongjinSdk
{
	/// <summary>
	/// Placeholder: CloudMenu.cs imports this namespace but uses nothing from it; a namespace from
	/// another assembly only exists through a type in it, so this empty marker gives it a home.
	/// </summary>
	public static class NamespacePlaceholder
	{
	}
}
