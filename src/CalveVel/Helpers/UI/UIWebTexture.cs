/*
 * Shows an image fetched through the shared ObjectCache in the UITexture widget on the same
 * object. LoadImage clears the current picture, records the target size and passes the callback
 * and tag to the cache, packed together in a Hashtable. GetTextureCallback unpacks them and puts
 * the texture on this component's own material copy through SetTexture. It then refits the
 * widget's height to the image's aspect and reports success or failure. OnDestroy sets the
 * _destroyed flag, after which later loads and late cache replies return without touching the
 * widget.
 */
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Cache;
using CalveVel.Helpers;
using CalveVel.Application;
using System;

namespace CalveVel.Helpers.UI
{
    /// <summary>
    /// Элемент интерфейса, с возможностью загузки изображения из сети
    /// </summary>
    [RequireComponent(typeof(UITexture))]
    [ExecuteInEditMode]
    public class UIWebTexture : MonoBehaviour
    {
        /// <summary>
        /// Текстура для отрисовки изображения
        /// </summary>
        [SerializeField]
        private UITexture _texture;
        /// <summary>
        /// Спрайт окна загрузки
        /// </summary>
        [SerializeField]
        private UISprite _loadingSprite;
        /// <summary>
        /// Материал по умолчанию
        /// </summary>
        [SerializeField]
        private Material _defaultMaterial;

        /// <summary>
        /// Сбросить материал
        /// </summary>
        void Reset()
        {
            // Reset is also called from Visible; any exception from the lookup is swallowed and
            // leaves _texture as it was.
            try
            {
                _texture = GetComponent<UITexture>();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Текстура
        /// </summary>
        public UITexture Texture
        {
            get
            {
                return _texture;
            }
        }
        /// <summary>
        /// Видимый
        /// </summary>
        bool _visible = true;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

                // A missing widget reference is looked up again through Reset before the widget's
                // enabled state is set to match the flag.
                if (_texture == null)
                {
                    Reset();
                }

                if (_texture != null)
                {
                    _texture.enabled = Visible;
                }
            }
        }
        /// <summary>
        /// URL передачи изображения
        /// </summary>
        [SerializeField]
        private string _url;
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        bool _loadOnEnable = false;
        string _loadUrl = null;
        System.Action<bool, object> _loadCallback;
        object _loadObjTag;


        bool _instantiateMaterial = false;

        void Awake()
        {
        }
        /// <summary>
        /// Размер
        /// </summary>
        [SerializeField]
        private Vector2 _size;
        /// <summary>
        /// Размер
        /// </summary>
        public Vector2 Size { get { return _size; } set { _size = value; _texture.width = (int)_size.x; if (_texture.mainTexture != null) { _texture.height = (int)(_size.x * (float)_texture.mainTexture.height / (float)(_texture.mainTexture.width)); } } }

        void OnEnable()
        {
            if (_loadOnEnable)
            {
            }
        }

        private bool _resize;

        private bool _explicitSize;

        private bool _destroyed;

        /// <summary>
        /// Загрузка изображения
        /// </summary>
        /// <param name="url">Адрес изображения</param>
        /// <param name="useCache">Кешировать ли</param>
        /// <param name="callback">Событие на законцание загрузки</param>
        /// <param name="objTag">Тег объекта</param>
        public void LoadImage(string url, bool useCache, System.Action<bool, object> callback, object objTag)
        {
            // After destruction nothing is loaded, but the callback still runs once, with true and
            // the caller's tag.
            if (_destroyed)
            {
                if (callback != null)
                {
                    callback(true, objTag);
                }
                
                return;
            }


            _url = url;

            // Clearing first blanks the widget through SetTexture(null), so the old picture is not
            // shown while the new one loads.
            Clear();

            _resize = true;
            // Without an explicit size, the widget's current width and height become the target,
            // so the loaded image is later fitted to the present width.
            if (!_explicitSize)
            {
                _size = new Vector2(_texture.width, _texture.height);
            }
            // The cache hands back a single state object, so the callback and the tag travel
            // together under keys that GetTextureCallback reads back.
            Hashtable obj = new Hashtable
            {
                {"callback", callback},
                {"tag", objTag}
            };
            PermanentSingleton<ObjectCache>.Instance.GetObject(url, useCache, GetTextureCallback, obj);
        }

        /// <summary>
        /// Событие на окончание загрузки изображения
        /// </summary>
        /// <param name="cacheItem"></param>
        /// <param name="objTag"></param>
        private void GetTextureCallback(ICacheItem cacheItem, object objTag)
        {

            Hashtable obj = objTag as Hashtable;
            System.Action<bool, object> callback = obj["callback"] as System.Action<bool, object>;

            TextureCacheItem textureCacheItem = null;
            if (cacheItem != null)
            {
                textureCacheItem = cacheItem as TextureCacheItem;
            }

            // A reply that arrives after OnDestroy only reports failure to the callback and leaves
            // the widget alone.
            if (_destroyed)
            {
				if (callback != null)
				{
					callback(false, obj["tag"]);
				}
                return;
            }
            // A null or non-texture item is reported to the callback as a failure.
            if (textureCacheItem == null)
            {
                if (callback != null)
                {
                    callback(false, obj["tag"]);
                }
            }
            else
            {
                Texture texture = textureCacheItem.Texture;
                // A cache item that holds no texture blanks the widget and counts as a failure.
                if (texture != null)
                {
                    SetTexture(texture);
                    if (_resize)
                    {
                        // Assigning Size sets the width from _size.x and derives the height from
                        // the texture's aspect: with _size.x at 200 and a 512×256 image, the
                        // height becomes 200·256/512 = 100.
                        Size = _size;
                    }

                    if (callback != null)
                    {
                        callback(true, obj["tag"]);
                    }
                }
                else
                {
                    SetTexture(null);
                    if (callback != null)
                    {
                        callback(false, obj["tag"]);
                    }
                }
            }
        }
        /// <summary>
        /// Загрузка изображения
        /// </summary>
        /// <param name="url">Адрес изображения</param>
        /// <param name="useCache">Кешировать ли</param>
        /// <param name="size">Размер каринки</param>
        /// <param name="callback">Событие на законцание загрузки</param>
        /// <param name="objTag">Тег объекта</param>
        public void LoadImage(string url, bool useCache, Vector2 size, System.Action<bool, object> callback, object objTag)
        {
            _resize = true;
            _size = size;
            // _explicitSize stops the inner call from overwriting _size with the widget's current
            // dimensions. It is cleared right after, so later plain loads capture the widget size
            // again.
            _explicitSize = true;
            LoadImage(url, useCache, callback, objTag);
            _explicitSize = false;
        }
        /// <summary>
        /// Установка текструры
        /// </summary>
        /// <param name="img">Текстура</param>
        public void SetTexture(Texture img)
        {
            try
            {
                if (_texture == null)
                {
                    Debug.LogError("Nullref web texture !!! " + ((gameObject == null) ? "Object null!" : gameObject.name));
                    return;
                }
                // The material is copied once per component and then reused. The copy is taken
                // from the widget's material, else from _defaultMaterial, else from the
                // Unlit/Transparent shader, so changing its texture leaves the source material
                // untouched.
                if (cachMaterial == null)
                {
                    if (_texture.material != null)
                    {
                        cachMaterial = new Material(_texture.material);

                    }
                    else
                    {
                        if (_defaultMaterial != null)
                        {
                            cachMaterial = new Material(_defaultMaterial);
                        }
                        else
                        {
                            Debug.LogException(new Exception(string.Format("Null default material for UIWebTexture {0}", this.gameObject.name)));
                            cachMaterial = new Material(Shader.Find("Unlit/Transparent"));
                        }
                    }
                    _texture.material = cachMaterial;
                }

                if (cachMaterial != null)
                {
                    cachMaterial.mainTexture = img;
                }
                // Scale is reset to one so that the on-screen size comes only from the widget's
                // width and height; MarkAsChanged makes the widget pick up the new texture.
                _texture.transform.localScale = Vector3.one;
                _texture.MarkAsChanged();
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a failed update does not break the
                // cache callback that called this method.
                Debug.LogException(new Exception(string.Format("Error {0}.Set texture {1}", ex, img)));
            }
        }

        void OnDisable()
        {

        }
        /// <summary>
        /// Очистить кешированную информацию
        /// </summary>
        public void Clear()
        {
            if (_destroyed)
            {
                return;
            }

            if (gameObject != null)
            {
                SetTexture(null);
            }
        }
        /// <summary>
        /// Очистить при выливании
        /// </summary>
        void OnDestroy()
        {
            // The flag is set first so that later LoadImage calls and pending cache replies take
            // their destroyed paths.
            _destroyed = true;
            Clear();
        }
        /// <summary>
        /// Внутреняя текстура
        /// </summary>
        private Material cachMaterial;
    }
}
