// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.SceneManagement (SceneManager).
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Name of the current scene: set by the host for its first scene, then by each load.</summary>
        public static string ActiveSceneName { get; set; }

        /// <summary>
        /// Raised at the end of the frame in which LoadScene was called, after every root object
        /// of the current scene except those marked DontDestroyOnLoad (and prefabs) was destroyed
        /// and ActiveSceneName was set; the host builds the named scene in its handler.
        /// </summary>
        public static event Action<string> SceneRequested;

        /// <summary>Loads the scene at the end of the current frame (the last request of a frame wins).</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        internal static void SceneLoaded(string sceneName)
        {
            ActiveSceneName = sceneName;
            Action<string> handler = SceneRequested;
            if (handler != null) handler(sceneName);
        }

        internal static void Reset()
        {
            ActiveSceneName = null;
            SceneRequested = null;
        }
    }
}
