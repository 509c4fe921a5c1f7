// Plain stand-in for the engine's UnityEngine.SceneManagement.SceneManager.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are not written; the game's code builds each scene's root object itself, so there
    /// is no scene to find or switch to.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetSceneByName(string name)
        {
            return new Scene();
        }

        public static bool SetActiveScene(Scene scene)
        {
            return true;
        }
    }
}
