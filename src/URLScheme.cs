/*
 * Delivers incoming URLs to one static callback, either live through onOpenUrl or from a URL
 * stored in PlayerPrefs under "URLScheme_url". SetCallback creates a persistent host object
 * outside the editor, stores the callback and immediately checks for a pending URL. Resuming from
 * pause checks again.
 */
using UnityEngine;

public class URLScheme : MonoBehaviour 
{
	public static URLScheme instance;
    private static GameObject _go;
    private static System.Action<string> _urlCallback;
	
	private static void RefChecks()
    {
		// Creates the host object only once, and it survives scene loads so onOpenUrl and pause
		// events keep reaching it.
		if (_go == null)
		{
			_go = new GameObject("URLScheme");
			
            DontDestroyOnLoad(_go);

            instance = _go.AddComponent<URLScheme>();
        }
    }
	
    public static void SetCallback(System.Action<string> cback)
    {
		if(!Application.isEditor)
		{
        	//to prevent warnings from being added to clean scenes
			RefChecks();
		}

		_urlCallback = cback;
        // Must follow the assignment, because checkUrl returns early while no callback is set.
        checkUrl();
    }
	
	public static string URLPrefix = "bitcity";
	
	public void onOpenUrl(string msg)
	{
		if(!Application.isEditor)
		{
			//dump url in message props
			Debug.Log("URLScheme: onOpenUrl:"+msg);
			
			if (_urlCallback != null)
            {
				_urlCallback(msg);
			}
		}
	}
	
	static void checkUrl()
	{
		if (_urlCallback == null) return;
        
		Debug.Log("URLScheme: CheckURL:"+PlayerPrefs.GetString("URLScheme_url"));
		if(PlayerPrefs.HasKey("URLScheme_url"))
		{
            string url = PlayerPrefs.GetString("URLScheme_url");
            // The key is deleted and saved before the callback runs, so a stored URL is delivered
            // at most once.
            PlayerPrefs.DeleteKey("URLScheme_url");
            PlayerPrefs.Save();

            if (url != null)
                _urlCallback.Invoke(url);
        }
    }
	
	void OnApplicationPause(bool pauseStatus)
    {
		if(!Application.isEditor)
		{
			Debug.Log("URLScheme: OnApplicationPause:"+pauseStatus);
			// Only resuming (false) triggers a check, not the pause itself.
			if (pauseStatus == false)
			{
				checkUrl();
			}
		}
    }
}
