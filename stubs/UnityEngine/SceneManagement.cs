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
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null && data != EngineHost.AssetScene;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : EngineHost.Roots(data).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.QueueLoad(sceneName, mode);
        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene());
        public static Scene GetSceneByName(string name) => new Scene(EngineHost.scenes.LastOrDefault(s => s.name == name));
    }
}
