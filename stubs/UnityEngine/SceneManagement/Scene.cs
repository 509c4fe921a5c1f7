// Plain stand-in for the engine's UnityEngine.SceneManagement.Scene (scenes are not loaded here).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }
}
