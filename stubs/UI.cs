// Stand-in for the Unity engine's UI (uGUI): RectTransform, Canvas, CanvasGroup and the UnityEngine.UI
// components the scripts use. Headless: nothing is drawn; the state the scripts read and write is kept,
// and RectTransform does Unity's anchor/pivot rect math.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// A Transform with a rectangle, as in Unity: the rect is the parent's rect size times the anchor span,
	/// plus sizeDelta, around the pivot; anchoredPosition is the pivot's local position relative to the
	/// anchor reference point (lerp of the anchors by the pivot) in the parent's rect. A parent that is not
	/// a RectTransform counts as a zero-size rect at its origin. anchoredPosition is read from and written to
	/// localPosition, so moving the transform moves it too; changing anchors, pivot or size keeps the
	/// anchoredPosition of this rect and of every rect below it, as Unity does.
	/// </summary>
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_AnchorMin; } set { KeepPositions(() => m_AnchorMin = value); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { KeepPositions(() => m_AnchorMax = value); } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { KeepPositions(() => m_SizeDelta = value); } }
		public Vector2 pivot { get { return m_Pivot; } set { KeepPositions(() => m_Pivot = value); } }

		public Vector2 anchoredPosition {
			get {
				Vector2 r = AnchorReference();
				Vector3 lp = localPosition;
				return new Vector2(lp.x - r.x, lp.y - r.y);
			}
			set {
				Vector2 r = AnchorReference();
				localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
			}
		}

		/// <summary>The rectangle in local space, relative to the pivot.</summary>
		public Rect rect {
			get {
				Vector2 s = Size();
				return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			Vector2 p = ParentSize();
			Vector2 d = m_SizeDelta;
			if (axis == Axis.Horizontal)
				d.x = size - p.x * (m_AnchorMax.x - m_AnchorMin.x);
			else
				d.y = size - p.y * (m_AnchorMax.y - m_AnchorMin.y);
			sizeDelta = d;
		}

		Vector2 Size() {
			Vector2 p = ParentSize();
			return new Vector2(p.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
				p.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
		}

		Vector2 ParentSize() {
			RectTransform p = parent as RectTransform;
			return p == null ? new Vector2(0f, 0f) : p.Size();
		}

		// Local point of the anchor reference: lerp(anchorMin, anchorMax, pivot) inside the parent's rect.
		Vector2 AnchorReference() {
			RectTransform p = parent as RectTransform;
			if (p == null)
				return new Vector2(0f, 0f);
			Rect pr = p.rect;
			return new Vector2(pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}

		void KeepPositions(System.Action change) {
			var rects = new System.Collections.Generic.List<RectTransform>();
			Collect(this, rects);
			var kept = new Vector2[rects.Count];
			for (int i = 0; i < rects.Count; i++)
				kept[i] = rects[i].anchoredPosition;
			change();
			for (int i = 0; i < rects.Count; i++)
				rects[i].anchoredPosition = kept[i];
		}

		static void Collect(RectTransform rt, System.Collections.Generic.List<RectTransform> into) {
			into.Add(rt);
			for (int i = 0; i < rt.childCount; i++) {
				RectTransform c = rt.GetChild(i) as RectTransform;
				if (c != null)
					Collect(c, into);
			}
		}
	}

	/// <summary>The root of a UI tree. Holds no state that the scripts read.</summary>
	public class Canvas : Behaviour
	{
	}

	/// <summary>Group alpha for a UI subtree (kept, not drawn).</summary>
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	/// <summary>Base of everything drawn in the UI: a color on a RectTransform.</summary>
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>
		/// The object's RectTransform. Unity's Graphic requires one (RequireComponent); an object built
		/// with a plain Transform gets it here, on first use.
		/// </summary>
		public RectTransform rectTransform {
			get {
				RectTransform rt = transform as RectTransform;
				return rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;

		Sprite m_OverrideSprite;

		/// <summary>Shown instead of sprite while set; reads back the sprite shown, as in Unity.</summary>
		public Sprite overrideSprite {
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
			set { m_OverrideSprite = value; }
		}
	}

	/// <summary>Base of the controls: the interactable flag and the graphic that shows the state.</summary>
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		/// <summary>The graphic tinted for the state; unset means the Graphic on the same object (Unity's Awake default).</summary>
		public Graphic targetGraphic;

		public Image image {
			get { return (targetGraphic != null ? targetGraphic : GetComponent<Graphic>()) as Image; }
		}

		public virtual bool IsInteractable() {
			return interactable;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>
		/// The host's side: a tap on the button, as the engine's input module delivers it. Invokes onClick
		/// only when the button is active in the hierarchy, enabled and interactable; otherwise nothing happens.
		/// </summary>
		public void Press() {
			if (!IsActive() || !IsInteractable())
				return;
			onClick.Invoke();
		}
	}

	/// <summary>Layout sizes a layout group reads; -1 means unset, as in Unity.</summary>
	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}
}
