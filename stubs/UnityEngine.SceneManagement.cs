// Plain stand-in for Unity's scene loading (UnityEngine.SceneManagement): the host adds the
// scenes in build order (Engine.AddScene); a load takes effect at the start of the next frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
        public GameObject[] GetRootGameObjects() => Engine.roots.Select(t => t.gameObject).ToArray();
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            int index = Engine.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else LoadScene(index);
        }

        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }

        public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.activeScene].name, buildIndex = Engine.activeScene };
    }
}
