using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.telvania;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the game's scene and plays it with the player's input, one line at a time
/// from standard input. After each line it prints what changed on screen; the console log comes
/// as it is written.
/// </summary>
public class Player {
	const float STEP = 0.5f;

	readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
	string shownButtons = "", shownBall = "";

	public static void Main() {
		GameScene.Load();
		var player = new Player();
		player.Wait(STEP);
		Console.Write(player.Screen());
		for (string line; (line = Console.ReadLine()) != null;) {
			if (line.Trim().Length > 0) {
				Console.Write(player.Do(line.Trim()));
			}
		}
	}

	/// <summary>
	/// One line of input: "throw DX DY", "back", "wait SECONDS", "type TEXT", or a button's name.
	/// Time runs on for half a second after each, a wait excepted.
	/// </summary>
	public string Do(string line) {
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		string answer = "";
		switch (words[0]) {
			case "throw":
				float[] d = rest.Split(' ').Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
				answer = Throw(d[0], d[1]) ? "" : "No ball in hand.\n";
				break;
			case "back":
				Host.PressBack();
				break;
			case "wait":
				Wait(float.Parse(rest, CultureInfo.InvariantCulture));
				return Screen();
			case "type":
				InputField field = Resources.FindObjectsOfTypeAll<InputField>().FirstOrDefault(f => f.isActiveAndEnabled && f.interactable);
				if (field == null) {
					answer = "No field to type in.\n";
				} else {
					field.text = rest;
				}
				break;
			default:
				answer = Press(line) ? "" : "No button " + line + " to press.\n";
				break;
		}
		Wait(STEP);
		return answer + Screen();
	}

	public void Wait(float seconds) {
		Host.Run(seconds);
	}

	/// <summary>
	/// Presses a button or toggle by its name; a toggle turns its siblings off, as a group does.
	/// </summary>
	public bool Press(string name) {
		Selectable target = Pressable().FirstOrDefault(s => s.name == name);
		try {
			if (target is Button button) {
				button.onClick.Invoke();
			} else if (target is Toggle toggle) {
				foreach (Toggle other in toggle.transform.parent.GetComponentsInChildren<Toggle>()) {
					other.isOn = other == toggle;
				}
			}
		} catch (Exception e) {
			Debug.LogException(e);
		}
		return target != null;
	}

	/// <summary>
	/// The shown, interactable buttons and toggles; while a dialog is open, the dimmer behind it
	/// leaves only the top dialog's.
	/// </summary>
	static IEnumerable<Selectable> Pressable() {
		var dialog = Resources.FindObjectsOfTypeAll<com.telvania.view.DialogView>().Where(d => d.isActiveAndEnabled).OrderBy(d => d.transform.GetSiblingIndex()).LastOrDefault();
		return (dialog == null ? Resources.FindObjectsOfTypeAll<Selectable>() : dialog.GetComponentsInChildren<Selectable>())
			.Where(s => s.isActiveAndEnabled && s.interactable && !(s is InputField));
	}

	/// <summary>
	/// Presses on the ball in hand, drags by (dx, dy) over a few frames and lets go.
	/// </summary>
	public bool Throw(float dx, float dy) {
		Ball ball = BallInHand();
		if (ball == null) {
			return false;
		}
		Vector2 from = ball.transform.position;
		Host.MouseDown(from);
		Host.Frame();
		for (int i = 1; i <= 5; i++) {
			Host.MouseMove(from + new Vector2(dx, dy) * (i / 5f));
			Host.Frame();
		}
		Host.MouseUp(from + new Vector2(dx, dy));
		Host.Frame();
		return true;
	}

	public static Ball BallInHand() {
		return Resources.FindObjectsOfTypeAll<Ball>().FirstOrDefault(b => b.gameObject.activeInHierarchy && b.rigidBody.isKinematic);
	}

	/// <summary>
	/// The texts on screen that changed, the buttons when they changed, and the ball in hand.
	/// </summary>
	public string Screen() {
		string screen = "";
		foreach (Text text in Resources.FindObjectsOfTypeAll<Text>().Where(t => t.isActiveAndEnabled)) {
			if (shown.TryGetValue(text, out string was) ? was != text.text : text.text.Length > 0) {
				screen += string.Format("  {0}: {1}\n", text.name, text.text);
			}
			shown[text] = text.text;
		}
		foreach (Text gone in shown.Keys.Where(t => !t.isActiveAndEnabled).ToArray()) {
			shown.Remove(gone);
		}
		string buttons = string.Join(" ", Pressable().Select(s => s.name));
		if (buttons != shownButtons) {
			screen += "  [buttons] " + buttons + "\n";
		}
		shownButtons = buttons;
		Ball ball = BallInHand();
		string ballText = ball == null ? "" : "  [ball in hand at " + (Vector2)ball.transform.position + ", net at " + (Vector2)GameScene.NET + "]\n";
		if (ballText != shownBall) {
			screen += ballText;
		}
		shownBall = ballText;
		return screen;
	}
}
