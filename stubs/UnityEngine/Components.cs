// A plain stand-in of the Unity engine, written to run the game's scripts outside Unity: the
// components and UI that the scripts use. They keep their state; nothing is drawn or heard.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public class Sprite : Object { }
	public class Font : Object { }
	public class AudioClip : Object { }

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
	}

	public class CanvasRenderer {
		float alpha = 1f;
		public void SetAlpha (float alpha) { this.alpha = alpha; }
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool> ();

		public void SetTrigger (string name) { parameters[name] = true; }
		// A trigger stays set: no state machine runs here to consume it.
		public bool GetBool (string name) { return parameters.TryGetValue (name, out bool value) && value; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		// Nothing is heard: the clip set last is what plays.
		public void Play () { }
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	// The scene's persistent listeners are added by the host with AddListener.
	[System.Serializable]
	public class UnityEvent {
		readonly List<UnityAction> calls = new List<UnityAction> ();
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void RemoveListener (UnityAction call) { calls.Remove (call); }
		public void Invoke () { foreach (UnityAction call in calls.ToArray ()) call (); }
	}

	[System.Serializable]
	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>> ();
		public void AddListener (UnityAction<T0> call) { calls.Add (call); }
		public void Invoke (T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray ()) call (arg0); }
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer ();
	}

	public class Text : Graphic {
		public string text = "";
		public Font font;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Outline : Behaviour {
		public Color effectColor;
	}

	public class Selectable : Behaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent ();
		bool value;

		public bool isOn {
			get { return value; }
			set {
				if (this.value == value) return;
				this.value = value;
				onValueChanged.Invoke (value);
			}
		}
	}

	public class InputField : Selectable {
		public string text = "";
	}

	public class ScrollRect : Behaviour {
		public float verticalNormalizedPosition;
	}
}
