// Working replacement of the company framework's Singleton, written from its callers.
using UnityEngine;

namespace MTUnity
{
    /// <summary>
    /// Instance is the live component of type T: an existing one if there is one, else a new
    /// GameObject named after T holding it, kept across scene loads. A destroyed instance reads
    /// as null and the next access finds or creates another. Subclasses declare their own Awake.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static bool _creating;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null && !_creating)
                {
                    _creating = true;
                    try
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        T created = go.AddComponent<T>();
                        // Awake may already have read Instance and found this component.
                        if (_instance == null)
                        {
                            _instance = created;
                        }
                    }
                    finally
                    {
                        _creating = false;
                    }
                }
                return _instance;
            }
        }
    }
}
