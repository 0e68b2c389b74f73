using UnityEngine;

/// <summary>
/// Sound effects and music. Clips load from Resources ("Sounds/NAME", "Music/trackN") and play
/// through AudioSources on one persistent object. A muted channel plays nothing; the mute flags
/// are kept in PlayerPrefs. When a track has finished, the next one starts.
/// </summary>
public class NBSoundManager {
	public static int _numTracks = 3;
	
	static string _musicKey = "musicMuted";
	static string _sfxKey = "sfxMuted";
	
	static GameObject _go;
	static AudioSource _sfxSource, _musicSource;
	static int _curTrack = 0;
	
	public static bool isMusicMuted {
		get { return PlayerPrefs.GetInt(_musicKey) == 1; }
		set {
			PlayerPrefs.SetInt(_musicKey, value ? 1 : 0);
			if(value) {
				if(_go != null)
					_musicSource.Stop();
			} else {
				PlayMusicTrack(_curTrack);
			}
		}
	}
	
	public static bool isSFXMuted {
		get { return PlayerPrefs.GetInt(_sfxKey) == 1; }
		set { PlayerPrefs.SetInt(_sfxKey, value ? 1 : 0); }
	}
	
	public static void Init() {
		if(_go == null) {
			_go = new GameObject("NBSoundManager");
			Object.DontDestroyOnLoad(_go);
			_sfxSource = _go.AddComponent<AudioSource>();
			_musicSource = _go.AddComponent<AudioSource>();
		}
	}
	
	public static void PlaySound(string name) {
		if(isSFXMuted)
			return;
		Init();
		_sfxSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
	}
	
	public static void PlayMusicTrack(int track) {
		_curTrack = track;
		if(isMusicMuted)
			return;
		Init();
		_musicSource.clip = Resources.Load<AudioClip>("Music/track" + track);
		_musicSource.Play();
	}
	
	public static void CheckTrackComplete() {
		if(isMusicMuted || _go == null || _musicSource.isPlaying)
			return;
		PlayMusicTrack((_curTrack + 1) % _numTracks);
	}
}
