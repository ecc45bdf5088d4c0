using System;
using UnityEngine;

/// <summary>
/// A scene to play in. Its name is also the Resources path of its background.
/// </summary>
[Serializable]
public class SceneInfo {
	public string name;
	public Sprite thumbnail;
}
