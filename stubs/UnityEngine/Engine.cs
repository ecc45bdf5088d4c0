// A plain stand-in of the Unity engine, written to run the game's scripts outside Unity: the frame
// loop and the engine's services. Nothing is drawn and no sound plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>
	/// Not a Unity API: what the engine does for the game's host. It loads a scene built in code,
	/// runs frames in Unity's order and feeds the mouse and the back key.
	/// </summary>
	public static class Host {
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<ScriptableObject> pendingAssets = new List<ScriptableObject> ();
		internal static bool loading;

		/// <summary>
		/// Starts a new scene: every object of the last one is destroyed. Then build runs with the
		/// messages held back, as a scene load sets serialized fields first; after it the assets
		/// and the active objects wake.
		/// </summary>
		public static void Load (Action build) {
			foreach (GameObject go in objects.Where (go => go.transform.parent == null).ToArray ()) Object.Destroy (go);
			objects.Clear ();
			behaviours.Clear ();
			coroutines.Clear ();
			Input.Clear ();
			loading = true;
			try {
				build ();
			} finally {
				loading = false;
			}
			foreach (ScriptableObject asset in pendingAssets.ToArray ()) Messages.Wake (asset);
			pendingAssets.Clear ();
			foreach (GameObject go in objects.Where (go => go.transform.parent == null && go.activeInHierarchy).ToArray ()) {
				Messages.Activate (go);
			}
		}

		/// <summary>
		/// Holds an object out of the scene, as a prefab asset: it gets no messages; its clones do.
		/// </summary>
		public static T Prefab<T> (T component) where T : Component {
			foreach (GameObject go in component.gameObject.Tree ()) go.isPrefab = true;
			return component;
		}

		/// <summary>
		/// One frame: Start for new scripts, physics, Update, then the coroutines.
		/// </summary>
		public static void Frame (float deltaTime = 0.02f) {
			Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
			Time.time += deltaTime;
			Time.unscaledTime += deltaTime;
			Time.frameCount++;
			behaviours.RemoveAll (mb => mb.destroyed);
			// Scripts that a Start adds start in the same frame.
			for (MonoBehaviour mb; (mb = behaviours.FirstOrDefault (b => !b.started && b.enabledSent && b.isActiveAndEnabled)) != null;) {
				mb.started = true;
				if (Messages.Send (mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine (routine);
			}
			Physics2D.Step (deltaTime);
			foreach (MonoBehaviour mb in behaviours.ToArray ()) {
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send (mb, "Update");
			}
			foreach (Coroutine c in coroutines.ToArray ()) {
				if (!c.done && c.startFrame != Time.frameCount && !c.isWaiting) c.Step ();
			}
			coroutines.RemoveAll (c => c.done);
			Input.Clear ();
		}

		public static void Run (float seconds, float deltaTime = 0.02f) {
			for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Frame (deltaTime);
		}

		public static void MouseDown (Vector2 position) {
			Input.mousePosition = position;
			Input.buttonDown = true;
		}

		public static void MouseMove (Vector2 position) { Input.mousePosition = position; }

		public static void MouseUp (Vector2 position) {
			Input.mousePosition = position;
			Input.buttonUp = true;
		}

		public static void PressBack () { Input.escape = true; }

		internal static void StopCoroutines (MonoBehaviour owner) {
			foreach (Coroutine c in coroutines) {
				if (c.owner == owner) c.done = true;
			}
		}
	}

	public static class Time {
		public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
		public static int frameCount;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input {
		internal static bool buttonDown, buttonUp, escape;
		public static Vector3 mousePosition;

		public static bool GetMouseButtonDown (int button) { return button == 0 && buttonDown; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && buttonUp; }
		public static bool GetKeyDown (KeyCode key) { return key == KeyCode.Escape && escape; }

		// Presses and releases last one frame.
		internal static void Clear () { buttonDown = buttonUp = escape = false; }
	}

	public class Camera : Behaviour {
		public static Camera main { get { return Resources.FindObjectsOfTypeAll<Camera> ().FirstOrDefault (c => c.isActiveAndEnabled); } }

		// The screen is the world here: a point is the same in both.
		public Vector3 ScreenToWorldPoint (Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint (Vector3 position) { return position; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		static void Write (object message, LogType type) {
			string text = message == null ? "Null" : message.ToString ();
			Console.WriteLine (type == LogType.Log ? text : type + ": " + text);
			Application.Report (text, type);
		}

		public static void Log (object message) { Write (message, LogType.Log); }
		public static void LogError (object message) { Write (message, LogType.Error); }
		public static void LogException (Exception exception) { Write (exception, LogType.Exception); }
	}

	public static class Application {
		public delegate void LogCallback (string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		// The PERSISTENT_DATA_PATH setting points it elsewhere, so that a try starts from empty prefs.
		public static string persistentDataPath = Environment.GetEnvironmentVariable ("PERSISTENT_DATA_PATH")
			?? Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");

		internal static void Report (string text, LogType type) {
			if (logMessageReceived != null) logMessageReceived (text, "", type);
		}
	}

	public static class SystemInfo {
		// Stable for this machine and user, as a device's id is.
		public static string deviceUniqueIdentifier {
			get {
				byte[] hash = SHA1.HashData (Encoding.UTF8.GetBytes (Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString (hash).ToLowerInvariant ();
			}
		}
	}

	public static class Resources {
		// Every live object, inactive ones and prefabs too.
		public static T[] FindObjectsOfTypeAll<T> () where T : Object {
			return Host.objects.Where (go => !go.destroyed).SelectMany (go => go.components.OfType<T> ()).ToArray ();
		}

		// No art ships: the asset is a blank sprite named by the path.
		public static ResourceRequest LoadAsync<T> (string path) where T : Object {
			return new ResourceRequest { asset = new Sprite { name = path }, isDone = true };
		}
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		internal override bool keepWaiting { get { return !isDone; } }
	}

	public class ResourceRequest : AsyncOperation {
		public Object asset { get; internal set; }
	}

	/// <summary>
	/// A real HTTP GET, through the proxy that the http_proxy setting names.
	/// </summary>
	public class WWW : YieldInstruction, IDisposable {
		readonly Task<(string text, string error)> request;

		public WWW (string url) { request = Get (url); }

		static async Task<(string, string)> Get (string url) {
			string proxy = Environment.GetEnvironmentVariable ("http_proxy");
			var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty (proxy), Proxy = string.IsNullOrEmpty (proxy) ? null : new WebProxy (proxy) };
			try {
				using (var client = new HttpClient (handler) { Timeout = TimeSpan.FromSeconds (10) }) {
					HttpResponseMessage response = await client.GetAsync (url);
					string body = await response.Content.ReadAsStringAsync ();
					return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			} catch (Exception e) {
				return ("", e.Message);
			}
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return isDone ? request.Result.text : ""; } }
		public string error { get { return isDone ? request.Result.error : null; } }
		internal override bool keepWaiting { get { return !isDone; } }
		public void Dispose () { }
	}

	public static class JsonUtility {
		public static T FromJson<T> (string json) {
			return JsonSerializer.Deserialize<T> (json, new JsonSerializerOptions { IncludeFields = true });
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute (float height = 8) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }
	public class ExecuteInEditMode : Attribute { }
}
