using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble over a map character. Speak shows the text (style picks the bubble's look,
/// which is not drawn here); an auto-hiding bubble closes after ShowSeconds. A bubble that is
/// speaking takes a new text only when interrupt is set.
/// </summary>
public class SpeechBubble : MonoBehaviour
{
    public const float ShowSeconds = 3f;

    public Text content;

    private bool _speaking;

    public void Speak(int style, string text, bool autoHide, bool interrupt)
    {
        if (_speaking && !interrupt)
        {
            return;
        }
        _speaking = true;
        gameObject.SetActive(true);
        if (content == null)
        {
            GameObject label = new GameObject("Text");
            label.transform.SetParent(transform, false);
            content = label.AddComponent<Text>();
        }
        content.text = text;
        CancelInvoke("Hide");
        if (autoHide)
        {
            Invoke("Hide", ShowSeconds);
        }
    }

    public void Hide()
    {
        _speaking = false;
        CancelInvoke("Hide");
        gameObject.SetActive(false);
    }
}
