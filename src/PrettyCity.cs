/*
 * Records the running game as a numbered PNG frame sequence with a scripted camera move, in the
 * Unity editor only. Outside the editor the object disables itself in Awake, and the static
 * queries report false.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

public class PrettyCity : MonoBehaviour {
	public int frameRate = 30;
	public float timeScale = 1f;
	private string desktopPath;
	private string capturePath;
	public string folder = "ScreenshotFolder";
	public bool recording = false;
	public float camDx = 0;
	public float camDy = 0;
	public float camDZ = 0;
	public float zoomDx = 0;
	public UnityStandardAssets.ImageEffects.TiltShift tiltShift;
	public GameObject bokehCanvas;
	
	uint capFrames = 0;

	void Awake() {
		_instance = this;
		
		if(!Application.isEditor) {
			gameObject.SetActive(false);
			return;
		}
	}
	
	void Start () {

	}
	private static PrettyCity _instance;

	/// <summary>
	/// Returns false when no instance has run Awake.
	/// </summary>
	public static bool IsRecording() {
		if(_instance == null)
			return false;
		return _instance.recording;
	}
	
	public static bool IsActive() {
		if(!Application.isEditor || _instance == null)
			return false;
		return _instance.gameObject.activeSelf;
	}
	
	// Update is called once per frame
	void Update () {	
		if(!Application.isEditor) {
			return;
		}
		Application.runInBackground = recording;
		if(recording) {
			// The first recording frame only sets things up. It picks the first free desktop
			// folder among folder, folder1, folder2 and so on, fixes the capture rate and raises
			// quality; frames are captured from the next Update.
			if(capFrames == 0) {
				Player.boostLeft = 6000000000;
				desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				capturePath = desktopPath + Path.DirectorySeparatorChar + folder;
				int folderNum = 0;
				while(Directory.Exists(capturePath)) {
					folderNum++;
					capturePath = desktopPath + Path.DirectorySeparatorChar + folder + folderNum;
				}
				Directory.CreateDirectory(capturePath);
				// With captureFramerate set, game time advances 1/frameRate per rendered frame,
				// however slow each capture is.
				Time.captureFramerate = frameRate;
				bokehCanvas.SetActive(false);
				QualitySettings.antiAliasing = 8;
				QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
				tiltShift.enabled = true;
				capFrames = 1;
			} else {
				Time.timeScale = timeScale;
				// {1:D04} pads the counter, so the first file is frame_0001.png.
				Application.CaptureScreenshot(string.Format("{0}/frame_{1:D04}.png", capturePath, capFrames++));
				// Camera speeds are per second of output; for example, camDx 30 at frameRate 30
				// moves one unit per frame.
				Camera.main.transform.Translate(new Vector3(camDx
				                                            * (1f / (float)frameRate), 
				                            camDy
				                            * (1f / (float)frameRate), 
				                            camDZ
				                            * (1f / (float)frameRate)));
				Camera.main.orthographicSize += zoomDx * (1f / (float)frameRate);
			}
		} else if(capFrames > 0) {
			// Resetting makes the next recording create a fresh folder; game time follows real time
			// again.
			capFrames = 0;
			Time.captureFramerate = 0;
		}
	}
}
