/*
 * One-instance popup for error text: Awake destroys any second copy, Start enables its own event
 * system only if the scene lacks one, Show fills the text and scrolls to the top, and Hide clears
 * current before destroying itself so a new box can be made.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ErrorBox : MonoBehaviour
{
    public GameObject eventSystem;
    public ScrollRect scrollText;
    public Text textError;

    static ErrorBox _current = null;
    public static ErrorBox current
    {
        get { return _current; }
    }

    void Awake()
    {
        if (_current != null)
        {
            Destroy(gameObject);
            return;
        }

        _current = this;
    }

    void Start()
    {
        if (EventSystem.current == null)
        {
            eventSystem.SetActive(true);
        }
    }

    public void Show(string error)
    {
        textError.text = error;
        scrollText.verticalNormalizedPosition = 1;
    }

    public void Hide()
    {
        _current = null;
        Destroy(gameObject);
    }
}
