using UnityEngine.UI;

/// <summary>
/// The earlier highlight button: a button whose image lights up when pressed.
/// </summary>
public class HighLightButtonBak : Button
{
}
