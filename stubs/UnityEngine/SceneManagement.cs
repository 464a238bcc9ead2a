// Stand-in for UnityEngine.SceneManagement: scenes are built in code by the host (EngineDriver.RegisterScene).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name { get { return m_Data == null ? null : m_Data.m_Name; } }
        public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
        public bool IsValid() { return m_Data != null && m_Data.m_Loaded; }
    }

    public static class SceneManager
    {
        public static Scene GetSceneByName(string name) { return new Scene(Engine.s_Scenes.Find(s => s.m_Name == name)); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// Only queues the name and mode, with no check that the scene is registered, whereas
        /// Unity's LoadScene logs the build-settings error at the call itself.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.s_PendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.s_SceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation { m_Action = () => Engine.LoadSceneNow(sceneName, mode) };
            Engine.s_Ops.Add(op);
            return op;
        }
        public static bool UnloadScene(string sceneName) { return Engine.UnloadScene(sceneName); }
    }
}
