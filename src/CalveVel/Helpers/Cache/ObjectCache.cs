/*
 * Loads images from URLs into textures and keeps them by URL in one persistent cache, tracking
 * their total size in megabytes against a 50 MB limit. GetObject answers a cache hit at once and
 * otherwise starts a coroutine that downloads, stores and calls back; on a failure the callback
 * receives null. Size only produces log messages and never evicts entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Helpers.Cache
{
    public class ObjectCache : PermanentSingleton<ObjectCache>
    {
        private Dictionary<string, ICacheItem> _cache = new Dictionary<string, ICacheItem>();
        private float _currentSize;
        private bool _needFreeCacheItem;
        /// <summary>
        /// Limit in the same megabyte units that TextureCacheItem.Size reports.
        /// </summary>
        private float _maximumSize = 50;

        public float Size
        {
            get
            {
                return _currentSize;
            }

            set
            {
                // Warns past 80% of the limit and logs an error past 100%; with the 50 MB limit,
                // 41 gives a warning and 51 an error.
                _currentSize = value;
                if (_currentSize / _maximumSize > 1)
                    Debug.LogError("Cache haves least as maximum size : " + _currentSize);
                else if (_currentSize / _maximumSize > 0.8f)
                    Debug.LogWarning("Cache haves much size : " + _currentSize);
            }
        }

        public override void Init()
        {
            _cache    = new Dictionary<string, ICacheItem>();
            _currentSize = 0;
        }

        public void GetObject(string url, bool useCache = true, Action<ICacheItem, object> callback = null, object tagObj = null)
        {
            // Wrapper that calls the caller's callback only if it has a target object that is not
            // null and, for Unity objects, not destroyed.
            Action<ICacheItem, object> MyCallback = delegate(ICacheItem CacheItem, object obj)
            { if (callback != null && callback.Target != null && !callback.Target.Equals(null))callback(CacheItem, obj); };
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("GetObject error url");
                MyCallback(null, tagObj);
                return;
            }

            // A hit refreshes the timestamp and calls back synchronously; a null entry under the
            // URL counts as a miss.
            if (useCache && _cache.ContainsKey(url) && _cache[url] != null)
            {
                _cache[url].TimeStamp = DateTime.Now.Ticks;
                MyCallback(_cache[url], tagObj);
            }
            else
            {
                // The coroutine receives the callback, tag and cache choice packed into one
                // Hashtable.
                Hashtable table = new Hashtable();
                table.Add("callback", MyCallback);
                table.Add("tag"     , tagObj);
                table.Add("useCache", useCache);

                StartCoroutine(LoadTexture(url, table));
            }
        }

        private IEnumerator LoadTexture(string url, object tagObj)
        {
            Hashtable            table    = tagObj as Hashtable;
            Action<ICacheItem, object> callback = table["callback"] as Action<ICacheItem, object>;

            // URLs containing "VirtualFriend_" are refused with an error log and a null callback,
            // without sending any request.
            if (url.Contains("VirtualFriend_"))
            {
                Debug.LogError("Error load virtual friends: " + url);
                if (callback != null)
                    callback(null, table["tag"]);
                yield break;
            }

            bool useCache = (bool) table["useCache"]; 
            Dictionary<string,string> headers = new Dictionary<string, string> { { "User-Agent", "Mozilla" } };

            if (BuildDataSettings.Get.LogNetworkActivity)
                Debug.Log(String.Format("{0:hh:mm:ss}", DateTime.Now) + "<color=teal>LoadTexture: " + url + "</color>");
            
            WWW www = new WWW(url, null, headers);
            yield return www;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                // LoadImageIntoTexture resizes this 1x1 texture to the image's size.
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                www.LoadImageIntoTexture(texture);

                if (_needFreeCacheItem)
                {
                    _needFreeCacheItem = false;
                }

                if (useCache)
                {
                    // A cached texture item gets the new texture in place; otherwise a new item is
                    // added. The total then grows by the item's current size through the Size
                    // setter, so the log thresholds apply.
                    if (_cache.ContainsKey(url) && _cache[url] is TextureCacheItem)
                        ((TextureCacheItem)_cache[url]).Texture = texture;
                    else
                        _cache.Add(url, new TextureCacheItem(url, texture));

                    _cache[url].TimeStamp = DateTime.Now.Ticks;
                    Size += _cache[url].Size;
                    if (_currentSize >= _maximumSize)
                        _needFreeCacheItem = true;

                    if (callback != null && callback.Target != null && !callback.Target.Equals(null))
                        callback(_cache[url], table["tag"]);
                }
                else
                    if (callback != null && callback.Target != null && !callback.Target.Equals(null))
                        callback(new TextureCacheItem(url, texture), table["tag"]);

                if (BuildDataSettings.Get.LogNetworkActivity)
                    Debug.Log(String.Format("{0:hh:mm:ss}", DateTime.Now) + "<color=teal>LoadTexture complete</color>");


                www.Dispose();

            }
            else
            {
                Debug.Log(www.error);
                if (callback != null && !ReferenceEquals(callback.Target, null))
                    callback(null, table["tag"]);
            }
        }


        /// <summary>
        /// Subtracts the size from the field directly, so no threshold logging runs; the item's
        /// Dispose only drops its texture reference.
        /// </summary>
        public void Unload(string url)
        {
            if (_cache.ContainsKey(url))
            {
                ICacheItem item = _cache[url];
                _currentSize -= item.Size;
                item.Dispose();
                _cache.Remove(url);
            }
        }

        /// <summary>
        /// Destroys each entry's target object, then asks Unity to unload unused assets and resets
        /// the size.
        /// </summary>
        public void Clear()
        {
            foreach (var pair in _cache)
            {
                UnityEngine.Object.Destroy(pair.Value.Target);
            }
            _cache.Clear();
            Resources.UnloadUnusedAssets();
            _currentSize = 0;
        }
    }
}
