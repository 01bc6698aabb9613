// Stand-in for UnityEngine.SceneManagement: scenes come from Assets/scenes.json (StandIn.Engine).
using StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, replacing every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string name) => Engine.RequestScene(name);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.RequestScene(name);
        public static void LoadScene(int index) => Engine.RequestScene(Engine.SceneNames[index]);
        public static AsyncOperation LoadSceneAsync(string name) => Engine.RequestSceneAsync(name);
        public static Scene GetActiveScene() => Engine.ActiveScene;
    }
}
