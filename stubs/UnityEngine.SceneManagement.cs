// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the game has one scene, which the host builds.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(int sceneBuildIndex) => Host.LoadScene();
}
