// Stand-in for the Unity engine: Transform, the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a local pose for each transform and works out world position, rotation and scale by
	/// walking up the parent chain on every read. SetParent moves the transform between parents'
	/// child lists, can recompute local values so the world pose stays, and sends activation
	/// messages when the object's active-in-hierarchy state flips.
	/// </summary>
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected internal Transform() { }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		/// <summary>
		/// Walks a copy of the child list taken when the loop starts, so re-parenting or removing
		/// children inside a foreach neither skips nor throws here; Unity's enumerator reads the
		/// live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value.normalized; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>World scale, ignoring the skew a rotated parent with non-uniform scale would give.</summary>
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 r = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent == null ? r : m_Parent.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }
		static Vector3 Divide(Vector3 a, Vector3 s) {
			return new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo) { Rotate(Quaternion.Euler(eulers), relativeTo); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { Rotate(Quaternion.AngleAxis(angle, axis), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		void Rotate(Quaternion q, Space relativeTo) {
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		/// <summary>Re-parents; with worldPositionStays the world pose is kept, else the local one. Activation follows the new parent.</summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == this || (p != null && p.IsChildOf(this))) return;
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = Divide(scale, ps);
			}
			bool now = go.activeInHierarchy;
			if (!was && now) Messages.Activated(go);
			else if (was && !now) Messages.Deactivated(go);
		}

		public bool IsChildOf(Transform p) {
			for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
			return false;
		}

		/// <summary>The child by name, or by path "a/b" below this transform; inactive children count.</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>The place among the parent's children, or among the scene's roots.</summary>
		public int GetSiblingIndex() {
			return m_Parent == null ? Scene.objects.FindAll(g => g.m_Transform.m_Parent == null).IndexOf(m_GameObject) : m_Parent.m_Children.IndexOf(this);
		}

		/// <summary>A Transform subclass added to the object (RectTransform) takes over from the old transform.</summary>
		internal void ReplaceTransform(Transform old) {
			m_LocalPosition = old.m_LocalPosition;
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			m_Parent = old.m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
			m_Children = old.m_Children;
			foreach (Transform c in m_Children) c.m_Parent = this;
			GameObject go = old.m_GameObject;
			go.m_Components[go.m_Components.IndexOf(old)] = this;
			go.m_Transform = this;
			old.m_Destroyed = true;
		}

		internal override void ResetForClone(GameObject go) {
			base.ResetForClone(go);
			m_Parent = null;
			m_Children = new List<Transform>();
		}
	}
}
