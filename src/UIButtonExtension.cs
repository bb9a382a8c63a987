using UnityEngine.UI;

/// <summary>
/// The launcher panels' button.
/// </summary>
public class UIButtonExtension : Button
{
}
