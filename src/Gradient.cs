using UnityEngine;

/// <summary>
/// A UI effect that shades its graphic from vertex1 at the top to vertex2 at the bottom.
/// </summary>
public class Gradient : MonoBehaviour {
	public Color vertex1 = Color.white;
	public Color vertex2 = Color.white;
}
