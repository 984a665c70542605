// Stand-in for the Unity engine, not its code: box colliders, rays and collision messages, with no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Impulse }

[Flags]
public enum RigidbodyConstraints { FreezePositionZ = 1, FreezeRotation = 2 }

public struct RaycastHit {
	public Collider collider;
	public float distance;
}

public struct ContactPoint {
	public Vector3 normal;
}

public class Collision {
	public GameObject gameObject;
	public ContactPoint[] contacts;
	public Transform transform => gameObject.transform;
}

public struct Bounds {
	public Vector3 center, extents;

	public Bounds(Vector3 center, Vector3 size) {
		this.center = center;
		extents = size / 2;
	}
}

public class Rigidbody : Component {
	public RigidbodyConstraints constraints;
	public bool isKinematic;
	public Vector3 velocity;

	// Mass 1: an impulse changes the velocity by the force.
	public void AddForce(Vector3 force, ForceMode mode) {
		if (!isKinematic)
			velocity += force;
	}
}

public class Collider : Component {
	/// <summary>
	/// Every collider is taken as a box, so any other Collider type throws here.
	/// </summary>
	public Bounds bounds => new Bounds(transform.position, ((BoxCollider)this).size);
}

public class BoxCollider : Collider {
	public Vector3 size = Vector3.one;
}

public static class Physics {
	internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
	internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

	public static void IgnoreCollision(Collider collider1, Collider collider2) {
		ignored.Add((collider1, collider2));
		ignored.Add((collider2, collider1));
	}

	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

	// Colliders that contain the origin are not hit.
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
		hitInfo = new RaycastHit { distance = maxDistance };
		foreach (Collider c in Engine.Scene<Collider>()) {
			Bounds b = c.bounds;
			float near = 0, far = hitInfo.distance;
			bool inside = true;
			for (int i = 0; i < 3; i++) {
				float low = b.center[i] - b.extents[i], high = b.center[i] + b.extents[i];
				inside &= origin[i] > low && origin[i] < high;
				float t1 = (low - origin[i]) / direction[i], t2 = (high - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (!inside && near <= far)
				hitInfo = new RaycastHit { collider = c, distance = near };
		}
		return hitInfo.collider;
	}

	// Moves the bodies, then tells both objects of each overlapping pair where one body moves.
	internal static void Step() {
		// Bodies pass through each other. Overlaps are reported but never pushed apart, unlike
		// Unity.
		foreach (Rigidbody body in Engine.Scene<Rigidbody>())
			if (!body.isKinematic)
				body.transform.position += body.velocity * Time.deltaTime;
		var now = new HashSet<(Collider, Collider)>();
		List<Collider> colliders = Engine.Scene<Collider>();
		for (int i = 0; i < colliders.Count; i++)
			for (int j = i + 1; j < colliders.Count; j++) {
				Collider a = colliders[i], b = colliders[j];
				if (ignored.Contains((a, b)) || !Moving(a) && !Moving(b))
					continue;
				Vector3 offset = a.bounds.center - b.bounds.center;
				float[] overlap = Enumerable.Range(0, 3).Select(k => a.bounds.extents[k] + b.bounds.extents[k] - Math.Abs(offset[k])).ToArray();
				if (overlap.Min() <= 0)
					continue;
				int axis = Array.IndexOf(overlap, overlap.Min());
				Vector3 normal = default;
				normal[axis] = Math.Sign(offset[axis]);
				string message = touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
				now.Add((a, b));
				Tell(a, b, normal, message);
				Tell(b, a, -normal, message);
			}
		// No OnCollisionExit is sent when a pair parts, unlike Unity.
		touching = now;
	}

	static bool Moving(Collider c) => c.rigidbody && !c.rigidbody.isKinematic;

	static void Tell(Collider receiver, Collider other, Vector3 normal, string message) {
		var collision = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { normal = normal } } };
		receiver.gameObject.Send(message, collision);
	}
}
