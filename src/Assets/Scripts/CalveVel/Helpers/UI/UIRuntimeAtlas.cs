using UnityEngine;
using System.IO;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Cache;
using CalveVel.Helpers;
using CalveVel.Application;
using System;

namespace Assets.Scripts.CalveVel.Helpers.UI
{
    /// <summary>
    /// Динамически загружаемый атлас для проекта
    /// </summary>
    public class UIRuntimeAtlas: MonoBehaviour
    {
        /// <summary>
        /// Атлас
        /// </summary>
        [SerializeField]
        UIAtlas _atlas;
        /// <summary>
        /// Путь к фаайлу текстуры
        /// </summary>
        string _path;

        /// <summary>
        /// Атлас
        /// </summary>
        public UIAtlas Atlas
        {
            get { return _atlas; }
            set { _atlas = value; }
        }
        /// <summary>
        /// Загрузить файл текстуры
        /// </summary>
        /// <param name="callback">Событие на окончание загрузки файла</param>
        public void LoadImage(System.Action callback = null)
        {
            string path = string.Empty;
            string url = string.Empty;
                // The texture is expected as "<atlas name>.png" in the documents folder and is
                // read through a file URL.
                path = Path.Combine(ApplicationInfo.PathForDocumentsFile(), string.Format("{0}.png", _atlas.name));
                url = "file:///" + path;

            // The raw URL is kept for Clear, while the cache is queried with the normalized URL.
            _path = url;

            PermanentSingleton<ObjectCache>.Instance.GetObject(ApplicationInfo.NormalizeURL(url), false, LoadImageCallback, callback);

        }
        /// <summary>
        /// Событие на окончание загрузки файла
        /// </summary>
        /// <param name="cacheItem">Загруженный файл</param>
        /// <param name="o">Настройки кеширования</param>
        private void LoadImageCallback(ICacheItem cacheItem, object o)
        {
            // Anything other than a texture item leaves the atlas unchanged and the callback is
            // never called.
            if (cacheItem != null && cacheItem is TextureCacheItem)
            {
                TextureCacheItem texture = cacheItem as TextureCacheItem;
                _atlas.spriteMaterial.mainTexture = texture.Texture;
                System.Action callback = o as System.Action;
                if (callback != null)
				{
					callback();
				}
            }
        }
        /// <summary>
        /// Очистить кеширование
        /// </summary>
        public void Clear()
        {
            // The material reference is dropped first so the texture is no longer used when the
            // cache unloads it and unused assets are released.
            _atlas.spriteMaterial.mainTexture = null;
			if (PermanentSingleton<ObjectCache>.Instance != null)
			{
				PermanentSingleton<ObjectCache>.Instance.Unload(_path);
			}
            Resources.UnloadUnusedAssets();
        }
    }
}
