// Stand-in for Unity's scene loading: the host registers each scene by name with the code that
// builds it, as the build settings list the scene files.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static (Action build, AsyncOperation op)? pending;

        public static void Register(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name) { pending = (scenes[name], null); }

        /// <summary>Reports progress over frames up to 0.9, then replaces the scene and reports 1.</summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            pending = (scenes[name], op);
            return op;
        }

        internal static void Tick()
        {
            if (pending == null) return;
            var (build, op) = pending.Value;
            if (op != null && op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); return; }
            pending = null;
            EngineHost.LoadScene(build);
            if (op != null) { op.progress = 1; op.isDone = true; }
        }
    }
}
