/*
 * Static shortcuts that read the name and build index of the scene Unity currently reports as
 * active. Each read queries SceneManager again, so nothing is cached and a scene change shows up
 * on the next read.
 */
namespace BeamNetworking
{
    using UnityEngine.SceneManagement;


    public class SceneManagerHelper
    {
        public static string ActiveSceneName
        {
            get
            {
                Scene s = SceneManager.GetActiveScene();
                return s.name;
            }
        }

        public static int ActiveSceneBuildIndex
        {
            get
            {
                Scene s = SceneManager.GetActiveScene();
                return s.buildIndex;
            }
        }
    }
}
