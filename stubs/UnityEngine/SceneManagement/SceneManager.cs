// Plain stand-in for the engine's UnityEngine.SceneManagement.SceneManager.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are not written; the game's code builds each scene's root object itself, so this only
    /// keeps names.
    /// </summary>
    public static class SceneManager
    {
        private static Scene s_Active = new Scene("Main");

        public static Scene GetSceneByName(string name)
        {
            return new Scene(name);
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }
            s_Active = scene;
            return true;
        }
    }
}
