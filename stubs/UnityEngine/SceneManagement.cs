// Stands in for the Unity engine: SceneManager. No scene files exist, so a scene loads empty.

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        // Drops (at the end of the frame) every object that is not DontDestroyOnLoad.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Additive) return;
            foreach (GameObject go in StandInEngine.s_Objects.ToArray())
                if (go.transform.parent == null && !go.m_DontDestroy) Object.Destroy(go);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return new AsyncOperation(); }
    }
}
