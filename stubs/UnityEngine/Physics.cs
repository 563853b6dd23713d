// Stand-in for the Unity engine's physics queries: rays hit the enabled BoxColliders of active objects by their
// world position, rotation, scale, center and size; LayerMask knows the layers that the scripts name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		internal float distance { get; set; }
		internal Collider collider { get; set; }
		public Transform transform { get { return collider.transform; } }
	}

	public class Collider : Component
	{
		bool disabled;

		public bool enabled
		{
			get { return !disabled; }
			set { disabled = !value; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal bool Hit(Ray ray, float maxDistance, out float distance)
		{
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 along = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { along.x, along.y, along.z };
			float[] min = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
			float[] max = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i])
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray that starts inside a box hits here at distance 0, unlike Unity, where a
			// raycast does not detect colliders that contain its origin.
			distance = Math.Max(near, 0);
			return near <= far && far >= 0 && distance <= maxDistance;
		}
	}

	public class Rigidbody : Component
	{
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Header" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layers, layerName);
		}
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			// Every enabled box is tested whatever its layer here, unlike Unity, whose default
			// raycasts skip the Ignore Raycast layer; other collider types are never hit.
			foreach (BoxCollider box in Host.FindComponents(typeof(BoxCollider)).Cast<BoxCollider>())
			{
				float distance;
				if (box.enabled && box.Hit(ray, maxDistance, out distance))
					hits.Add(new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = box });
			}
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance);
			hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
			return hits.Length > 0;
		}
	}
}
