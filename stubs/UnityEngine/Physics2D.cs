// A stand-in for the Unity engine: 2D physics queries and contacts over the scene's enabled
// colliders. Boxes and circles are axis-aligned in world space; a point on an edge is outside.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
	}

	public class Collision2D
	{
		internal Collision2D(Collider2D other) { collider = other; }

		public Collider2D collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics2D
	{
		public static readonly Vector2 gravity = new Vector2(0f, -9.81f);

		/// <summary>The colliders that queries and contacts see: live, running and enabled.</summary>
		internal static List<Collider2D> Colliders(int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
			{
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0) found.Add(collider);
			}
			return found;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			return OverlapCircle(point, 0f, layerMask);
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			foreach (Collider2D collider in Colliders(layerMask))
			{
				if (Penetration(collider, point, radius) > 0f) return collider;
			}
			return null;
		}

		/// <summary>
		/// The nearest collider along the ray. A ray that starts inside a collider hits it at the
		/// origin, with its normal against the ray.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			direction = direction.normalized;
			RaycastHit2D nearest = new RaycastHit2D();
			nearest.distance = float.MaxValue;
			foreach (Collider2D collider in Colliders(layerMask))
			{
				float entry;
				Vector2 normal;
				Vector2 point = origin;
				if (Penetration(collider, origin, 0f) > 0f)
				{
					entry = 0f;
					normal = -direction;
				}
				else if (!Enter(collider, origin, direction, out entry, out normal, out point))
				{
					continue;
				}
				if (entry <= distance && entry < nearest.distance)
				{
					nearest.collider = collider;
					nearest.distance = entry;
					nearest.point = point;
					nearest.normal = normal;
				}
			}
			return nearest;
		}

		/// <summary>How deep a circle (a point when the radius is 0) reaches into a collider.</summary>
		internal static float Penetration(Collider2D collider, Vector2 center, float radius)
		{
			Vector2 offset = center - collider.worldCenter;
			BoxCollider2D box = collider as BoxCollider2D;
			if (box != null)
			{
				Vector2 half = box.worldHalfSize;
				float outsideX = Mathf.Abs(offset.x) - half.x;
				float outsideY = Mathf.Abs(offset.y) - half.y;
				if (outsideX <= 0f && outsideY <= 0f) return radius - Mathf.Max(outsideX, outsideY);
				Vector2 gap = new Vector2(Mathf.Max(outsideX, 0f), Mathf.Max(outsideY, 0f));
				return radius - gap.magnitude;
			}
			return radius + ((CircleCollider2D)collider).worldRadius - offset.magnitude;
		}

		/// <summary>Whether two colliders overlap: a circle is tested against the other shape.</summary>
		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			CircleCollider2D circle = a as CircleCollider2D;
			if (circle != null) return Penetration(b, circle.worldCenter, circle.worldRadius) > 0f;
			circle = b as CircleCollider2D;
			if (circle != null) return Penetration(a, circle.worldCenter, circle.worldRadius) > 0f;
			BoxCollider2D boxA = (BoxCollider2D)a;
			BoxCollider2D boxB = (BoxCollider2D)b;
			Vector2 offset = boxA.worldCenter - boxB.worldCenter;
			Vector2 reach = boxA.worldHalfSize + boxB.worldHalfSize;
			return Mathf.Abs(offset.x) < reach.x && Mathf.Abs(offset.y) < reach.y;
		}

		/// <summary>
		/// Where a ray from outside first enters a collider, and the normal there. A point on a box
		/// is put on its edge exactly.
		/// </summary>
		static bool Enter(Collider2D collider, Vector2 origin, Vector2 direction, out float entry, out Vector2 normal, out Vector2 point)
		{
			Vector2 center = collider.worldCenter;
			BoxCollider2D box = collider as BoxCollider2D;
			entry = 0f;
			normal = Vector2.zero;
			point = origin;
			if (box == null)
			{
				float radius = ((CircleCollider2D)collider).worldRadius;
				Vector2 toOrigin = origin - center;
				float b = Vector2.Dot(toOrigin, direction);
				float discriminant = b * b - (toOrigin.sqrMagnitude - radius * radius);
				if (discriminant < 0f) return false;
				entry = -b - Mathf.Sqrt(discriminant);
				point = origin + direction * entry;
				normal = (point - center).normalized;
				return entry >= 0f;
			}
			Vector2 half = box.worldHalfSize;
			float exit = float.MaxValue;
			entry = float.MinValue;
			float[] o = { origin.x - center.x, origin.y - center.y };
			float[] d = { direction.x, direction.y };
			float[] h = { half.x, half.y };
			for (int axis = 0; axis < 2; axis++)
			{
				if (d[axis] == 0f)
				{
					if (Mathf.Abs(o[axis]) >= h[axis]) return false;
					continue;
				}
				float near = (-Mathf.Sign(d[axis]) * h[axis] - o[axis]) / d[axis];
				float far = (Mathf.Sign(d[axis]) * h[axis] - o[axis]) / d[axis];
				if (near > entry)
				{
					entry = near;
					normal = axis == 0 ? new Vector2(-Mathf.Sign(d[axis]), 0f) : new Vector2(0f, -Mathf.Sign(d[axis]));
				}
				exit = Mathf.Min(exit, far);
			}
			point = origin + direction * entry;
			if (normal.x != 0f) point.x = center.x + normal.x * half.x;
			else point.y = center.y + normal.y * half.y;
			return entry <= exit && entry >= 0f;
		}
	}
}
