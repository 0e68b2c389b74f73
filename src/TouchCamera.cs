/*
 * Moves an orthographic camera with one-finger panning that keeps its momentum and two-finger
 * pinch zooming, and offers static helpers that project screen points onto the y=0 ground plane,
 * re-center the camera and capture screenshots. Start fills the static instance and cachedCamera,
 * which the static helpers depend on. Update does nothing while a dialog or HUD menu is open.
 * oldTouchPositions carries gesture state between frames: neither slot set means no gesture, only
 * slot 0 set means a pan, and both set means a pinch.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchCamera : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// Nullable so an empty slot can mark the first frame of a gesture, which records positions
    /// without moving the camera.
    /// </summary>
    Vector2?[] oldTouchPositions = {
        null,
        null
    };
    Vector2 oldTouchVector;
    float oldTouchDistance;
    /// <summary>
    /// Measured in screen pixels per frame and turned into world units with orthographicSize /
    /// pixelHeight * 2: at size 500 and 1000 px high, one pixel is one world unit.
    /// </summary>
    Vector2 vel;
    bool noDrag;
    public static TouchCamera instance;
    public static float Distance = 500;
    public static Camera cachedCamera;

	// Max and Min Orthographic size.
	static float ORTHO_MAX = 2500f;
    static float ORTHO_MIN = 100f;

    /// <summary> Get center point in world (assumes xyz=0). </summary>
    public static Vector3 LookingAtXZ()
    {
        var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		Plane plane = new Plane(Vector3.up, Vector3.zero);
        float dist = 0f;
        // Returns Vector3.zero when the ray never meets the plane, for instance when it runs
        // parallel to the ground.
        if (plane.Raycast(ray, out dist)) {
            return (ray.GetPoint(dist));
        }

        return Vector3.zero;
    }

    /// <summary> Get top-center screen point in world (assumes xyz=0). </summary>
    public static Vector3 ScreenTopXZ()
    {
        var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height*1f, 0));
		Plane plane = new Plane(Vector3.up, Vector3.zero);
        float dist = 0f;
        if (plane.Raycast(ray, out dist)) {
            return (ray.GetPoint(dist));
        }

        return Vector3.zero;
    }

    /// <summary> Get bottom-center screen point in world (assumes xyz=0). </summary>
    public static Vector3 ScreenBotXZ()
    {
        var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, 0, 0));
		Plane plane = new Plane(Vector3.up, Vector3.zero);
        float dist = 0f;
        if (plane.Raycast(ray, out dist)) {
            return (ray.GetPoint(dist));
        }

        return Vector3.zero;
    }

    static Vector3 targetFocusPoint;

	public static void CenterOn(GameObject objectToCenter) {
		// Keeps the rotation and places the camera Distance units back along its forward axis, so
		// the target ends up in the middle of the view.
		TouchCamera.cachedCamera.transform.position = objectToCenter.transform.position - TouchCamera.cachedCamera.transform.rotation * Vector3.forward * TouchCamera.Distance;
	}

    public static void CenterOn(Vector3 worldPos) {
		TouchCamera.cachedCamera.transform.position = worldPos - TouchCamera.cachedCamera.transform.rotation * Vector3.forward * TouchCamera.Distance;
    }

	void Start() {
        instance = this;
		cachedCamera = this.GetComponent<Camera>();
	}

    public static void ClearVelocities() {
        // No-op until Start has set instance.
        if(instance != null) {
            instance.ClearTouches();
            instance.vel = Vector2.zero;
        }
    }

    public void ClearTouches() {
        oldTouchPositions[0] = null;
        oldTouchPositions[1] = null;
    }

	static Vector3 oPos;

    public void OnPointerClick( PointerEventData eventData ) {
        
		Debug.Log ("OnPointerClick !!!!!!");

		Debug.Log (eventData.button);
    }

	static float targetOrthographicSize;

	void Update() {

		if (NavController.IsShowingDialog() || Hud.instance.showingMenu != null) return;

        if (Input.touchCount == 0)
        {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
            // After release, speeds below one pixel per frame snap to zero. Faster ones shrink by
            // vel / (300 * unscaledDeltaTime) per frame, about a fifth per frame at 60 fps, and
            // keep moving the camera.
            if (Mathf.Abs(vel.x)<1 && Mathf.Abs(vel.y)<1)
            {
                vel = Vector2.zero;
            }
            else
            {
                vel += (Vector2.zero-vel) /  (60 * Time.unscaledDeltaTime * 5);
                transform.position += transform.TransformDirection((Vector3)vel * cachedCamera.orthographicSize / cachedCamera.pixelHeight * 2f);
            }
            noDrag = false;
        }
        else if (Input.touchCount == 1)
        {
            // A touch in the bottom HUD strip never drags and only lets momentum decay. A touch
            // that begins there sets noDrag, which blocks panning until every finger lifts, even
            // if the finger slides up.
            if (Input.GetTouch(0).position.y < Hud.BotHudHeight)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    noDrag = true;
                }
                vel += (Vector2.zero - vel) / (60 * Time.unscaledDeltaTime * 5);
                transform.position += transform.TransformDirection((Vector3)vel * cachedCamera.orthographicSize / cachedCamera.pixelHeight * 2f);

            }
            else if (oldTouchPositions[0] != null && oldTouchPositions[1] == null)
            {
                if (noDrag) return;
                Vector2 tempPosition = Input.GetTouch(0).position;
                if (oldTouchPositions[0] != null)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        // On a fresh touch the velocity jumps to this frame's delta. Otherwise it
                        // moves a third of the way toward it: vel (0,0) with delta (9,0) becomes
                        // (3,0).
                        vel = (Vector2)(oldTouchPositions[0] - tempPosition);
                    }
                    else
                    {
                        vel = vel + ((Vector2)(oldTouchPositions[0] - tempPosition) - vel) / 3;
                    }
                }
                // The camera moves by old minus new position, so the scene follows the finger.
                transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] - tempPosition) * cachedCamera.orthographicSize / cachedCamera.pixelHeight) * 2f);
                oldTouchPositions[0] = tempPosition;
            }
            else
            {
                // The first frame of a touch, or one finger left after a pinch, only records the
                // position, so there is no jump on the next frame.
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = null;
            }
        }
        // Plain if, not else-if: this runs on frames where the touch count is two or more.
        if (Input.touchCount >= 2)
        {
            if (oldTouchPositions[1] == null)
            {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else
            {

                Vector2 screen = new Vector2(cachedCamera.pixelWidth, cachedCamera.pixelHeight);

                Vector2[] newTouchPositions = { Input.GetTouch(0).position, Input.GetTouch(1).position };
                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;

                // Shifts by the old finger midpoint's offset from screen center at the old zoom,
                // then subtracts the new midpoint's offset at the new zoom, so the world point
                // under the fingers stays under them.
                transform.position += transform.TransformDirection(((Vector3)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * cachedCamera.orthographicSize / screen.y)));

                // Spreading the fingers from 200 to 400 px halves the size, which zooms in. The
                // result is then clamped to 100–2500.
                cachedCamera.orthographicSize *= oldTouchDistance / newTouchDistance;
                if (cachedCamera.orthographicSize < ORTHO_MIN)
                {
                    cachedCamera.orthographicSize = ORTHO_MIN;
                }
                if (cachedCamera.orthographicSize > ORTHO_MAX)
                {
                    cachedCamera.orthographicSize = ORTHO_MAX;
                }
                transform.position -= transform.TransformDirection(((Vector3)((newTouchPositions[0] + newTouchPositions[1] - screen) * cachedCamera.orthographicSize / screen.y)));

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;
            }
        }
    }
	
    static System.Action<Texture2D> onScreenshotComplete;
    static System.Action onScreenshotTaken;

    public ScriptableObject tiltShift;

    /// <summary>
    /// Uses a coroutine to grab a screenshot and resume when done.
    /// </summary>
    public static void StartScreenshot(System.Action onTaken, System.Action<Texture2D> onCompleted, bool square = false) {
        
        Debug.Log ("StartScreenshot... _instance:" + instance);
        
        // The callbacks are static, so a second call before the first capture finishes replaces
        // them.
        onScreenshotTaken = onTaken;
        onScreenshotComplete = onCompleted;

        // Needs instance to be set, because a static method cannot start a coroutine by itself.
        instance.StartCoroutine(DoTakeScreenshot(square));
    }

    /// <summary>
    /// Gets the screenshot at the end of the frame.
    /// </summary>
    /// <returns>Null while waiting for screenshot</returns>
    public static IEnumerator DoTakeScreenshot(bool square = false) {

        Debug.Log ("Waiting for end of frame...");

		// Waiting for the end of the frame makes ReadPixels read the finished frame.
		yield return new WaitForEndOfFrame();

        var screenWidth = Screen.width;
        var screenHeight = Screen.height;

        if(square) {
            screenHeight = screenWidth;
        }

        var tex = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);

        if (square) {
            // A square capture reads a centered band: on 1080x1920 the read starts at y = (1920 -
            // 1080) / 2 = 420.
            tex.ReadPixels(new Rect(0, (Screen.height - screenHeight) / 2, screenWidth, screenHeight), 0, 0);
        } else {
            tex.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
        }
        // Apply uploads the pixels read into the texture so it can be used for rendering.
        tex.Apply();

        // onTaken runs before onCompleted, and each is skipped when null.
        if (onScreenshotTaken != null) {
           onScreenshotTaken();
        }

        if(onScreenshotComplete != null)
            onScreenshotComplete(tex);
    }


}
