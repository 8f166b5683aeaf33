// Stand-in for Unity's web requests, WWW and asset bundles. file:// URLs and local paths are read
// from disk; http(s) hosts are asked for real. An asset bundle is a zip file whose entries are the
// assets, named "a.b" for the asset path "a/b", plus their extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Fetch
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>The body, or null with an error.</summary>
        internal static byte[] Get(string url, bool head, out string error)
        {
            error = null;
            try
            {
                if (url.StartsWith("file://")) return File.ReadAllBytes(new Uri(url).LocalPath);
                if (!url.Contains("://") && File.Exists(url)) return File.ReadAllBytes(url);
                if (!url.Contains("://")) url = "http://" + url;
                var msg = new HttpRequestMessage(head ? HttpMethod.Head : HttpMethod.Get, url);
                var resp = http.Send(msg);
                using (var ms = new MemoryStream()) { resp.Content.ReadAsStream().CopyTo(ms); return ms.ToArray(); }
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }
    }

    public class WWW : IEngineWait
    {
        public string url;
        public string error;
        public byte[] bytes;
        /// <summary>
        /// Fetches at once and blocks the caller, and keepWaiting is always false; Unity's WWW
        /// downloads in the background and keeps a yielding coroutine waiting until it is done.
        /// </summary>
        public WWW(string url) { this.url = url; bytes = Fetch.Get(url, false, out error); }
        public bool keepWaiting => false;
    }

    public class AssetBundle : Object
    {
        internal Dictionary<string, (byte[] data, string ext)> entries = new Dictionary<string, (byte[], string)>();
        Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static AssetBundle FromZip(byte[] data)
        {
            try
            {
                var ab = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(data)))
                    foreach (var e in zip.Entries.Where(e => e.Length > 0).OrderBy(e => e.FullName, StringComparer.Ordinal))
                    {
                        var ms = new MemoryStream();
                        using (var s = e.Open()) s.CopyTo(ms);
                        var ext = Path.GetExtension(e.Name);
                        ab.entries[e.FullName[..^ext.Length]] = (ms.ToArray(), ext);
                    }
                return ab;
            }
            catch (InvalidDataException) { return null; }
        }

        public bool Contains(string name) => entries.ContainsKey(name);

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!entries.TryGetValue(name, out var e)) return null;
            var key = typeof(T).Name + ":" + name;
            if (!loaded.TryGetValue(key, out var o)) loaded[key] = o = Resources.FromBytes(e.data, name, e.ext, typeof(T));
            return o as T;
        }

        public T[] LoadAllAssets<T>() where T : Object => entries.Keys.Select(LoadAsset<T>).Where(o => o != null).ToArray();

        /// <summary>
        /// Marks every loaded asset destroyed whatever the argument; in Unity, false leaves assets
        /// that were already loaded alive.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { foreach (var o in loaded.Values) o.destroyed = true; loaded.Clear(); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest
    {
        /// <summary>Frames a body takes to arrive, so the progress can be seen.</summary>
        const int TransferFrames = 10;
        public string url;
        string method = "GET";
        byte[] body;
        string error;
        long sentFrame = -1;
        bool aborted;

        public static UnityWebRequest Head(string uri) => new UnityWebRequest { url = uri, method = "HEAD" };
        /// <summary>
        /// Ignores hash and crc; Unity uses the hash for its bundle cache and the crc to check the
        /// download.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Fetches the whole body here and blocks, unlike Unity; only the reported progress is
            // then spread over TransferFrames frames.
            body = Fetch.Get(url ?? "", method == "HEAD", out error);
            sentFrame = EngineHost.frame;
            return new UnityWebRequestAsyncOperation { request = this };
        }

        float Progress => sentFrame < 0 ? 0 : error != null ? 1 : Math.Min(1f, (EngineHost.frame - sentFrame) / (float)TransferFrames);
        public bool isDone => aborted || sentFrame >= 0 && Progress >= 1;
        public bool isNetworkError => aborted || isDone && error != null;
        public float downloadProgress => error != null ? 0 : Progress;
        public ulong downloadedBytes => body == null ? 0 : (ulong)(body.Length * Progress);
        public void Abort() { aborted = true; }
        internal byte[] Body => isDone && error == null ? body : null;
    }

    public static class DownloadHandlerAssetBundle
    {
        public static AssetBundle GetContent(UnityWebRequest request) => request.Body == null ? null : AssetBundle.FromZip(request.Body);
    }
}
