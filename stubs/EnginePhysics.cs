// Stand-in for the Unity engine: physics queries. Physics.Raycast/RaycastAll test rays against the
// BoxColliders of active objects in world space (through each object's position, rotation and scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal override void OnAdded() { Scene.colliders.Add(this); }
		internal override void ResetForClone(GameObject go) { base.ResetForClone(go); Scene.colliders.Add(this); }
		internal override void Release() { Scene.colliders.Remove(this); base.Release(); }

		internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) { hit = default(RaycastHit); return false; }
	}

	/// <summary>A box around center, in the object's local space. Added next to a mesh, it fits the mesh, as in Unity.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void OnAdded() {
			base.OnAdded();
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null) {
				Bounds b = mf.sharedMesh.bounds;
				center = b.center;
				size = b.size;
			}
		}

		/// <summary>Slab test in local space; a ray that starts inside the box does not hit it.</summary>
		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformVector(ray.direction);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++) {
				float h = Math.Abs(size[i]) * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f) {
					if (Math.Abs(o[i]) > h) return false;
					continue;
				}
				float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
				float s = -Math.Sign(d[i]);
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			hit.m_Collider = this;
			hit.distance = tmin;
			hit.point = ray.GetPoint(tmin);
			hit.normal = t.TransformDirection(n).normalized;
			return true;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		/// <summary>Every enabled collider on an active object in the layers that the ray meets within maxDistance.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (Collider c in Scene.colliders.ToArray()) {
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.Intersect(ray, maxDistance, out h)) hits.Add(h);
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }

		/// <summary>The nearest hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default(RaycastHit);
			bool any = false;
			foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask)) {
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			}
			return any;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
	}
}
