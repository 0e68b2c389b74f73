// The start's typed commands: Run takes one command line, does the engine's part for it (frames, touches,
// a button tap, the keyboard, the app going to the background) and returns what it prints.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Commands
{
	public const float FrameTime = 1f / 30f;

	public bool Paused { get; private set; }
	public bool Quit { get; private set; }

	public const string Help =
		"frames N | wait S | tap NAME [N] | press METHOD [N] | drag X1 Y1 X2 Y2 | pinch D1 D2 |\n" +
		"type TEXT | key escape | pause | resume | show | lots | outbox | obj NAME | url URL | editor TOOL | quit\n";

	public string Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return string.Empty;
		var o = new StringBuilder();
		try
		{
			if (Paused && Array.IndexOf(new[] { "frames", "tap", "press", "drag", "pinch", "type", "key" }, w[0]) >= 0)
			{
				o.AppendLine("paused: no frame runs until resume");
				return o.ToString();
			}
			switch (w[0])
			{
				case "frames": Frames(int.Parse(w[1])); break;
				case "wait": Wait(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "tap": Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : 0, o); break;
				case "press": EngineHost.Step(FrameTime, () => Press(w[1], w.Length > 2 ? int.Parse(w[2]) : 0, o)); EngineHost.Step(FrameTime); break;
				case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
				case "pinch": Pinch(F(w[1]), F(w[2])); break;
				case "type": TypeText(line.Trim().Length > 4 ? line.Trim().Substring(5) : string.Empty, o); break;
				case "key":
					if (w.Length < 2 || w[1] != "escape")
						throw new ArgumentException("only `key escape`");
					EngineHost.SetKey(KeyCode.Escape);
					EngineHost.Step(FrameTime);
					break;
				case "pause": EngineHost.SendApplicationPause(true); Paused = true; break;
				case "resume": Paused = false; EngineHost.SendApplicationPause(false); EngineHost.Step(FrameTime); break;
				case "show": Show(o); break;
				case "lots": Lots(o); break;
				case "obj": Obj(line.Trim().Substring(3).Trim(), o); break;
				case "url": OpenUrl(w[1], o); break;
				case "editor": EditorTool(w, o); break;
				case "outbox": Outbox(o); break;
				case "quit": Quit = true; break;
				case "help": o.Append(Help); break;
				default: o.Append("unknown command; " + Help); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			o.AppendLine("bad command: " + e.Message + "\n" + Help);
		}
		if (EngineHost.QuitRequested)
		{
			Quit = true;
			o.AppendLine("the app quit (Application.Quit); the session ends");
		}
		return o.ToString();
	}

	static float F(string s)
	{
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	public void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			EngineHost.Step(FrameTime);
	}

	/// <summary>S real seconds: frames at 30 a second, paced to the clock; while paused only the clock passes.</summary>
	public void Wait(float seconds)
	{
		if (Paused)
		{
			Thread.Sleep(TimeSpan.FromSeconds(seconds));
			return;
		}
		Stopwatch sw = Stopwatch.StartNew();
		int n = (int)Math.Round(seconds / FrameTime);
		for (int i = 0; i < n; i++)
		{
			EngineHost.Step(FrameTime);
			TimeSpan ahead = TimeSpan.FromSeconds((i + 1) * FrameTime) - sw.Elapsed;
			if (ahead > TimeSpan.Zero)
				Thread.Sleep(ahead);
		}
	}

	/// <summary>
	/// A finger on the object's screen point for one frame, lifted the next, then one more frame; the
	/// game's own raycast finds what was hit. The point is where the object shows, above the bottom
	/// HUD, and where a ray reaches it and no other lot (its middle when that shows). In the editor the
	/// mouse does it, as City.Update reads it there.
	/// </summary>
	void Tap(string name, int index, StringBuilder o)
	{
		GameObject target = EngineHost.AllObjects.Where(g => g.name == name && g.activeInHierarchy).Skip(index).FirstOrDefault();
		if (target == null)
		{
			o.AppendLine("no object " + name);
			return;
		}
		Vector3? p = TapPoint(target);
		if (p == null)
		{
			o.AppendLine(name + " is not on screen");
			return;
		}
		Vector2 at = new Vector2(p.Value.x, p.Value.y);
		if (Application.isEditor)
		{
			EngineHost.SetMouse(at, true, true, false);
			EngineHost.Step(FrameTime);
			EngineHost.SetMouse(at, false, false, true);
			EngineHost.Step(FrameTime);
		}
		else
		{
			EngineHost.SetTouches(Finger(0, at, TouchPhase.Began));
			EngineHost.Step(FrameTime);
			EngineHost.SetTouches(Finger(0, at, TouchPhase.Ended));
			EngineHost.Step(FrameTime);
		}
		// The next frame shows what the tap opened.
		EngineHost.Step(FrameTime);
		o.AppendLine("tapped " + name + " at (" + Mathf.RoundToInt(at.x) + ", " + Mathf.RoundToInt(at.y) + ")");
	}

	static Vector3? TapPoint(GameObject target)
	{
		Camera cam = Camera.main;
		// The top of each collider, its middle first, then outwards; last the object's own position.
		var points = new List<(float away, Vector3 w)>();
		foreach (BoxCollider c in target.GetComponentsInChildren<BoxCollider>())
		{
			for (int u = -4; u <= 4; u++)
				for (int v = -4; v <= 4; v++)
					points.Add((Mathf.Abs(u) + Mathf.Abs(v), c.transform.TransformPoint(c.center + new Vector3(u / 9f * c.size.x, c.size.y / 2f, v / 9f * c.size.z))));
		}
		points.Sort((p, q) => p.away.CompareTo(q.away));
		points.Add((float.MaxValue, target.transform.position));
		Vector3? onScreen = null;
		foreach (var point in points)
		{
			Vector3 s = cam.WorldToScreenPoint(point.w);
			if (s.z <= 0f || s.x < 0f || s.x >= Screen.width || s.y <= Hud.BotHudHeight || s.y >= Screen.height)
				continue;
			if (onScreen == null)
				onScreen = s;
			bool reaches = false, other = false;
			foreach (RaycastHit h in Physics.RaycastAll(cam.ScreenPointToRay(s)))
			{
				if (h.transform == target.transform || h.transform.IsChildOf(target.transform))
					reaches = true;
				else if (h.transform.GetComponentInParent<Lot>() != null)
					other = true;
			}
			if (reaches && !other)
				return s;
		}
		return onScreen;
	}

	static Touch Finger(int id, Vector2 at, TouchPhase phase)
	{
		return new Touch { fingerId = id, position = at, phase = phase };
	}

	/// <summary>One finger from one screen point to another over ten frames, then lifted.</summary>
	public void Drag(float x1, float y1, float x2, float y2)
	{
		Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
		EngineHost.SetTouches(Finger(0, a, TouchPhase.Began));
		EngineHost.Step(FrameTime);
		for (int k = 1; k <= 10; k++)
		{
			EngineHost.SetTouches(Finger(0, Vector2.Lerp(a, b, k / 10f), TouchPhase.Moved));
			EngineHost.Step(FrameTime);
		}
		EngineHost.SetTouches(Finger(0, b, TouchPhase.Ended));
		EngineHost.Step(FrameTime);
	}

	/// <summary>Two fingers about the screen centre, from D1 to D2 pixels apart over ten frames, then lifted.</summary>
	public void Pinch(float d1, float d2)
	{
		Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
		EngineHost.SetTouches(Finger(0, c - Vector2.right * d1 / 2f, TouchPhase.Began), Finger(1, c + Vector2.right * d1 / 2f, TouchPhase.Began));
		EngineHost.Step(FrameTime);
		float d = d1;
		for (int k = 1; k <= 10; k++)
		{
			d = Mathf.Lerp(d1, d2, k / 10f);
			EngineHost.SetTouches(Finger(0, c - Vector2.right * d / 2f, TouchPhase.Moved), Finger(1, c + Vector2.right * d / 2f, TouchPhase.Moved));
			EngineHost.Step(FrameTime);
		}
		EngineHost.SetTouches(Finger(0, c - Vector2.right * d / 2f, TouchPhase.Ended), Finger(1, c + Vector2.right * d / 2f, TouchPhase.Ended));
		EngineHost.Step(FrameTime);
	}

	/// <summary>The open keyboard closes with text, and one frame runs so the game reads it.</summary>
	void TypeText(string text, StringBuilder o)
	{
		if (EngineHost.OpenKeyboard == null)
		{
			o.AppendLine("no keyboard is open");
			return;
		}
		EngineHost.FinishKeyboard(text);
		EngineHost.Step(FrameTime);
	}

	/// <summary>
	/// A button tap: the public method on the front-most UI (the dialog, else the open menu and its
	/// rows, else the HUD), N-th match from 0. Where a button's listener calls it, the tap goes through
	/// that button, so a hidden or non-interactable one does nothing. Run then plays the frame the tap
	/// came in, so the screen shows what it did.
	/// </summary>
	void Press(string method, int index, StringBuilder o)
	{
		string where;
		GameObject[] roots = Front(out where);
		var matches = new List<MonoBehaviour>();
		foreach (GameObject r in roots)
		{
			foreach (MonoBehaviour mb in r.GetComponentsInChildren<MonoBehaviour>())
			{
				if (mb.GetType().Assembly == typeof(Player).Assembly && mb.GetType().GetMethod(method, Type.EmptyTypes) != null)
					matches.Add(mb);
			}
		}
		if (index >= matches.Count)
		{
			o.AppendLine("no " + method + (index > 0 ? " #" + index : string.Empty) + " on the " + where);
			return;
		}
		MonoBehaviour target = matches[index];
		MethodInfo m = target.GetType().GetMethod(method, Type.EmptyTypes);
		Button b = Blank.ButtonFor(target, method);
		if (b != null && !(b.IsActive() && b.IsInteractable()))
		{
			b.Press();
			o.AppendLine(b.name + " is " + (b.IsActive() ? "not interactable" : "hidden") + ": nothing happens");
			return;
		}
		try
		{
			if (b != null)
				b.Press();
			else
				m.Invoke(m.IsStatic ? null : target, null);
		}
		catch (Exception e)
		{
			// As the engine does with an exception in a listener: logged, and the game goes on.
			Exception inner = e is TargetInvocationException ? e.InnerException : e;
			EngineHost.Exceptions.Add(inner);
			UnityEngine.Debug.LogException(inner);
			o.AppendLine("exception in " + method + ": " + inner.Message);
			return;
		}
		o.AppendLine("pressed " + (b != null ? b.name + " (" + target.GetType().Name + "." + method + ")" : target.GetType().Name + "." + method));
	}

	static GameObject[] Front(out string where)
	{
		DialogController dlg = NavController.CurrentDialog();
		if (dlg != null)
		{
			where = "dialog";
			return new[] { dlg.gameObject };
		}
		GameObject menu = Hud.instance != null ? Hud.instance.showingMenu : null;
		if (menu != null && menu.activeInHierarchy)
		{
			where = "menu " + menu.name;
			return new[] { menu };
		}
		where = "HUD";
		var roots = new List<GameObject>();
		if (Hud.instance != null)
			roots.Add(Hud.instance.gameObject);
		if (BokehCanvas.instance != null)
			roots.Add(BokehCanvas.instance.gameObject);
		return roots.ToArray();
	}

	/// <summary>The HUD's texts, then every text of the open menu and of the dialog; tags other than sprites left out.</summary>
	void Show(StringBuilder o)
	{
		if (Hud.instance == null)
			return;
		o.AppendLine("HUD:");
		foreach (TextMeshProUGUI t in Hud.instance.GetComponentsInChildren<TextMeshProUGUI>())
		{
			bool inPrefab = false;
			for (Transform p = t.transform; p != null && p != Hud.instance.transform; p = p.parent)
				inPrefab |= p.name.EndsWith("(Clone)");
			if (!inPrefab)
				ShowText(t, o);
		}
		GameObject menu = Hud.instance.showingMenu;
		if (menu != null && menu.activeInHierarchy)
		{
			o.AppendLine("menu " + menu.name + ":");
			foreach (TextMeshProUGUI t in menu.GetComponentsInChildren<TextMeshProUGUI>())
				ShowText(t, o);
		}
		if (BokehCanvas.instance != null && BokehCanvas.instance.gameObject.activeInHierarchy)
		{
			o.AppendLine("photo mode:");
			foreach (TextMeshProUGUI t in BokehCanvas.instance.GetComponentsInChildren<TextMeshProUGUI>())
				ShowText(t, o);
		}
		DialogController dlg = NavController.CurrentDialog();
		if (dlg != null)
		{
			o.AppendLine("dialog:");
			foreach (TextMeshProUGUI t in dlg.GetComponentsInChildren<TextMeshProUGUI>())
				ShowText(t, o);
		}
	}

	static readonly Regex Tags = new Regex("<(?!sprite)[^>]*>");

	static void ShowText(TextMeshProUGUI t, StringBuilder o)
	{
		string s = Tags.Replace(t.text ?? string.Empty, string.Empty).Replace("\n", " / ").Trim();
		if (s.Length > 0)
			o.AppendLine("  " + t.name + ": " + s);
	}

	/// <summary>The game server's "sent" activation mails, oldest first.</summary>
	void Outbox(StringBuilder o)
	{
		foreach (GameServer.Mail m in GameServer.Outbox())
			o.AppendLine("to " + m.to + " (" + m.sent.ToString("u") + "): " + m.body);
	}

	/// <summary>
	/// A scene object: active, position, rotation, scale, then each component: a camera's zoom and the
	/// ground point at its screen centre, a behaviour's enabled flag, a renderer's material values, an
	/// image's or text's colour (and the text), the children.
	/// </summary>
	void Obj(string name, StringBuilder o)
	{
		GameObject go = EngineHost.AllObjects.Where(g => g.name == name && g.activeInHierarchy).FirstOrDefault()
			?? EngineHost.AllObjects.Where(g => g.name == name).FirstOrDefault();
		if (go == null)
		{
			o.AppendLine("no object " + name);
			return;
		}
		Transform t = go.transform;
		o.AppendLine(go.name + (go.activeInHierarchy ? "" : " (inactive)") + ": position " + V(t.position) + ", rotation " + V(t.eulerAngles)
			+ (t.parent != null ? " (local " + V(t.localEulerAngles) + ")" : string.Empty) + ", scale " + V(t.lossyScale));
		foreach (Component c in go.GetComponents<Component>())
		{
			Camera cam = c as Camera;
			Behaviour b = c as Behaviour;
			Renderer r = c as Renderer;
			Graphic graphic = c as Graphic;
			if (cam != null)
			{
				Plane ground = new Plane(Vector3.up, Vector3.zero);
				Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
				float d;
				o.AppendLine("  Camera: size " + cam.orthographicSize.ToString("0.#") + ", culling mask " + cam.cullingMask + (ground.Raycast(ray, out d) ? ", looks at " + V(ray.GetPoint(d)) : string.Empty));
			}
			else if (r != null)
			{
				string values = string.Empty;
				if (r.sharedMaterial != null)
					foreach (var kv in (System.Collections.Generic.Dictionary<string, object>)typeof(Material).GetField("m_Values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r.sharedMaterial))
						values += " " + kv.Key + "=" + (kv.Value is float ? ((float)kv.Value).ToString("0.##") : kv.Value);
				o.AppendLine("  " + c.GetType().Name + (r.enabled ? "" : " (disabled)") + (r.sharedMaterial != null ? ": " + r.sharedMaterial.name + values : string.Empty));
			}
			else if (graphic != null)
				o.AppendLine("  " + c.GetType().Name + ": color " + graphic.color + (graphic is TMP_Text ? " \"" + ((TMP_Text)graphic).text + "\"" : string.Empty));
			else if (b != null)
				o.AppendLine("  " + c.GetType().Name + (b.enabled ? "" : " (disabled)"));
		}
		var kids = new List<string>();
		foreach (Transform k in t)
			kids.Add(k.name + (k.gameObject.activeSelf ? "" : " (off)"));
		if (kids.Count > 0)
			o.AppendLine("  children: " + string.Join(", ", kids));
	}

	/// <summary>The app is opened by a link: the native side sends onOpenUrl to the "URLScheme" object, as the engine's SendMessage does; then two frames.</summary>
	void OpenUrl(string url, StringBuilder o)
	{
		GameObject go = EngineHost.AllObjects.FirstOrDefault(g => g.name == "URLScheme");
		MonoBehaviour target = go == null ? null : go.GetComponents<MonoBehaviour>().FirstOrDefault(mb => mb.GetType().GetMethod("onOpenUrl") != null);
		if (target == null)
		{
			o.AppendLine("no URLScheme object takes onOpenUrl");
			return;
		}
		target.GetType().GetMethod("onOpenUrl").Invoke(target, new object[] { url });
		// The next frame shows what the link opened.
		EngineHost.Step(FrameTime);
		EngineHost.Step(FrameTime);
		o.AppendLine("opened " + url);
	}

	/// <summary>
	/// What the Unity editor's inspector does with the editor tools, which nothing in the game turns
	/// on (only with --editor), then one frame: `editor automate` sets City.AUTOMATE and its start
	/// time; `editor record on|off` ticks PrettyCity.recording; `editor shoot` sets the game view
	/// square and clicks BuildingPhotographer.StartShoot; `editor forcefab LOT FAB` sets the lot's
	/// ForceFab; `editor zones SIZE` calls City.SetZones(SIZE).
	/// </summary>
	void EditorTool(string[] w, StringBuilder o)
	{
		if (!Application.isEditor)
		{
			o.AppendLine("editor tools need --editor");
			return;
		}
		switch (w[1])
		{
			case "automate":
				City.AUTOSTARTTIME = DateTime.Now;
				City.AUTOMATE = true;
				break;
			case "record":
				EngineHost.AllObjects.Select(g => g.GetComponent<PrettyCity>()).First(p => p != null).recording = w[2] == "on";
				break;
			case "shoot":
				EngineHost.SetScreen(Screen.width, Screen.width);
				EngineHost.AllObjects.Select(g => g.GetComponent<BuildingPhotographer>()).First(p => p != null).StartShoot();
				break;
			case "forcefab":
				Lot lot = City.instance.lots.FirstOrDefault(l => l.name == w[2]);
				if (lot == null)
					throw new ArgumentException("no lot " + w[2]);
				lot.ForceFab = w[3];
				break;
			case "zones":
				City.instance.SetZones(int.Parse(w[2]));
				break;
			default:
				throw new ArgumentException("editor automate | record on|off | shoot | forcefab LOT FAB | zones SIZE");
		}
		EngineHost.Step(FrameTime);
		o.AppendLine("editor: " + string.Join(" ", w.Skip(1)));
	}

	static string V(Vector3 v)
	{
		return "(" + v.x.ToString("0.#") + ", " + v.y.ToString("0.#") + ", " + v.z.ToString("0.#") + ")";
	}

	/// <summary>Each lot: name, size, zone, level and building (while building: what, the crane and the progress bar).</summary>
	void Lots(StringBuilder o)
	{
		if (City.instance == null || City.instance.lots == null)
		{
			o.AppendLine("no city");
			return;
		}
		foreach (Lot l in City.instance.lots)
		{
			string b = l.isBuilding() ? "building " + l.toBuildInfo()["fab"] + " (" + (l.building != null ? l.building.name : "-")
					+ (l.progress != null ? ", progress " + Mathf.RoundToInt(l.progress.fill.transform.localScale.x * 10f) + "%" : string.Empty) + ")"
				: l.building != null ? l.building.name : "empty";
			o.AppendLine(l.name + " " + l.lotSize + " " + l.type + " lvl " + l.lotLvl + " " + b);
		}
	}
}
