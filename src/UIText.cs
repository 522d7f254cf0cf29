/// <summary>
/// A Unity UI Text subclass that adds nothing of its own.
/// </summary>
public class UIText : UnityEngine.UI.Text {
}
