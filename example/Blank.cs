// The start's one helper for blank prefabs: an object with the script and, for each serialized field
// the script uses, a blank child of the field's type named after the field. A few calls then give a
// prefab what its script looks up by path or takes from a parent, and the button listeners the real
// prefab holds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class Blank
{
	// The buttons `press` goes through: for each, the script and method the real prefab's listener calls.
	static readonly List<(Button button, MonoBehaviour target, string method)> listeners = new List<(Button, MonoBehaviour, string)>();

	public static void Clear()
	{
		listeners.Clear();
	}

	/// <summary>The live button whose listener calls method on target, or null when no button does.</summary>
	public static Button ButtonFor(MonoBehaviour target, string method)
	{
		listeners.RemoveAll(l => l.button == null);
		foreach (var l in listeners)
		{
			if (l.target == target && l.method == method)
				return l.button;
		}
		return null;
	}

	/// <summary>
	/// NAME built inactive, with the script and a blank child for each serialized field (except skip).
	/// ui gives the root and every child a RectTransform.
	/// </summary>
	public static GameObject Make(string name, Type script, bool ui, params string[] skip)
	{
		GameObject root = New(name, ui);
		Fill(root.AddComponent(script), ui, skip);
		return root;
	}

	/// <summary>A UI prefab: Make, then setup, then a "Text" label on every button that has no text.</summary>
	public static GameObject Ui(string name, Type script, Action<GameObject> setup = null, params string[] skip)
	{
		GameObject root = Make(name, script, true, skip);
		if (setup != null)
			setup(root);
		Labels(root);
		return root;
	}

	/// <summary>Gives each serialized GameObject or Component field of script a blank child named after it.</summary>
	public static void Fill(Component script, bool ui, params string[] skip)
	{
		for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || Array.IndexOf(skip, f.Name) >= 0)
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(script, Child(script.transform, f.Name, ui));
				else if (typeof(Component).IsAssignableFrom(f.FieldType))
					f.SetValue(script, Part(Child(script.transform, f.Name, ui), f.FieldType));
			}
		}
	}

	/// <summary>An inactive object; with ui, it has a RectTransform.</summary>
	public static GameObject New(string name, bool ui)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (ui)
			go.AddComponent<RectTransform>();
		return go;
	}

	/// <summary>A blank child of parent (active itself, so it shows when the parent does).</summary>
	public static GameObject Child(Transform parent, string name, bool ui)
	{
		GameObject go = New(name, ui);
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		return go;
	}

	/// <summary>The component of type t on go, added as the UI builds it: a button has its image, a bar its fill image.</summary>
	public static Component Part(GameObject go, Type t)
	{
		if (t == typeof(Transform) || t == typeof(RectTransform))
		{
			if (t == typeof(RectTransform))
				go.AddComponent<Image>();
			return go.transform;
		}
		if (typeof(TMP_Text).IsAssignableFrom(t))
			return go.AddComponent<TextMeshProUGUI>();
		if (t == typeof(Button))
			go.AddComponent<Image>();
		return go.AddComponent(t);
	}

	/// <summary>The child at path under root (as Transform.Find reads it), or a descendant with that name.</summary>
	public static Transform Find(GameObject root, string path)
	{
		Transform t = root.transform.Find(path);
		if (t != null)
			return t;
		foreach (Transform c in root.GetComponentsInChildren<Transform>(true))
		{
			if (c.name == path)
				return c;
		}
		throw new ArgumentException(root.name + " has no " + path);
	}

	/// <summary>Puts the fields' children under the child holder (made, with an Image, when missing).</summary>
	public static GameObject Move(GameObject root, string holder, params string[] children)
	{
		Transform h = root.transform.Find(holder);
		if (h == null)
		{
			h = Child(root.transform, holder, true).transform;
			h.gameObject.AddComponent<Image>();
		}
		foreach (string c in children)
			Find(root, c).SetParent(h, false);
		return h.gameObject;
	}

	/// <summary>
	/// The button on child (made a button when it is not) calls the script's public method, as the real
	/// prefab's listener does; click, when given, is what the listener does instead of a plain call.
	/// </summary>
	public static Button Listen(GameObject root, string child, string method, Action click = null)
	{
		GameObject go = Find(root, child).gameObject;
		Button b = go.GetComponent<Button>();
		if (b == null)
		{
			if (go.GetComponent<Image>() == null)
				go.AddComponent<Image>();
			b = go.AddComponent<Button>();
		}
		foreach (MonoBehaviour target in root.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = target.GetType().GetMethod(method, Type.EmptyTypes);
			if (m == null)
				continue;
			if (click == null)
				click = m.IsStatic ? (Action)Delegate.CreateDelegate(typeof(Action), m) : (Action)Delegate.CreateDelegate(typeof(Action), target, m);
			b.onClick.AddListener(() => click());
			listeners.Add((b, target, method));
			return b;
		}
		throw new ArgumentException(root.name + " has no method " + method);
	}

	/// <summary>A "Text" label on every button under root that has no text of its own.</summary>
	public static void Labels(GameObject root)
	{
		foreach (Button b in root.GetComponentsInChildren<Button>(true))
		{
			if (b.GetComponentInChildren<TextMeshProUGUI>(true) == null)
				Part(Child(b.transform, "Text", true), typeof(TextMeshProUGUI));
		}
	}

	/// <summary>A list row: the script on a root with an Image and a LayoutElement of the given height.</summary>
	public static GameObject Row(string name, Type script, Action<GameObject> setup = null)
	{
		return Ui(name, script, r => {
			r.AddComponent<Image>();
			r.AddComponent<LayoutElement>().preferredHeight = 100f;
			if (setup != null)
				setup(r);
		});
	}
}
