using UnityEngine;

/// <summary>
/// The camera close-up of a map object, made on first use. ShowById starts the close-up of the
/// object with that id; the map camera is not drawn here, so it only logs it.
/// </summary>
public class Closeup : MonoBehaviour
{
    private static Closeup _current;

    public static Closeup Current
    {
        get
        {
            if (_current == null)
            {
                GameObject go = new GameObject("Closeup");
                DontDestroyOnLoad(go);
                _current = go.AddComponent<Closeup>();
            }
            return _current;
        }
    }

    private void Awake()
    {
        if (_current == null)
        {
            _current = this;
        }
    }

    public void ShowById(string id)
    {
        Debug.Log("Closeup: show " + id);
    }
}
