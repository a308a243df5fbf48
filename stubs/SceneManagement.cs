// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): not Unity. A scene is a
// function that the host registers in Engine.scenes under the scene's name.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Destroys the current scene's objects but those kept, builds the named scene, raises sceneLoaded.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.UnloadScene();
            Engine.Build(Engine.scenes[sceneName]);
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }

        internal static void Reset() => sceneLoaded = null;
    }
}
