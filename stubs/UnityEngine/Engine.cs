// Stand-in for the Unity engine, not its code: the frame loop that the host runs, time, logging and maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// The stand-in's own frame loop, in Unity's order of calls.
public static class Engine {
	internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
	internal static List<(Object obj, float due)> pending = new List<(Object, float)>();

	public static void Step(float deltaTime) {
		Time.deltaTime = deltaTime;
		Time.time += deltaTime;
		// No Awake or OnEnable is sent, unlike Unity.
		foreach (MonoBehaviour script in Scene<MonoBehaviour>())
			if (!script.started) {
				script.started = true;
				script.Send("Start");
			}
		// FixedUpdate runs once a frame with the frame's deltaTime; Unity runs it at a fixed step,
		// zero or more times a frame.
		Scene<MonoBehaviour>().ForEach(script => script.Send("FixedUpdate"));
		Physics.Step();
		Scene<MonoBehaviour>().ForEach(script => script.Send("Update"));
		// Whatever a routine yields, it resumes at the next frame; Unity would hold it for a
		// yielded WaitForSeconds.
		foreach (var c in coroutines.ToList())
			if (!c.owner || !c.routine.MoveNext())
				coroutines.Remove(c);
		foreach (var d in pending.ToList())
			if (d.due <= Time.time) {
				pending.Remove(d);
				Object.DestroyImmediate(d.obj);
			}
	}

	// Empties the scene, for the tests.
	public static void Reset() {
		GameObject.all.Clear();
		coroutines.Clear();
		pending.Clear();
		Physics.ignored.Clear();
		Physics.touching.Clear();
		Time.time = 0;
	}

	internal static List<T> Scene<T>() => GameObject.all.SelectMany(g => g.components).OfType<T>().ToList();
}

public static class Time {
	public static float time, deltaTime;
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
}

public static class Mathf {
	public static float Abs(float f) => Math.Abs(f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
	public static float Floor(float f) => (float)Math.Floor(f);
	public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
}

public static class Random {
	static System.Random random = new System.Random();
	// The max is excluded.
	public static int Range(int min, int max) => random.Next(min, max);
}

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z) {
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 left => new Vector3(-1, 0, 0);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);

	public float this[int index] {
		get => index == 0 ? x : index == 1 ? y : z;
		set {
			if (index == 0) x = value; else if (index == 1) y = value; else z = value;
		}
	}

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
	public static Vector3 operator -(Vector3 a) => a * -1;
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
	public override string ToString() => $"({x:0.##;-0.##;0}, {y:0.##;-0.##;0}, {z:0.##;-0.##;0})";
}

// Holds a turn about Y alone.
public struct Quaternion {
	internal float yaw;

	public static Quaternion LookRotation(Vector3 forward) =>
		new Quaternion { yaw = (float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI + 360) % 360 };
}
