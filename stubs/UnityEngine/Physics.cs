// A plain stand-in of the Unity engine, written to run the game's scripts outside Unity: 2D physics
// enough for the game's messages. Bodies fall under gravity; nothing bounces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;

		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3 (value.x, value.y, transform.position.z); }
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D> (); } }
		internal Vector2 center { get { return (Vector2)transform.position + Vector2.Scale (offset, transform.lossyScale); } }
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max (Mathf.Abs (s.x), Mathf.Abs (s.y)); } }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		internal Vector2 half { get { return Vector2.Scale (size, transform.lossyScale) / 2; } }
	}

	public class Collision2D {
		public Collider2D collider;
		public Collider2D otherCollider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2 (0, -9.81f);
		static HashSet<(int, int)> touching = new HashSet<(int, int)> ();

		/// <summary>
		/// Moves every awake, non-kinematic body, then sends OnTriggerEnter2D (either collider a
		/// trigger) or OnCollisionEnter2D to both objects of each pair that starts to overlap. A
		/// pair needs at least one moving body.
		/// </summary>
		internal static void Step (float dt) {
			foreach (Rigidbody2D body in Resources.FindObjectsOfTypeAll<Rigidbody2D> ()) {
				if (body.isKinematic || !body.gameObject.activeInHierarchy) continue;
				// Unlike Unity, this stub ignores gravityScale, mass and drag and never applies
				// angularVelocity. Bodies only fall and move; the loop below reports contacts and
				// never pushes bodies apart.
				body.velocity += gravity * dt;
				body.position += body.velocity * dt;
			}
			Collider2D[] colliders = Resources.FindObjectsOfTypeAll<Collider2D> ().Where (c => c.isActiveAndEnabled).ToArray ();
			var now = new HashSet<(int, int)> ();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !(Moving (a) || Moving (b)) || !Overlap (a, b)) continue;
					var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
					now.Add (key);
					// Only the enter messages are sent. Unity also sends the Stay and Exit
					// messages, which this stub never does.
					if (touching.Contains (key)) continue;
					if (a.isTrigger || b.isTrigger) {
						a.SendMessage ("OnTriggerEnter2D", b);
						b.SendMessage ("OnTriggerEnter2D", a);
					} else {
						a.SendMessage ("OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a });
						b.SendMessage ("OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b });
					}
				}
			}
			touching = now;
		}

		static bool Moving (Collider2D c) {
			Rigidbody2D body = c.attachedRigidbody;
			return body != null && !body.isKinematic;
		}

		static bool Overlap (Collider2D a, Collider2D b) {
			if (a is BoxCollider2D && b is CircleCollider2D) return Overlap (b, a);
			if (a is CircleCollider2D circle) {
				if (b is CircleCollider2D other) return Vector2.Distance (circle.center, other.center) < circle.worldRadius + other.worldRadius;
				BoxCollider2D box = (BoxCollider2D)b;
				Vector2 min = box.center - box.half, max = box.center + box.half, c = circle.center;
				var nearest = new Vector2 (Mathf.Clamp (c.x, min.x, max.x), Mathf.Clamp (c.y, min.y, max.y));
				return Vector2.Distance (nearest, c) < circle.worldRadius;
			}
			BoxCollider2D p = (BoxCollider2D)a, q = (BoxCollider2D)b;
			Vector2 d = p.center - q.center, h = p.half + q.half;
			return Mathf.Abs (d.x) < h.x && Mathf.Abs (d.y) < h.y;
		}
	}
}
