// Stand-in for the publisher's SDK (Tongjin): service start-up, exit and contact, video ads,
// notch-screen layout and platform switches. Headless, nothing is shown; each request that the game
// makes writes one line to the log (stderr), as the device stand-ins do. exitGame ends the app.
using UnityEngine;

namespace TongjinSdk
{
	/// <summary>The SDK's entry point; Instance stays null until Create().</summary>
	public class SdkService
	{
		public static SdkService Instance { get; private set; }

		public static void Create()
		{
			Instance = new SdkService();
		}

		public void init(string appId, string secret)
		{
			Debug.Log("SdkService: init " + appId);
		}
	}

	/// <summary>Leaving the game and the publisher's contact page.</summary>
	public class SdkManager
	{
		public static readonly SdkManager Instance = new SdkManager();

		/// <summary>On the device the SDK ends the app here.</summary>
		public void exitGame()
		{
			Debug.Log("SdkManager: exitGame");
			Application.Quit();
		}

		public void showContact()
		{
			Debug.Log("SdkManager: showContact");
		}
	}

	/// <summary>Video ads: always ready; showing one shows nothing.</summary>
	public class AdManager
	{
		public static readonly AdManager Instance = new AdManager();

		public bool isAdReady(int slot)
		{
			return true;
		}

		public void showAd(int slot)
		{
			Debug.Log("AdManager: showAd " + slot);
		}
	}

	/// <summary>Screen shape: a headless screen has no notch.</summary>
	public class ScreenManager
	{
		public static readonly ScreenManager Instance = new ScreenManager();

		public bool IsExtendedNotchScreen
		{
			get { return false; }
		}

		/// <summary>The SDK's own node registry is not here; the request is only logged.</summary>
		public void removeNode(string path)
		{
			Debug.Log("ScreenManager: removeNode " + path);
		}
	}

	/// <summary>Platform switches: this platform offers the contact button.</summary>
	public class PlatformManager
	{
		public static readonly PlatformManager Instance = new PlatformManager();

		public bool showContactButton()
		{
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
