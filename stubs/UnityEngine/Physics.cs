// Stand-in for Unity's colliders: Collider.Raycast really intersects boxes, spheres and meshes in world space.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
				return false;
			// Intersect in local space, then measure the distance back in world space.
			Matrix4x4 toWorld = ToWorld(), toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			float t;
			if (!LocalRaycast(o, d, out t))
				return false;
			hit.point = toWorld.MultiplyPoint3x4(o + d * t);
			return Vector3.Distance(ray.origin, hit.point) <= maxDistance;
		}
		internal virtual bool LocalRaycast(Vector3 o, Vector3 d, out float t) { t = 0; return false; }
		internal virtual Matrix4x4 ToWorld() { return transform.localToWorldMatrix; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 half = size * 0.5f;
			t = 0;
			for (int i = 0; i < 3; i++) {
				float lo = center[i] - Mathf.Abs(half[i]), hi = center[i] + Mathf.Abs(half[i]);
				if (Mathf.Abs(d[i]) < 1e-12f) {
					if (o[i] < lo || o[i] > hi)
						return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0)
				return false;
			t = tmin >= 0 ? tmin : 0;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		// The sphere stays round: its centre goes through the transform, and its radius scales by the
		// largest scale component.
		internal override Matrix4x4 ToWorld()
		{
			Vector3 s = transform.lossyScale;
			float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(m, m, m));
		}
		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t)
		{
			float a = Vector3.Dot(d, d), b = Vector3.Dot(o, d), c = Vector3.Dot(o, o) - radius * radius;
			float disc = b * b - a * c;
			t = 0;
			if (disc < 0 || a == 0)
				return false;
			float s = Mathf.Sqrt(disc), t1 = (-b - s) / a, t2 = (-b + s) / a;
			if (t2 < 0)
				return false;
			t = t1 >= 0 ? t1 : 0;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t)
		{
			t = float.PositiveInfinity;
			if (sharedMesh == null)
				return false;
			Vector3[] v = sharedMesh.vertices;
			int[] tri = sharedMesh.triangles;
			for (int i = 0; i + 2 < tri.Length; i += 3) {
				float u;
				if (Triangle(o, d, v[tri[i]], v[tri[i + 1]], v[tri[i + 2]], out u) && u < t)
					t = u;
			}
			return !float.IsPositiveInfinity(t);
		}
		// Moller-Trumbore, both faces.
		static bool Triangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t)
		{
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			t = 0;
			if (Mathf.Abs(det) < 1e-12f)
				return false;
			Vector3 s = o - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0 || u > 1)
				return false;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(d, q) / det;
			if (w < 0 || u + w > 1)
				return false;
			t = Vector3.Dot(e2, q) / det;
			return t >= 0;
		}
	}
}
