// Engine stand-in: plain physics (rigidbodies move by their velocity, axis-aligned box colliders, Raycast, trigger and collision enter).
using System;
using System.Collections.Generic;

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
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public sealed class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public ContactPoint[] contacts { get; internal set; }
	}

	public static class Physics
	{
		/// <summary>Stored only; the stand-in applies no gravity.</summary>
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>The nearest box, trigger or not, that the ray enters within the distance; a box holding the start is not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Colliders(null))
			{
				float t;
				if (Enters(c, ray.origin, ray.direction, out t) && t <= distance && t < best)
				{
					best = t;
					hitInfo.collider = c;
					hitInfo.distance = t;
					hitInfo.point = ray.origin + ray.direction * t;
				}
			}
			return hitInfo.collider != null;
		}

		static List<Collider> Colliders(GameObject except)
		{
			List<Collider> list = new List<Collider>();
			foreach (Component c in Runtime.s_Components)
			{
				Collider col = c as Collider;
				if (col != null && !col.m_Destroyed && col.gameObject.m_Active && col.gameObject != except) list.Add(col);
			}
			return list;
		}

		/// <summary>Where (in units of dir) the line from origin enters the box; false if it starts inside or never enters.</summary>
		static bool Enters(Collider c, Vector3 origin, Vector3 dir, out float tEnter)
		{
			tEnter = 0f;
			Vector3 min, max;
			if (!c.Bounds(out min, out max)) return false;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			bool inside = true;
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int i = 0; i < 3; ++i)
			{
				if (o[i] < lo[i] || o[i] > hi[i]) inside = false;
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (inside || tmin > tmax || tmin < 0f) return false;
			tEnter = tmin;
			return true;
		}

		/// <summary>Moves every active rigidbody by its velocity and reports the boxes its path entered.</summary>
		internal static void Step(float dt)
		{
			foreach (Component comp in Runtime.s_Components.ToArray())
			{
				Rigidbody rb = comp as Rigidbody;
				if (rb == null || rb.m_Destroyed || !rb.gameObject.m_Active) continue;
				Vector3 from = rb.transform.position, move = rb.velocity * dt;
				if (move == Vector3.zero) continue;
				rb.transform.position = from + move;
				List<KeyValuePair<float, Collider>> hits = new List<KeyValuePair<float, Collider>>();
				foreach (Collider c in Colliders(rb.gameObject))
				{
					float t;
					if (Enters(c, from, move, out t) && t <= 1f) hits.Add(new KeyValuePair<float, Collider>(t, c));
				}
				hits.Sort((a, b) => a.Key.CompareTo(b.Key));
				foreach (KeyValuePair<float, Collider> hit in hits)
				{
					if (hit.Value.isTrigger)
					{
						rb.gameObject.SendMessage("OnTriggerEnter", hit.Value, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						Collision col = new Collision();
						col.collider = hit.Value;
						ContactPoint contact = new ContactPoint();
						contact.point = from + move * hit.Key;
						col.contacts = new ContactPoint[] { contact };
						rb.gameObject.SendMessage("OnCollisionEnter", col, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
}
