// Stand-in for Unity scene management (UnityEngine.SceneManagement): src only names the namespace, it loads no scene.
namespace UnityEngine.SceneManagement
{
    // No member of SceneManager is called by src; the class keeps the namespace its using directives name.
    public static class SceneManager
    {
    }
}
