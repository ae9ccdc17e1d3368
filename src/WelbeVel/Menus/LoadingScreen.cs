/*
 * Loads a scene by name through SceneManager, then passes the name to any onSceneChanged listener.
 */
using UnityEngine.SceneManagement;

namespace WelbeVel.Menus
{
    public class LoadingScreen : Singleton<LoadingScreen>
    {
        public System.Action<string> onSceneChanged;

        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            if (onSceneChanged != null)
                onSceneChanged(sceneName);
        }
    }
}
