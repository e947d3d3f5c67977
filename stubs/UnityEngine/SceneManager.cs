// Stand-in for the Unity engine's scene manager: loading a scene (at the end of the frame, as the engine
// does) unloads the current scene's objects and records the new scene; the host part builds what comes next.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The scenes in the build, by build index; the host part lists them.</summary>
        public static readonly List<string> ScenesInBuild = new List<string>();

        private static Scene active;
        private static string pending;

        /// <summary>How many scenes have been loaded; the host part watches it.</summary>
        public static int LoadCount { get; private set; }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pending = ScenesInBuild[sceneBuildIndex];
        }

        internal static void SetActive(string sceneName)
        {
            if (!ScenesInBuild.Contains(sceneName))
            {
                ScenesInBuild.Add(sceneName);
            }
            active = new Scene { name = sceneName, buildIndex = ScenesInBuild.IndexOf(sceneName) };
        }

        internal static void ClearPending()
        {
            pending = null;
        }

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string sceneName = pending;
            pending = null;
            Engine.UnloadScene();
            SetActive(sceneName);
            LoadCount++;
        }
    }
}
