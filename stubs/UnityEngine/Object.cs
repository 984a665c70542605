// Stand-in for the Unity engine, not its code: objects, components, messages and the scene the scripts run in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum HideFlags { None, DontSave }
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute {
	public Type type;
	public RequireComponent(Type type) => this.type = type;
}

public class AddComponentMenu : Attribute {
	public AddComponentMenu(string menuName) {}
}

public class Object {
	public string name;
	public HideFlags hideFlags;
	internal bool destroyed;

	// A destroyed Object equals null and is false, as in Unity.
	static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
	public static implicit operator bool(Object o) => Alive(o);
	public static bool operator ==(Object a, Object b) => !Alive(a) && !Alive(b) || ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => base.Equals(o);
	public override int GetHashCode() => base.GetHashCode();

	/// <summary>
	/// Unlike Unity, the clone gets no copies of the source's children, and its components are
	/// field-by-field copies whose references still point at the source's objects; Skip(1) leaves
	/// out the source's Transform, because the constructor already made one.
	/// </summary>
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		var source = (GameObject)original;
		var clone = new GameObject(source.name + "(Clone)") { tag = source.tag };
		clone.transform.position = position;
		clone.transform.rotation = rotation;
		foreach (Component c in source.components.Skip(1))
			clone.components.Add(c.Copy(clone));
		return clone;
	}

	// Carried out at the end of the frame in which t runs out.
	public static void Destroy(Object obj, float t = 0) => Engine.pending.Add((obj, Time.time + t));

	public static void DestroyImmediate(Object obj) {
		if (!obj)
			return;
		obj.destroyed = true;
		if (obj is GameObject g) {
			GameObject.all.Remove(g);
			g.components.ForEach(c => c.destroyed = true);
			g.transform.children.ForEach(DestroyImmediate);
		}
		if (obj is Component component)
			component.gameObject.components.Remove(component);
	}
}

public class GameObject : Object {
	internal static List<GameObject> all = new List<GameObject>();
	internal List<Component> components = new List<Component>();
	public string tag = "Untagged";
	public Transform transform;

	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		all.Add(this);
	}

	public Rigidbody rigidbody => GetComponent<Rigidbody>();

	public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag).ToArray();

	public Component AddComponent(Type componentType) {
		foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			if (!GetComponent(required.type))
				AddComponent(required.type);
		var c = (Component)Activator.CreateInstance(componentType);
		c.gameObject = this;
		components.Add(c);
		return c;
	}

	public Component AddComponent(string className) => AddComponent(Type.GetType(className));
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
	public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

	// Calls the method on every script of this object and of its children.
	public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
		if (Broadcast(methodName, parameter) == 0 && options == SendMessageOptions.RequireReceiver)
			Console.Error.WriteLine("BroadcastMessage " + methodName + " has no receiver!");
	}

	int Broadcast(string methodName, object parameter) =>
		Send(methodName, parameter) + transform.children.Sum(child => child.Broadcast(methodName, parameter));

	// Calls the method on every script of this object; returns how many have it.
	internal int Send(string methodName, object parameter) =>
		components.OfType<MonoBehaviour>().ToList().Count(s => s.Send(methodName, parameter));
}

public class Component : Object {
	public GameObject gameObject;
	internal bool started;

	public Transform transform => gameObject.transform;
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Collider collider => GetComponent<Collider>();
	public AudioSource audio => GetComponent<AudioSource>();
	public Animation animation => GetComponent<Animation>();

	public Component GetComponent(Type type) => gameObject.GetComponent(type);
	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

	public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
		gameObject.BroadcastMessage(methodName, parameter, options);

	internal Component Copy(GameObject owner) {
		var c = (Component)MemberwiseClone();
		c.gameObject = owner;
		c.started = false;
		return c;
	}
}

public class MonoBehaviour : Component {
	// Runs to the first yield now, then one step a frame after Update.
	public void StartCoroutine(IEnumerator routine) {
		if (routine.MoveNext())
			Engine.coroutines.Add((this, routine));
	}

	internal bool Send(string methodName, params object[] args) {
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method == null || destroyed)
			return false;
		method.Invoke(this, args);
		return true;
	}
}

// Turns about Y only: the scripts freeze the other axes.
public class Transform : Component {
	public Vector3 position;
	public Quaternion rotation;
	/// <summary>
	/// Setting parent moves nothing: position stays in world space and children do not follow the
	/// parent's moves, unlike Unity.
	/// </summary>
	public Transform parent;

	internal List<GameObject> children => GameObject.all.FindAll(g => ReferenceEquals(g.transform.parent, this));

	public Vector3 localEulerAngles {
		get => new Vector3(0, rotation.yaw, 0);
		set => rotation.yaw = (value.y % 360 + 360) % 360;
	}

	public Vector3 forward {
		get {
			double angle = rotation.yaw * Math.PI / 180;
			return new Vector3((float)Math.Sin(angle), 0, (float)Math.Cos(angle));
		}
	}

	public void Translate(Vector3 translation) {
		Vector3 f = forward;
		position += new Vector3(f.z * translation.x + f.x * translation.z, translation.y, f.z * translation.z - f.x * translation.x);
	}
}
