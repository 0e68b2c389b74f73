using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Photo mode overlay; hides UI, letterboxes portrait screens and hands the captured texture to
/// sharing, or to a desktop PNG in the editor.
/// </summary>
public class BokehCanvas : MonoBehaviour {
  public static BokehCanvas instance;

  public GameObject doneGO;
  public GameObject shutterGO;
  public GameObject watermarkGO;
  public GameObject rotateGO;
  public Image shutterFlash;
  public RectTransform topBarRT;
  public RectTransform botBarRT;

  Texture2D pendingScreenshot;

  // cam transform before setting up for screenshot
  Vector3 origCamPos;
  Quaternion origCamRot;

  void Awake() {
    instance = this;
    ShowBokeh(false);
  }

  public static void ShowBokeh(bool vis) {
    // Lot hints below are toggled on both show and hide, so this must run for vis false too.
    instance.gameObject.SetActive(vis);
    if (vis) {
      // size up the bars according to the dimension to remain the same aspect ratio
      if (Screen.width > Screen.height) {
        instance.topBarRT.gameObject.SetActive(false);
        instance.botBarRT.gameObject.SetActive(false);
      } else {
        float wPer = (float)Screen.width / (float)Screen.height;
        Debug.Log("Screen.width: " + Screen.width);
        Debug.Log("sizeDelta.x: " + instance.GetComponent<RectTransform>().sizeDelta.x);
        Debug.Log("sizeDelta.y: " + instance.GetComponent<RectTransform>().sizeDelta.y);
        Debug.Log("wPer: " + (wPer));
        Debug.Log("wPer in pixels: " + (wPer * Screen.height));
        // Each bar takes half the leftover height, e.g. 1080x1920 gives wPer 0.5625 and barHeight
        // about 0.219.
        float barHeight = (1f - wPer) / 2f; // in percentage
        Debug.Log("barHeight %: " + barHeight);
        instance.botBarRT.anchorMax = new Vector2(1f, barHeight);
        instance.topBarRT.anchorMin = new Vector2(0f, 1 - barHeight);

        // height in % of the bar
        RectTransform watermarkRT = instance.watermarkGO.GetComponent<RectTransform>();
        float watermarkPerHeight = barHeight / 3f;
        // Converts the height fraction into a width fraction so the watermark stays square in
        // pixels.
        float watermarkPerWidth = watermarkPerHeight * Screen.height / Screen.width;
        watermarkRT.anchorMin = new Vector2(1f - watermarkPerWidth, barHeight);
        watermarkRT.anchorMax = new Vector2(1f, barHeight + watermarkPerHeight);
      }

      // stash the current position and rotation of the camera
      instance.origCamPos = Camera.main.transform.position;
      instance.origCamRot = Camera.main.transform.rotation;
      instance.rotateGO.GetComponentInChildren<TextMeshProUGUI>().text = Mathf.RoundToInt(Camera.main.transform.eulerAngles.x).ToString();
      instance.shutterFlash.color = new Color(1, 1, 1, 0);

    }

    // no land lot hints when in bokeh view
    if (City.instance != null && City.instance.lots != null) {
      for (int i = 0; i < City.instance.lots.Length; i++) {
        if (City.instance.lots[i].IsEmpty()) {
          City.instance.lots[i].gameObject.GetComponentInChildren<MeshRenderer>().enabled = !vis;
        }
      }
    }
  }

	// Use this for initialization
	void Start() {
		
	}
	
	// Update is called once per frame
	void Update() {
    if (shutterFlash.gameObject.activeInHierarchy) {
      float a = shutterFlash.color.a;
      // Fades about one thirtieth of alpha per frame, so the flash lasts roughly 30 frames.
      a -= (1f / 30f);
      if (a < 0f) {
        shutterFlash.gameObject.SetActive(false);
        
        // here is where we have to invoke the share
        if (pendingScreenshot != null) {
          NBShareManager.Share("城市改造王！", pendingScreenshot);
          pendingScreenshot = null;
        }
      }
      shutterFlash.color = new Color(1f, 1f, 1f, a);
    }
    if (Input.GetKeyDown(KeyCode.Escape)) {
      HandleDoneButton();
    }

    // Refreshed every frame because touch camera movement can also change the tilt (the
    // shutter hides rotateGO until the shot is taken).
    rotateGO.GetComponentInChildren<TextMeshProUGUI>(true).text = Mathf.RoundToInt(Camera.main.transform.eulerAngles.x).ToString();
  }

  public void HandleDoneButton() {
    Debug.Log("Done pressed!");
    City.instance.ToggleBokeh();

    // jump back to where we were before
    Camera.main.transform.position = origCamPos;
    Camera.main.transform.rotation = origCamRot;
  }

  public void HandleShutterButton() {
    Debug.Log("Shutter pressed!");
    doneGO.SetActive(false);
    shutterGO.SetActive(false);
    shutterFlash.gameObject.SetActive(false);
    rotateGO.SetActive(false);
    watermarkGO.SetActive(true);
    // Controls and flash are hidden and the watermark shown before capture so the shot contains
    // only the scene and watermark.
    pendingScreenshot = null; // will be set in callback
    TouchCamera.StartScreenshot(onScreenTaken, onScreenComplete, true);
  }

  // rotates the camera 5 degs
  public void HandleRotateButton() {
    Vector3 lookAt = TouchCamera.LookingAtXZ();

    float curAng = Camera.main.transform.rotation.eulerAngles.x;
    Quaternion newRot = new Quaternion();
    // Tilt steps down 5 degrees and wraps to 45 once it reaches 15 or below; yaw is held at 45.
    if (curAng <= 15f) {
      newRot.eulerAngles = new Vector3(45, 45, 0); // wrap angle back to 45 
    } else {
      newRot.eulerAngles = new Vector3(curAng - 5f, 45, 0);
    }
    Camera.main.transform.rotation = newRot;
    

    // show the rotate angle
    rotateGO.GetComponentInChildren<TextMeshProUGUI>().text = Mathf.RoundToInt(Camera.main.transform.eulerAngles.x).ToString();

    // Re-centres on the point looked at before the tilt, so the subject stays in frame.
    TouchCamera.CenterOn(lookAt);
  }

  void onScreenTaken () {
    doneGO.SetActive(true);
    shutterGO.SetActive(true);
    shutterFlash.gameObject.SetActive(true);
    watermarkGO.SetActive(false);
    rotateGO.SetActive(true);
  }

  void onScreenComplete(Texture2D tex) {
    // trigger flash
    instance.shutterFlash.color = new Color(1f, 1f, 1f, 1f);

    // play shutter shound
    NBSoundManager.PlaySound("shutter");
    Debug.Log("onScreenComplete: " + tex.width + "," + tex.height);
    if (Application.isEditor) { // just save to the desktop dir

      byte[] bytes = tex.EncodeToPNG();
      string sPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
      string timeS = DateTime.Now.ToShortDateString().Replace('/', '-') + "_" + DateTime.Now.ToLongTimeString().Replace(':', '-');
      string screenPath = Path.Combine(sPath, "BitCity_" + timeS + ".png");
      Debug.Log("screenPath: " + screenPath);
      FileStream fs = File.Open(screenPath, FileMode.Create);
      new BinaryWriter(fs).Write(bytes);
      fs.Close();
     
    } else { // set local variable here and then in the Update() callback
      // Outside the editor the texture is kept until the flash fade in Update triggers the share.
      pendingScreenshot = tex;
    }
  }


}
