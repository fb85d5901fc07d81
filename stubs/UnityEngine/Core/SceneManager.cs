// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the host registers by
// name; loading destroys every object but those kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static LoadOperation pending;
        static Scene active;

        class LoadOperation : AsyncOperation
        {
            public string scene;
        }

        /// <summary>Registers the code that builds a scene (the host's part: scenes are not files here).</summary>
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName)
        {
            pending = new LoadOperation { scene = sceneName, allowSceneActivation = true, progressField = 0.9f };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = new LoadOperation { scene = sceneName };
            return pending;
        }

        /// <summary>Loads a scene now, as the host does for the first scene.</summary>
        public static void Load(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            foreach (GameObject go in PlayerLoop.objects.ToArray())
                if (go && go.transform.parent == null && !go.dontDestroy) PlayerLoop.DestroyNow(go);
            active = new Scene { name = sceneName };
            PlayerLoop.Build(builders[sceneName]);
        }

        internal static void ProcessPending()
        {
            LoadOperation op = pending;
            if (op == null) return;
            if (op.progressField < 0.9f) op.progressField = Math.Min(0.9f, op.progressField + 0.1f);
            if (op.progressField < 0.9f || !op.allowSceneActivation) return;
            pending = null;
            Load(op.scene);
            op.progressField = 1f;
            op.doneField = true;
        }

        internal static void Reset()
        {
            pending = null;
            active = default(Scene);
        }
    }
}
