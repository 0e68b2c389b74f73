/*
 * Runs a secondary camera that copies the main camera's orthographic size and trims its clip
 * planes each frame to the visible ground. While a non-tutorial menu is shown, it renders one
 * half-resolution frame into freezeTex and then culls everything. OnPostRender blits that frozen
 * frame to the screen each time. When the menu closes, the culling mask is restored and the
 * texture destroyed.
 */
using UnityEngine;

public class ChildCamera : MonoBehaviour
{
	public UnityStandardAssets.ImageEffects.Blur blurEffect;

	public RenderTexture freezeTex;

	private int oMask;

	private int fMask;

	public static Camera thisCam;

	private Plane[] planes;

	private Plane nearPlane;

	private Plane farPlane;

	private float nearDist;

	private float farDist;

	private void Awake()
	{
		thisCam = base.gameObject.GetComponent<Camera>();
		oMask = thisCam.cullingMask;
		fMask = 1 << LayerMask.NameToLayer("FreezeFrame");
	}

	private void Update()
	{
	}

	private void OnPostRender()
	{
		// The target is null, so the frozen frame is copied to the screen in place of a live
		// render.
		if (freezeTex != null && (Hud.instance.showingMenu == null || Hud.instance.showingMenu.GetComponent<TutorialFocus>() == null))
		{
			Graphics.Blit(freezeTex, null);
			return;
		}
		thisCam.cullingMask = oMask;
		if (freezeTex != null)
		{
			Destroy(freezeTex);
			freezeTex = null;
		}
	}

	private void LateUpdate()
	{
		thisCam.orthographicSize = Camera.main.orthographicSize;
		planes = GeometryUtility.CalculateFrustumPlanes(thisCam);
		// CalculateFrustumPlanes returns left, right, bottom, top, near, far, so indices 4 and 5
		// are the near and far planes.
		nearPlane = planes[4];
		farPlane = planes[5];
		if (City.instance != null)
		{
			// The far plane is pulled in to a point 300 units below the screen-top ground point;
			// the near plane is moved likewise to 600 above the bottom.
			farDist = farPlane.GetDistanceToPoint(TouchCamera.ScreenTopXZ() + new Vector3(0f, -300f, 0f));
			thisCam.farClipPlane -= farDist;
			Vector3 screenBot = TouchCamera.ScreenBotXZ();
			// A zero vector from ScreenBotXZ is treated as no result, and the city's minimum
			// scroll point is used instead.
			if (screenBot == Vector3.zero && City.instance != null)
			{
				screenBot = City.instance.minScroll;
			}
			nearDist = nearPlane.GetDistanceToPoint(screenBot + new Vector3(0f, 600f, 0f));
			thisCam.nearClipPlane += nearDist;
		}
		if (Hud.instance.showingMenu != null)
		{
			if (freezeTex == null && Hud.instance.showingMenu.GetComponent<TutorialFocus>() == null)
			{
				blurEffect.enabled = true;
				// The blur is enabled for this single render only.
				freezeTex = new RenderTexture(Screen.width / 2, Screen.height / 2, 32, RenderTextureFormat.RGB565);
				thisCam.targetTexture = freezeTex;
				thisCam.Render();
				thisCam.targetTexture = null;
				// With a mask of 0, later renders draw nothing until the menu closes.
				thisCam.cullingMask = 0;
				blurEffect.enabled = false;
			}
		}
		else
		{
			thisCam.cullingMask = oMask;
			if (freezeTex != null)
			{
				Destroy(freezeTex);
				freezeTex = null;
			}
		}
	}
}
