using UnityEngine.UI;

/// <summary>
/// A Text laid out along a curve. The curve is only drawing, so everything else is Text's.
/// </summary>
public class CurvedTextMe : Text {
}
