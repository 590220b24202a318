// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleCreateRequest and Caching: a bundle read
// from a file holds no assets (each lookup reports not found); the cache is always ready.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        internal AssetBundle(string path)
        {
            name = Path.GetFileName(path ?? string.Empty);
            s_Loaded.Add(this);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(File.Exists(path) ? new AssetBundle(path) : null);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            s_Loaded.Clear();
        }

        /// <summary>
        /// Ignores the name and type and finds nothing, unlike Unity, which loads the named asset
        /// from the bundle.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
        }
    }

    /// <summary>A finished asset load that found nothing.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest()
        {
            InvokeCompleted();
        }

        public Object asset { get { return null; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly AssetBundle m_Bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            m_Bundle = bundle;
            InvokeCompleted();
        }

        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }

        /// <summary>
        /// Deletes nothing here; Unity empties the bundle cache.
        /// </summary>
        public static bool ClearCache()
        {
            return true;
        }
    }
}
