// A plain stand-in of the Unity engine, written to run the game's scripts outside Unity: objects,
// components and the messages that Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object equals null, as in Unity.
		public static bool operator == (Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Returns the bare name. Unity's ToString also adds the type in parentheses after the
		/// name.
		/// </summary>
		public override string ToString () { return name; }

		public static T Instantiate<T> (T original) where T : Object { return (T)Instantiate ((Object)original); }

		/// <summary>
		/// Clones the whole hierarchy of a GameObject or component with its serialized fields;
		/// references inside the hierarchy point at the clone. The clone joins the scene.
		/// </summary>
		public static Object Instantiate (Object original) {
			// The cast fails for anything but a GameObject or a component, so a ScriptableObject
			// cannot be cloned in this stub. Unity's Instantiate copies it.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = source.CloneTree (null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component from && !(from is Transform)) {
					Serialization.CopyFields (from, (Component)pair.Value, map);
				}
			}
			if (copy.activeInHierarchy && !Host.loading) Messages.Activate (copy);
			return map[original];
		}

		/// <summary>
		/// Destruction happens at once, OnDestroy included, and the object compares equal to null
		/// right after the call. Unity delays destruction until after the current Update loop, and
		/// the object does not compare equal to null until then.
		/// </summary>
		public static void Destroy (Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) go.DestroyTree ();
			else if (obj is Component c) c.DestroyComponent ();
			else obj.destroyed = true;
		}
	}

	public class ScriptableObject : Object {
		internal bool awoken;

		/// <summary>
		/// While the host loads a scene, the asset wakes (Awake, OnEnable) when the load ends, after
		/// its fields were set.
		/// </summary>
		public static T CreateInstance<T> () where T : ScriptableObject {
			T asset = (T)Activator.CreateInstance (typeof (T), true);
			Serialization.ApplyDefaults (asset);
			if (Host.loading) Host.pendingAssets.Add (asset);
			else Messages.Wake (asset);
			return asset;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool isPrefab;

		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject (string name = "New Game Object", params Type[] types) {
			this.name = name;
			bool isRect = types.Contains (typeof (RectTransform));
			transform = isRect ? new RectTransform () : new Transform ();
			transform.go = this;
			components.Add (transform);
			Host.objects.Add (this);
			foreach (Type type in types) {
				if (type != typeof (RectTransform)) AddComponent (type);
			}
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !isPrefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Messages.HierarchyChanged (this, was);
		}

		public bool CompareTag (string tag) { return this.tag == tag; }

		public T GetComponent<T> () {
			foreach (Component c in components) {
				if (c is T found) return found;
			}
			return default (T);
		}

		public T GetComponentInChildren<T> (bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T> (includeInactive);
			return all.Length > 0 ? all[0] : default (T);
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			var found = new List<T> ();
			foreach (GameObject go in Tree ()) {
				if (includeInactive || go.activeInHierarchy) found.AddRange (go.components.OfType<T> ());
			}
			return found.ToArray ();
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance (type, true);
			c.go = this;
			Serialization.ApplyDefaults (c);
			components.Add (c);
			if (c is MonoBehaviour mb) Host.behaviours.Add (mb);
			if (activeInHierarchy && !Host.loading) Messages.Wake (c);
			return c;
		}

		/// <summary>
		/// Calls the named method, at any access level, on every MonoBehaviour of this object.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			// Sends the message even when the object is inactive, and does nothing when no script
			// has the method. Unity sends no message to an inactive object and, by default, logs
			// an error when nothing receives it.
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour> ().ToArray ()) {
				Messages.Send (mb, methodName, value == null ? new object[0] : new[] { value });
			}
		}

		// This object and all below it, parents first.
		internal IEnumerable<GameObject> Tree () {
			yield return this;
			foreach (Transform child in transform.children.ToArray ()) {
				foreach (GameObject go in child.gameObject.Tree ()) yield return go;
			}
		}

		internal GameObject CloneTree (Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject (name) { tag = tag, active = active };
			map[this] = copy;
			if (transform is RectTransform rect) {
				copy.components.Remove (copy.transform);
				copy.transform = new RectTransform { go = copy, offsetMin = rect.offsetMin, size = rect.size };
				copy.components.Insert (0, copy.transform);
			}
			map[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			copy.transform.SetParent (parent, false);
			foreach (Component c in components) {
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance (c.GetType (), true);
				cc.go = copy;
				copy.components.Add (cc);
				if (cc is MonoBehaviour mb) Host.behaviours.Add (mb);
				map[c] = cc;
			}
			foreach (Transform child in transform.children) child.gameObject.CloneTree (copy.transform, map);
			return copy;
		}

		internal void DestroyTree () {
			if (activeInHierarchy) Messages.Deactivate (this);
			foreach (GameObject go in Tree ().ToArray ()) {
				foreach (Component c in go.components) {
					if (c is MonoBehaviour mb && mb.awoken) Messages.Send (mb, "OnDestroy");
					c.destroyed = true;
				}
				go.destroyed = true;
				Host.objects.Remove (go);
			}
			transform.SetParent (null, false);
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return go.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T> (includeInactive); }
		public bool CompareTag (string tag) { return go.CompareTag (tag); }
		public void SendMessage (string methodName, object value = null) { go.SendMessage (methodName, value); }

		internal void DestroyComponent () {
			if (this is MonoBehaviour mb) {
				Messages.Disable (mb);
				if (mb.awoken) Messages.Send (mb, "OnDestroy");
				Host.StopCoroutines (mb);
			}
			go.components.Remove (this);
			destroyed = true;
		}
	}

	public class Transform : Component {
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Transform parent { get { return parentTf; } set { SetParent (value); } }

		public Vector3 lossyScale {
			get { return parentTf == null ? localScale : Vector3.Scale (parentTf.lossyScale, localScale); }
		}

		// World position: the parent's position plus the local position in the parent's scale;
		// rotation is not drawn, so it does not move children.
		public Vector3 position {
			get { return parentTf == null ? localPosition : parentTf.position + Vector3.Scale (parentTf.lossyScale, localPosition); }
			set {
				if (parentTf == null) {
					localPosition = value;
					return;
				}
				Vector3 d = value - parentTf.position, s = parentTf.lossyScale;
				localPosition = new Vector3 (Unscale (d.x, s.x), Unscale (d.y, s.y), Unscale (d.z, s.z));
			}
		}

		public Quaternion rotation {
			get { return parentTf == null ? localRotation : parentTf.rotation * localRotation; }
			// Stores the value as the local rotation, so under a rotated parent, reading rotation
			// back adds the parent's angles to it. Unity converts a world rotation into the
			// parent's space.
			set { localRotation = value; }
		}

		static float Unscale (float v, float s) { return Math.Abs (s) < 1e-6f ? v : v / s; }

		public void SetParent (Transform newParent, bool worldPositionStays = true) {
			Vector3 world = position;
			bool was = go.activeInHierarchy;
			if (parentTf != null) parentTf.children.Remove (this);
			parentTf = newParent;
			if (newParent != null) newParent.children.Add (this);
			// Only the world position is kept. Unity's SetParent with worldPositionStays also
			// keeps the world rotation and scale.
			if (worldPositionStays) position = world;
			Messages.HierarchyChanged (go, was);
		}

		public int GetSiblingIndex () { return parentTf == null ? 0 : parentTf.children.IndexOf (this); }

		public void SetSiblingIndex (int index) {
			if (parentTf == null) return;
			parentTf.children.Remove (this);
			parentTf.children.Insert (Mathf.Clamp (index, 0, parentTf.children.Count), this);
		}

		public Transform Find (string name) {
			// Matches direct children by exact name only. Unity's Find also takes a path such as
			// "a/b" that leads through nested children.
			foreach (Transform child in children) {
				if (child.name == name) return child;
			}
			return null;
		}
	}

	public class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }

		public Vector2 offsetMin { get; set; }
		public Vector2 size { get; set; }

		public void SetSizeWithCurrentAnchors (Axis axis, float value) {
			size = axis == Axis.Horizontal ? new Vector2 (value, size.y) : new Vector2 (size.x, value);
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && go.activeInHierarchy && mb.awoken) {
					if (value) Messages.Wake (mb);
					else Messages.Disable (mb);
				}
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, enabledSent, started;

		/// <summary>
		/// Runs the routine at once up to its first yield, then once a frame after Update, as
		/// Unity does. An inactive object cannot start one.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine (this, routine);
			Host.coroutines.Add (coroutine);
			coroutine.Step ();
			return coroutine;
		}

		public Coroutine StartCoroutine (string methodName) {
			return StartCoroutine ((IEnumerator)Messages.Send (this, methodName));
		}

		public void StopAllCoroutines () { Host.StopCoroutines (this); }
	}

	public class YieldInstruction {
		internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		readonly float end;
		/// <summary>
		/// The deadline is fixed when the instruction is made, so an instance that is cached and
		/// yielded again later no longer waits. Unity starts the wait when the coroutine yields it.
		/// </summary>
		public WaitForSeconds (float seconds) { end = Time.time + seconds; }
		internal override bool keepWaiting { get { return Time.time < end - 1e-4f; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly int startFrame = Time.frameCount;
		internal bool done;
		readonly IEnumerator routine;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal override bool keepWaiting { get { return !done; } }
		internal bool isWaiting { get { return routine.Current is YieldInstruction y && y.keepWaiting; } }

		internal void Step () {
			try {
				if (!done && !routine.MoveNext ()) done = true;
			} catch (Exception e) {
				done = true;
				Debug.LogException (e);
			}
		}
	}

	/// <summary>
	/// Finds message methods by name at any access level, in the class and its bases, and sends
	/// Unity's life-cycle messages.
	/// </summary>
	internal static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo> ();

		internal static MethodInfo Find (Type type, string name) {
			if (cache.TryGetValue ((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length <= 1);
			}
			return cache[(type, name)] = found;
		}

		// Exceptions are logged and the frame goes on, as in Unity.
		internal static object Send (Object target, string name, params object[] args) {
			MethodInfo method = Find (target.GetType (), name);
			if (method == null) return null;
			try {
				return method.Invoke (target, method.GetParameters ().Length == 0 ? null : args.Length > 0 ? args : new object[1]);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
				return null;
			}
		}

		internal static void Wake (Object target) {
			if (target is ScriptableObject asset) {
				if (asset.awoken) return;
				asset.awoken = true;
				Send (asset, "Awake");
				Send (asset, "OnEnable");
				return;
			}
			if (!(target is MonoBehaviour mb)) return;
			if (!mb.awoken) {
				mb.awoken = true;
				Send (mb, "Awake");
			}
			if (mb.enabled && !mb.enabledSent && mb.gameObject.activeInHierarchy && !mb.destroyed) {
				mb.enabledSent = true;
				Send (mb, "OnEnable");
			}
		}

		// Awake and OnEnable, component by component, parents before children.
		internal static void Activate (GameObject root) {
			foreach (GameObject go in root.Tree ().ToArray ()) {
				foreach (Component c in go.components.ToArray ()) {
					if (go.activeInHierarchy) Wake (c);
				}
			}
		}

		// OnDisable for every enabled script below, and their coroutines stop.
		internal static void Deactivate (GameObject root) {
			foreach (GameObject go in root.Tree ().ToArray ()) {
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour> ().ToArray ()) {
					Disable (mb);
					Host.StopCoroutines (mb);
				}
			}
		}

		internal static void Disable (MonoBehaviour mb) {
			if (!mb.enabledSent) return;
			mb.enabledSent = false;
			Send (mb, "OnDisable");
		}

		// Wakes what came into the active hierarchy (not while a scene loads), disables what left it.
		internal static void HierarchyChanged (GameObject root, bool wasActive) {
			bool now = root.activeInHierarchy;
			if (now && !wasActive && !Host.loading) Activate (root);
			if (wasActive && !now) Deactivate (root);
		}
	}

	/// <summary>
	/// What Unity's serializer does for the scripts: defaults for new objects and the copy that
	/// Instantiate makes.
	/// </summary>
	internal static class Serialization {
		static IEnumerable<FieldInfo> Fields (Type type) {
			for (Type t = type; t != typeof (Component) && t != typeof (Behaviour) && t != typeof (MonoBehaviour) && t != typeof (Object) && t != typeof (ScriptableObject); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool engineType = t.Assembly == typeof (Object).Assembly;
					if (engineType || (f.IsPublic || f.IsDefined (typeof (SerializeField))) && !f.IsDefined (typeof (NonSerializedAttribute))) yield return f;
				}
			}
		}

		// Null arrays become empty, strings "", and serializable classes (UnityEvents among them)
		// exist; Unity objects and .NET's own types stay as they are.
		internal static void ApplyDefaults (Object target) {
			if (target.GetType ().Assembly == typeof (Object).Assembly) return;
			foreach (FieldInfo f in Fields (target.GetType ())) {
				Type t = f.FieldType;
				if (f.GetValue (target) != null || t.IsValueType) continue;
				if (t.IsArray) f.SetValue (target, Array.CreateInstance (t.GetElementType (), 0));
				else if (t == typeof (string)) f.SetValue (target, "");
				else if (t.IsDefined (typeof (SerializableAttribute), false) && !typeof (Object).IsAssignableFrom (t) && !t.Namespace.StartsWith ("System") && t.GetConstructor (Type.EmptyTypes) != null) {
					f.SetValue (target, Activator.CreateInstance (t));
				}
			}
		}

		internal static void CopyFields (Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			foreach (FieldInfo f in Fields (from.GetType ())) {
				f.SetValue (to, Remap (f.GetValue (from), map));
			}
		}

		static object Remap (object value, Dictionary<Object, Object> map) {
			if (value is Object o && map.TryGetValue (o, out Object clone)) return clone;
			if (value is Array array && typeof (Object).IsAssignableFrom (array.GetType ().GetElementType ())) {
				Array copy = (Array)array.Clone ();
				for (int i = 0; i < copy.Length; i++) copy.SetValue (Remap (copy.GetValue (i), map), i);
				return copy;
			}
			// Everything but Unity objects and arrays of them is returned unchanged, so a clone
			// shares lists, other arrays and serializable class instances with its original.
			// Unity's Instantiate gives the clone its own copies of these.
			return value;
		}
	}
}
