// Stand-in for the game engine's asset loading: Resources (prefabs and assets the host registered under a path)
// and WWW (a download that finishes on a later frame; no art ships, so an image leaves its texture blank).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        /// <summary>Host: registers a prefab or asset under a path.</summary>
        public static void Register(string path, Object asset) { sAssets[path] = asset; }

        public static Object Load(string path)
        {
            Object lAsset;
            return sAssets.TryGetValue(path, out lAsset) ? lAsset : null;
        }
        /// <summary>A prefab asked for as a component type gives that component of its root.</summary>
        public static Object Load(string path, System.Type systemTypeInstance)
        {
            Object lAsset = Load(path);
            var lObject = lAsset as GameObject;
            if (lObject != null && systemTypeInstance != typeof(GameObject)) return lObject.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(lAsset) ? lAsset : null;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(Time.frameCount); }
    }

    public sealed class WWW : IAsyncWait
    {
        readonly int mFrame;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            mFrame = Time.frameCount;
        }

        public bool isDone { get { return Time.frameCount > mFrame; } }
        /// <summary>The texture keeps its size and stays blank; it takes the file's name.</summary>
        public void LoadImageIntoTexture(Texture2D tex) { tex.name = System.IO.Path.GetFileNameWithoutExtension(url); }
        public void Dispose() { }
    }
}
