// The start's city levels (Prefabs/city1..city16) and vehicles: plain blank models placed where the
// scripts look for them. A city is a grid of lots around the point its camera looks at, the special
// lots, the scroll bounds, a ring road of car turn points and a straight channel of boat points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Cities
{
	// Small and large lots per city: the population each city's welcome text (TutorialFocus.steps) asks
	// for, at City's 1,000 people per small lot and 4,000 per large lot.
	static readonly int[,] LotCounts = {
		{ 4, 0 }, { 6, 1 }, { 10, 5 }, { 13, 14 }, { 18, 30 }, { 36, 60 }, { 64, 120 }, { 110, 250 },
		{ 4, 0 }, { 6, 1 }, { 12, 5 }, { 12, 14 }, { 20, 30 }, { 45, 60 }, { 68, 120 }, { 110, 250 },
	};

	// The special lots, sized as their buildings in BuildingDefs.
	static readonly (string name, ZoneType type, int size)[] Specials = {
		("Bank", ZoneType.Bank, 32), ("Cityhall", ZoneType.Cityhall, 32), ("Parking", ZoneType.Parking, 32),
		("Power", ZoneType.Power, 128), ("Airport", ZoneType.Airport, 128), ("Port", ZoneType.Port, 128),
	};

	// One cell holds a 64 lot and its road; a 128 lot takes a block of 2 x 2 cells.
	const float Cell = 72f;
	const int Reach = 30;

	public static GameObject Build(int lvl)
	{
		GameObject city = Blank.New("city" + lvl, false);
		city.AddComponent<City>();
		Mesh cube = BlankMesh();

		// Where this city's camera looks (City.Awake), with screen right and screen up along the ground.
		Vector3 look;
		float zoom;
		View(lvl, out look, out zoom);
		Quaternion camRot = Quaternion.Euler(30f, 45f, 0f);
		Vector3 right = camRot * Vector3.right;
		Vector3 fwd = camRot * Vector3.forward;
		Vector3 up = new Vector3(fwd.x, 0f, fwd.z).normalized;
		float halfW = zoom * Screen.width / Screen.height;
		// Half the screen height on the ground (seen at 30 degrees), a little above the bottom HUD.
		float halfH = zoom * 2f;
		float shift = zoom * 0.2f;
		Func<Vector3, float> score = o => Mathf.Max(Mathf.Abs(Vector3.Dot(o, right)) / halfW, Mathf.Abs(Vector3.Dot(o, up) - shift) / halfH);
		// The share of a footprint that shows on screen above the bottom HUD, in steps of 1/25.
		Func<Vector3, float, float> shown = (o, size) => {
			int n = 0;
			for (int u = 0; u < 5; u++)
			{
				for (int v = 0; v < 5; v++)
				{
					Vector3 p = o + new Vector3((u - 2f) / 5f * size, 0f, (v - 2f) / 5f * size);
					float x = Screen.width / 2f * (1f + Vector3.Dot(p, right) / halfW);
					float y = Screen.height / 2f * (1f + Vector3.Dot(p, up) / halfH);
					if (x >= 0f && x < Screen.width && y > Hud.BotHudHeight && y < Screen.height)
						n++;
				}
			}
			return n / 25f;
		};

		// Cells and 2 x 2 blocks: the most shown first, then nearest the middle of the screen.
		var cells = new List<(int i, int j, Vector3 o, float shown, float score)>();
		var blocks = new List<(int i, int j, Vector3 o, float shown, float score)>();
		for (int i = -Reach; i < Reach; i++)
		{
			for (int j = -Reach; j < Reach; j++)
			{
				Vector3 c = new Vector3(i * Cell, 0f, j * Cell);
				Vector3 b = new Vector3((i + 0.5f) * Cell, 0f, (j + 0.5f) * Cell);
				cells.Add((i, j, c, shown(c, 64f), score(c)));
				blocks.Add((i, j, b, shown(b, 128f), score(b)));
			}
		}
		Comparison<(int i, int j, Vector3 o, float shown, float score)> order = (p, q) =>
			p.shown != q.shown ? q.shown.CompareTo(p.shown) : p.score != q.score ? p.score.CompareTo(q.score) : p.i != q.i ? p.i.CompareTo(q.i) : p.j.CompareTo(q.j);
		cells.Sort(order);
		blocks.Sort(order);

		var lots = new List<(string name, ZoneType type, int size)>();
		int small = LotCounts[lvl - 1, 0];
		int large = LotCounts[lvl - 1, 1];
		for (int k = 1; k <= small; k++)
			lots.Add(("Lot_" + k, ZoneType.None, 32));
		// The large special lots before the small ones, so that each shows at least in part.
		lots.AddRange(Specials.Where(l => l.size > 64));
		lots.AddRange(Specials.Where(l => l.size <= 64));
		for (int k = small + 1; k <= small + large; k++)
			lots.Add(("Lot_" + k, ZoneType.None, 64));

		var used = new HashSet<(int, int)>();
		Vector3 min = look, max = look;
		Lot power = null;
		foreach (var l in lots)
		{
			Vector3 o = Vector3.zero;
			int n = l.size > 64 ? 2 : 1;
			foreach (var c in n == 1 ? cells : blocks)
			{
				if (used.Contains((c.i, c.j)) || (n == 2 && (used.Contains((c.i + 1, c.j)) || used.Contains((c.i, c.j + 1)) || used.Contains((c.i + 1, c.j + 1)))))
					continue;
				for (int di = 0; di < n; di++)
					for (int dj = 0; dj < n; dj++)
						used.Add((c.i + di, c.j + dj));
				o = c.o;
				break;
			}
			Vector3 pos = look + o;
			Vector3 half = new Vector3(n * Cell / 2f, 0f, n * Cell / 2f);
			min = Vector3.Min(min, pos - half);
			max = Vector3.Max(max, pos + half);
			Lot made = Lot(city.transform, l.name, l.type, l.size, pos, cube);
			if (l.type == ZoneType.Power)
				power = made;
		}

		Blank.Child(city.transform, "minScroll", false).transform.position = new Vector3(min.x, 0f, min.z);
		Blank.Child(city.transform, "maxScroll", false).transform.position = new Vector3(max.x, 0f, max.z);
		Blank.Child(city.transform, "cars", false);

		GameObject scenery = Blank.Child(city.transform, "Objects Root", false);
		GameObject ground = Model("ground", 1f);
		ground.transform.SetParent(scenery.transform, false);
		ground.transform.position = new Vector3((min.x + max.x) / 2f, -1f, (min.z + max.z) / 2f);
		ground.transform.localScale = new Vector3(max.x - min.x, 1f, max.z - min.z);
		ground.SetActive(true);

		CarLoop(Blank.Child(city.transform, "roads", false).transform, min, max);

		// The boat channel runs across the screen just below the lots, from screen left to right.
		float lowest = float.MaxValue;
		float widest = 0f;
		foreach (Vector3 corner in new Vector3[] { min, max, new Vector3(min.x, 0f, max.z), new Vector3(max.x, 0f, min.z) })
		{
			lowest = Mathf.Min(lowest, Vector3.Dot(corner - look, up));
			widest = Mathf.Max(widest, Mathf.Abs(Vector3.Dot(corner - look, right)));
		}
		Transform water = Blank.Child(city.transform, "water", false).transform;
		float span = Mathf.Max(widest + 200f, 600f);
		int points = Mathf.Max(5, Mathf.CeilToInt(2f * span / 300f) + 1);
		for (int k = 0; k < points; k++)
		{
			GameObject p = Blank.Child(water, "boatpoint" + k, false);
			p.tag = "boatpoint";
			p.transform.position = look + up * (lowest - 40f) + right * (-span + 2f * span * k / (points - 1));
			p.AddComponent<BoatPoint>();
		}
		// The sea along the channel: its shared material's colour and gloss cycle.
		GameObject sea = Model("sea", 1f);
		sea.transform.SetParent(water, false);
		sea.transform.position = look + up * (lowest - 40f) - Vector3.up;
		sea.transform.localScale = new Vector3(2f * span, 0.1f, 60f);
		sea.transform.rotation = Quaternion.LookRotation(up);
		sea.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/water");
		ColorPropertyChange tint = sea.AddComponent<ColorPropertyChange>();
		tint.propertyName = "_Color";
		tint.colorValues = new Color[] { new Color(0.2f, 0.5f, 0.8f), new Color(0.1f, 0.4f, 0.7f) };
		FloatPropertyChange gloss = sea.AddComponent<FloatPropertyChange>();
		gloss.propertyName = "_Glossiness";
		gloss.floatValues = new float[] { 0.3f, 0.8f };
		sea.SetActive(true);
		// The editor's animation test rig re-creates the power plant model on the power lot.
		if (Application.isEditor && power != null)
			Blank.Child(city.transform, "AnimTest", false).AddComponent<AnimTest>().theLot = power;
		return city;
	}

	/// <summary>The camera position and zoom City.Awake gives this city, and the ground point at the screen centre.</summary>
	static void View(int lvl, out Vector3 look, out float zoom)
	{
		Vector3[] pos = (Vector3[])typeof(City).GetField("startCameraPos", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		float[] zooms = (float[])typeof(City).GetField("startCameraZoom", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Past the table the camera stays where it was: city 9's view is city 1's.
		int i = lvl - 1 < pos.Length ? lvl - 1 : 0;
		Vector3 fwd = Quaternion.Euler(30f, 45f, 0f) * Vector3.forward;
		look = pos[i] + fwd * (-pos[i].y / fwd.y);
		look.y = 0f;
		zoom = zooms[i];
	}

	static Lot Lot(Transform city, string name, ZoneType type, int size, Vector3 pos, Mesh cube)
	{
		GameObject go = Blank.Child(city, name, false);
		go.tag = "lot";
		go.transform.position = pos;
		Lot lot = go.AddComponent<Lot>();
		lot.lotSize = size;
		lot.type = type;
		go.AddComponent<BoxCollider>().size = new Vector3(size, 2f, size);
		GameObject mesh = Blank.Child(go.transform, "lot", false);
		mesh.transform.localScale = new Vector3(size, 1f, size);
		mesh.AddComponent<MeshFilter>().mesh = cube;
		mesh.AddComponent<MeshRenderer>();
		return lot;
	}

	/// <summary>
	/// Car turn points around the lots, counter-clockwise seen from above: east along the south side,
	/// north, west, then south, with a point every 300 units at most (the next one is found by raycast).
	/// </summary>
	static void CarLoop(Transform roads, Vector3 min, Vector3 max)
	{
		var corners = new (Vector3 p, CarPoint.Direction d)[] {
			(new Vector3(min.x, 0f, min.z), CarPoint.Direction.East),
			(new Vector3(max.x, 0f, min.z), CarPoint.Direction.North),
			(new Vector3(max.x, 0f, max.z), CarPoint.Direction.West),
			(new Vector3(min.x, 0f, max.z), CarPoint.Direction.South),
		};
		int n = 0;
		for (int k = 0; k < 4; k++)
		{
			Vector3 a = corners[k].p, b = corners[(k + 1) % 4].p;
			int steps = Mathf.Max(1, Mathf.CeilToInt((b - a).magnitude / 300f));
			for (int s = 0; s < steps; s++)
			{
				GameObject p = Blank.Child(roads, "carpoint" + n++, false);
				p.tag = "carpoint";
				p.transform.position = Vector3.Lerp(a, b, (float)s / steps);
				p.AddComponent<CarPoint>().dir1 = corners[k].d;
			}
		}
	}

	/// <summary>A car, plane or boat by its defs' fab name: the script, and a body with a collider so taps hit it.</summary>
	public static GameObject Vehicle(string name, string kind)
	{
		GameObject v = Blank.New(name, false);
		if (kind == "car")
			v.AddComponent<Car>();
		else if (kind == "plane")
			v.AddComponent<Airplane>();
		else
			v.AddComponent<Boat>();
		GameObject body = Model("body", 1f);
		body.transform.SetParent(v.transform, false);
		body.AddComponent<BoxCollider>().size = kind == "car" ? new Vector3(4f, 3f, 8f) : new Vector3(8f, 4f, 12f);
		body.SetActive(true);
		if (kind == "plane")
		{
			// The plane's shadow on the ground follows it; a chase camera (off) follows it smoothly.
			GameObject shadow = Model("shadow", 1f);
			shadow.transform.SetParent(v.transform, false);
			shadow.transform.localScale = new Vector3(8f, 0.1f, 12f);
			shadow.AddComponent<UnityStandardAssets.Utility.FollowTarget>().target = v.transform;
			shadow.GetComponent<UnityStandardAssets.Utility.FollowTarget>().offset = new Vector3(0f, -199f, 0f);
			shadow.SetActive(true);
			GameObject chase = Blank.Child(v.transform, "Chase Camera", false);
			chase.AddComponent<Camera>().enabled = false;
			var follow = chase.AddComponent<UnityStandardAssets.Utility.SmoothFollow>();
			foreach (var f in new (string name, object value)[] { ("target", v.transform), ("distance", 40f), ("height", 15f), ("rotationDamping", 2f), ("heightDamping", 2f) })
				typeof(UnityStandardAssets.Utility.SmoothFollow).GetField(f.name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(follow, f.value);
		}
		return v;
	}

	/// <summary>One object with a blank (unit cube) mesh, scaled, built inactive.</summary>
	public static GameObject Model(string name, float scale)
	{
		GameObject go = Blank.New(name, false);
		go.transform.localScale = Vector3.one * scale;
		go.AddComponent<MeshFilter>().mesh = BlankMesh();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// The unit cube the engine stand-in gives missing art.
	static Mesh BlankMesh()
	{
		return ((GameObject)Resources.Load("Models/blank")).GetComponentInChildren<MeshFilter>().sharedMesh;
	}
}
