// Stand-in for UnityEngine.SceneManagement: the one running scene, whose root objects the host lists.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";

        public GameObject[] GetRootGameObjects() => GameObject.roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
