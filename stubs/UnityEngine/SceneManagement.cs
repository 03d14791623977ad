// Stand-in for the Unity engine: SceneManager and Scene, with scene content supplied by EngineHost.SceneContent.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly EngineHost.SceneData data;
        internal Scene(EngineHost.SceneData data) { this.data = data; }

        public string name => data?.name;
        /// <summary>
        /// An unknown scene gives an empty array here; Unity throws for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : EngineHost.Roots(data).ToArray();
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.QueueLoad(sceneName, mode);
        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene());
        public static Scene GetSceneByName(string name) => new Scene(EngineHost.scenes.LastOrDefault(s => s.name == name));
    }
}
