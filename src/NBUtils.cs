using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: time and version strings, logging, the pulse that draws
/// the eye to a button, and the screen rect of a UI element.
/// </summary>
public static class NBUtils
{
	/// <summary>
	/// A countdown as a clock: 90 gives "1:30", 3725 gives "1:02:05". Below zero reads "0:00".
	/// </summary>
	public static string secondsToString(long seconds)
	{
		if (seconds < 0)
			seconds = 0;
		long h = seconds / 3600;
		long m = (seconds / 60) % 60;
		long s = seconds % 60;
		if (h > 0)
			return h + ":" + m.ToString("00") + ":" + s.ToString("00");
		return m + ":" + s.ToString("00");
	}

	/// <summary>
	/// "1.2.3" gives 1002003, so later versions give larger numbers. Missing or unreadable parts
	/// count as 0; an empty string gives 0.
	/// </summary>
	public static int versionStrToInt(string ver)
	{
		if (string.IsNullOrEmpty(ver))
			return 0;
		string[] parts = ver.Split('.');
		int val = 0;
		for (int i = 0; i < 3; i++)
		{
			int p = 0;
			if (i < parts.Length)
				int.TryParse(parts[i].Trim(), out p);
			val = val * 1000 + p;
		}
		return val;
	}

	public static void Log(string msg)
	{
		Debug.Log("NB: " + msg);
	}

	/// <summary>
	/// Starts (or keeps going) a pulse on the object: it swells and shrinks about its own scale.
	/// rock also tips it a few degrees side to side; size 0 is the full pulse, 1 a soft one.
	/// Called every frame while the button should draw the eye; UnAttract stops it.
	/// </summary>
	public static void Attract(GameObject go, bool rock = true, int size = 0)
	{
		NBAttract pulse = go.GetComponent<NBAttract>();
		if (pulse == null)
		{
			pulse = go.AddComponent<NBAttract>();
			pulse.baseScale = go.transform.localScale;
			pulse.baseRotation = go.transform.localRotation;
		}
		pulse.rock = rock;
		pulse.amount = (size == 0) ? 0.12f : 0.05f;
		pulse.enabled = true;
	}

	/// <summary>
	/// Stops the pulse and puts the object back to the scale and rotation it had before.
	/// </summary>
	public static void UnAttract(GameObject go)
	{
		NBAttract pulse = go.GetComponent<NBAttract>();
		if (pulse == null)
			return;
		pulse.enabled = false;
		pulse.time = 0;
		go.transform.localScale = pulse.baseScale;
		go.transform.localRotation = pulse.baseRotation;
	}

	/// <summary>
	/// The element's rect in the units of its canvas's space (scaled by every parent), placed
	/// about its pivot.
	/// </summary>
	public static Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector3 scale = transform.lossyScale;
		float w = transform.rect.width * scale.x;
		float h = transform.rect.height * scale.y;
		Vector3 pos = transform.position;
		return new Rect(pos.x - w * transform.pivot.x, pos.y - h * transform.pivot.y, w, h);
	}
}

/// <summary>
/// The pulse that NBUtils.Attract puts on a button: one swell a second (the rock tips one way, then
/// the other), on unscaled time so that fast forward does not hurry it.
/// </summary>
public class NBAttract : MonoBehaviour
{
	public Vector3 baseScale;
	public Quaternion baseRotation;
	public bool rock;
	public float amount;
	public float time;

	void Update()
	{
		time += Time.unscaledDeltaTime;
		float wave = Mathf.Sin(time * Mathf.PI);
		float k = 1f + amount * Mathf.Abs(wave);
		transform.localScale = new Vector3(baseScale.x * k, baseScale.y * k, baseScale.z * k);
		if (rock)
			transform.localRotation = baseRotation * Quaternion.Euler(0, 0, 6f * wave);
		else
			transform.localRotation = baseRotation;
	}
}

public static class NBTransformExtensions
{
	/// <summary>
	/// Shows or hides the child at path (as Transform.Find reads it); a missing child is logged.
	/// </summary>
	public static void activateObject(this Transform t, string path, bool active)
	{
		Transform child = t.Find(path);
		if (child == null)
		{
			Debug.LogWarning("activateObject: " + path + " not found under " + t.name);
			return;
		}
		child.gameObject.SetActive(active);
	}
}
