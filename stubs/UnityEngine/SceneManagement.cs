// Stand-in for UnityEngine.SceneManagement: LoadScene replaces the loaded scene at the end of the frame
// with the scene of that build index (or name) from the list that the host registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(Engine.SceneIndex(sceneName));
    }
}

namespace UnityEngine.Rendering
{
    // FishManager names this namespace; nothing in it is used.
    internal static class Namespace { }
}
