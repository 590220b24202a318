/*
 * Loads game materials from asset bundles and copies their properties into materials the scene
 * already references, while reporting progress to the loading bar. Once the scene has finished
 * loading, it builds a list of bundle groups from its own materials plus any the filter adds. It
 * then preloads every material through one pack request. Each success or failure advances a
 * counter. When the pack completes, it hands the finish callback to the sprite resetter, or calls
 * it directly if none is set. Global events can swap all materials to an empty material and later
 * reload them, and _alreadLoadedBundle, which SetEmptyMaterial clears, controls whether
 * StartDownload starts a new preload.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Helpers.XSF;
using CalveVel.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Bundle;
using BubbleBirds5.ProgressBar.Logic;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Model
{
    public class MaterialLoader : MonoBehaviour
    {
        [NonSerialized] MaterialLoader _refMaterialLoader;

        /// <summary>
        /// One group of materials together with the name of the bundle they load from;
        /// PreloadMaterial requests each non-null material by its own name from BundleName. It is
        /// serializable so filters can fill these groups in the inspector.
        /// </summary>
        [Serializable]
        public class MaterialsBundleInfo
        {
            public Material[] Materials;
            public string BundleName;
            private int _bundleVersion = -2;

            public string BundlePath { get; set; }
        }

        public bool IsFinishedLoad => _isFinishedLoad;
        
        /// <summary>
        /// When set, the object survives scene changes through DontDestroyOnLoad. OnDisable then
        /// keeps its materials and pending requests, and a finished recovery unsubscribes it from
        /// later clear and recovery events.
        /// </summary>
        [SerializeField] bool isAlwaysInMemory = false;
        /// <summary>
        /// When false, StartDownloadMaterial only prepares the bundle list and the progress value;
        /// nothing loads until a RecoveryBundleMaterial event calls StartDownload.
        /// </summary>
        [SerializeField] bool _autoLoad = true;
        /// <summary>
        /// Scene-referenced materials that are overwritten in place, either with loaded properties
        /// or with _emptyMaterial; together with _bundleName they form the first bundle group.
        /// </summary>
        [SerializeField] Material[] _gameMaterials;
        /// <summary>
        /// Atlases and widgets that DownloadCallback marks as changed so they redraw with the newly
        /// filled materials; null entries are skipped.
        /// </summary>
        [SerializeField] UIAtlas[] reactivateObjects;
        [SerializeField] UIWidget[] reactivateWidgets;
        public string _bundleName;
        /// <summary>
        /// SetEmptyMaterial copies its properties into every tracked material; when it is unset,
        /// clearing leaves the materials untouched.
        /// </summary>
        [SerializeField] Material _emptyMaterial;
        /// <summary>
        /// Optional; when present, the pack's completion goes through its ResetAllSprites together
        /// with the finish callback instead of calling the callback directly.
        /// </summary>
        [SerializeField] SpriteResetter sReset;
        
        /// <summary>
        /// Supplies extra bundle groups; it is used only when _applyMaterialFilter is set and a
        /// filter is assigned.
        /// </summary>
        [SerializeField] MaterialLoaderFilter _materialLoaderFilter;
        [SerializeField] bool _applyMaterialFilter;

        /// <summary>
        /// When this is set and the object is not always in memory, disabling it clears all pending
        /// requests on the shared XSF HTTP manager.
        /// </summary>
        [SerializeField]
        bool _clearRequestsOnDispose;

        /// <summary>
        /// Bundle groups to load; each StartDownloadMaterial call appends to this list when asset
        /// bundles are used.
        /// </summary>
        List<MaterialsBundleInfo> _materialsBundleInfo = new List<MaterialsBundleInfo>();
        /// <summary>
        /// Callback passed to the latest StartDownload; DownloadCallback runs it once and then
        /// clears it.
        /// </summary>
        Action _loadFinishCallback;
        /// <summary>
        /// Set when a preload starts and reset by SetEmptyMaterial; while it is set, StartDownload
        /// logs an error and goes straight to DownloadCallback.
        /// </summary>
        bool _alreadLoadedBundle = false;
        /// <summary>
        /// Keeps Show and Hide calls on the shared loading controller paired, so a second
        /// ShowLoadingScreen or HideLoadingScreen does nothing.
        /// </summary>
        bool _isShowLoading = false;
        bool _isFinishedLoad = false;
        IProgressItem _cacheProgress;
        /// <summary>
        /// Counts of requested and finished materials. Both only grow, so a second load of 4
        /// materials after a first load of 4 reports 5/8 up to 8/8.
        /// </summary>
        float _needLoadMaterial = 0;
        float _curLoadMaterial = 0;
        private CustomLogProvider _logger;

        /// <summary>
        /// Write-only. Values above 1 are clamped to 1 before they reach the current progress item,
        /// and lower values pass through unchanged; for example, 3 of 4 loaded gives 0.75.
        /// </summary>
        float Progress
        {
            set
            {
                float clamped = value;
                if (clamped > 1) clamped = 1;
                GetCurrentProgress().UpdateProgress(clamped);
            }
        }

        /// <summary>
        /// Caches the logger before OnEnable runs; every log call in this class is skipped while
        /// the logger is null.
        /// </summary>
        private void Awake()
        {
            _logger = CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Logger.LoggerController>.Instance.Logger;
        }
        
        /// <summary>
        /// Resolves the load-materials progress item once and caches it. From the LoadingProgress
        /// bar it picks the initMenu or initGame group according to the current scene, then that
        /// group's loadMaterials child. If the bar is missing or the scene is neither menu nor
        /// game, it caches a standalone SimpleProgress so progress writes still have a target.
        /// </summary>
        IProgressItem GetCurrentProgress()
        {
            if (_cacheProgress != null)
                return _cacheProgress;

            IProgressItem progress = null;
            var progressBar = (LoadingProgress)PermanentSingleton<ProgressBarController>.Instance.GetProgressItem(ProgressType.LoadingProgress);
            if (progressBar != null)
            {
                switch (PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene)
                {
                    case TypeScenes.menu:
                        progress = progressBar.GetProgressItem(ProgressType.initMenu);
                        break;
                    case TypeScenes.game:
                        progress = progressBar.GetProgressItem(ProgressType.initGame);
                        break;
                }
            }
            if (progress != null)
            {
                var groupProgress = progress as ProgressGroup;
                progress = groupProgress.GetProgressItem(ProgressType.loadMaterials);
            }

            return _cacheProgress = progress ?? new SimpleProgress(ProgressType.loadMaterials);
        }

        /// <summary>
        /// Runs after the scene has loaded. The bundle list is built only when asset bundles are
        /// used, and a game scene clears the first-launch flag. Auto-loading then runs unless it is
        /// still the first launch, which can stay true only outside a game scene. Any exception is
        /// logged and swallowed.
        /// </summary>
        private void StartDownloadMaterial()
        {
            if (_logger != null)
            {
                _logger.LogFormat(this, "MaterialLoader StartDownloadMaterial {0}", gameObject.name);
            }
            
            try
            {
                if (isAlwaysInMemory)
                {
                    DontDestroyOnLoad(this.gameObject);
                }
                
                if (BuildDataSettings.Get.useAssetBundle)
                {
                    InitializeDefaultMaterialBundleInfo();
                    ApplyMaterialsFilter();
                }

                if (PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.game)
                {
                    if (GameplaySettings.Common.FirstLaunch)
                    {
                        GameplaySettings.Common.FirstLaunch = false;
                    }
                }
                
                // Shows initial progress even when no load follows, for example on first launch in
                // the menu.
                Progress = 0.05f;
                if (!GameplaySettings.Common.FirstLaunch && _autoLoad)
                {
                    // The loading screen stays up until DownloadCallback runs HideLoadingScreen as
                    // the finish callback.
                    ShowLoadingScreen();
                    StartDownload(HideLoadingScreen);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// Subscribes to the clear and recovery events, then either starts at once or waits for
        /// SceneLoadComplete if the scene is still loading.
        /// </summary>
        void OnEnable()
        {
            GEvents.AddListener<GE_Common.ClearBundleMaterial>(OnClearMaterial);
            GEvents.AddListener<GE_Common.RecoveryBundleMaterial>(OnRecoveryBundleMaterial);

            if (_logger != null)
            {
                _logger.LogFormat(this, "MaterialLoader enable {0} : {1}", gameObject.name, PermanentSingleton<NavigationManager>.Instance.IsCompleteLoadScene);
            }

            if (PermanentSingleton<NavigationManager>.Instance.IsCompleteLoadScene)
            {
                StartDownloadMaterial();
            }
            else
            {
                GEvents.AddListener<GE_Common.SceneLoadComplete>(OnCompleteLoadScene);
            }
        }

        void OnCompleteLoadScene(GE_Common.SceneLoadComplete data)
        {
            // Unsubscribes first so the deferred start happens only once per enable.
            GEvents.RemoveListener<GE_Common.SceneLoadComplete>(OnCompleteLoadScene);
            StartDownloadMaterial();
        }

        void ShowLoadingScreen()
        {
            if (PermanentSingleton<LoadingController>.Instance != null && _isShowLoading == false)
            {
                _isShowLoading = true;
                PermanentSingleton<LoadingController>.Instance.Show(nameof(MaterialLoader), nameof(ShowLoadingScreen),true);
            }
        }

        void HideLoadingScreen()
        {
            if (PermanentSingleton<LoadingController>.Instance != null && _isShowLoading)
            {
                _isShowLoading = false;
                PermanentSingleton<LoadingController>.Instance.Hide(nameof(MaterialLoader), nameof(HideLoadingScreen));
            }
        }

        /// <summary>
        /// Drops all subscriptions, including a pending SceneLoadComplete wait. Unless the object
        /// is always in memory, it then may cancel HTTP requests and swaps the materials to the
        /// empty one without a callback.
        /// </summary>
        void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.SceneLoadComplete>(OnCompleteLoadScene);
            GEvents.RemoveListener<GE_Common.ClearBundleMaterial>(OnClearMaterial);
            GEvents.RemoveListener<GE_Common.RecoveryBundleMaterial>(OnRecoveryBundleMaterial);
            
            if (isAlwaysInMemory)
            {
                return;
            }
            
            if (_clearRequestsOnDispose && PermanentSingleton<XSFHttpManager>.Instance != null)
            {
                PermanentSingleton<XSFHttpManager>.Instance.ClearAll();
            }

            SetEmptyMaterial(null);
        }

        /// <summary>
        /// Stores the finish callback, then preloads from bundles the first time after a reset.
        /// Otherwise, or without asset bundles, it goes straight to DownloadCallback so the
        /// callback still runs. Exceptions are logged, not thrown.
        /// </summary>
        void StartDownload(Action finishCallback = null)
        {
            _loadFinishCallback = finishCallback;
            if (_alreadLoadedBundle && _logger != null)
            {
                _logger.LogErrorFormat(this, "MaterialLoader: Double load bundle " + _bundleName);
            }

            try
            {
                if (BuildDataSettings.Get.useAssetBundle && _alreadLoadedBundle == false)
                {
                    // Set before the preload starts, so a second call during loading is logged and
                    // does not start another preload.
                    _alreadLoadedBundle = true;
                    PreloadMaterial(DownloadCallback);
                }
                else
                {
                    DownloadCallback();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("MaterialLoader: error load material" + e);
            }
        }

        /// <summary>
        /// Builds one pack request holding a request for each non-null material across all bundle
        /// groups and hands it to the shared AssetBundleLoader. Each request passes its scene
        /// material as data, so the success handler knows which material to fill.
        /// </summary>
        private void PreloadMaterial(Action finishCallback = null)
        {
            _isFinishedLoad = false;
            var packRequestLoadAsset = new PackRequestLoadAsset((data) =>
                {
                    if (sReset != null)
                    {
                        sReset.ResetAllSprites(finishCallback);
                    }
                    else
                    {
                        if (finishCallback != null)
                        {
                            finishCallback.Invoke();
                        }
                    }
                }, null, null
            );

            if (_logger != null)
            {
                _logger.LogFormat(this, "PreloadMaterial: {0}", _materialsBundleInfo.Count);
            }
            
            // Marks the start of the material requests; per-material progress then replaces this
            // value.
            Progress = 0.1f;
            foreach (var materialsBundleInfo in _materialsBundleInfo)
            {
                if (materialsBundleInfo.Materials == null) continue;
                foreach (var m in materialsBundleInfo.Materials)
                {
                    if (m == null) continue;
                    _needLoadMaterial++;
                    var requestLoadAsset =
                        new RequestLoadAsset<Material>(m.name,
                            materialsBundleInfo.BundleName,
                            OnSuccesLoadMaterial,
                            OnFailLoadMaterial,
                            m);
                    packRequestLoadAsset.AddRequest(requestLoadAsset);
                }
            }

            PermanentSingleton<AssetBundleLoader>.Instance.LoadAsset(packRequestLoadAsset);
        }

        /// <summary>
        /// Fills the scene material passed as data with the loaded properties, then replaces its
        /// shader with the one Shader.Find returns for the same name. If no shader is found, the
        /// current one stays and a warning is logged. Progress advances even when either material
        /// is null or the copy throws.
        /// </summary>
        private void OnSuccesLoadMaterial(Material loadMaterial, object data)
        {
            Material tMat = data as Material;
            try
            {
                if (loadMaterial != null && tMat != null)
                {
                    tMat.CopyPropertiesFromMaterial(loadMaterial);
                    string shaderName = tMat.shader.name;
                    Shader loadShader = Shader.Find(shaderName);
                    if (loadShader != null)
                    {
                        tMat.shader = loadShader;
                    }
                    else
                    {
                        Debug.LogWarning("MaterialLoader: Unable to refresh shader: " + shaderName + " in material " + tMat);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("MaterialLoader: OnSuccesLoadMaterial Error !!!! " + e);
            }
            _curLoadMaterial++;
            Progress = _curLoadMaterial / _needLoadMaterial;
        }

        /// <summary>
        /// A failure counts as finished so progress can still reach the full count; the scene
        /// material keeps whatever properties it had, such as those of _emptyMaterial.
        /// </summary>
        private void OnFailLoadMaterial(FailRequestLoad err)
        {
            _curLoadMaterial++;
            Progress = _curLoadMaterial / _needLoadMaterial;
            Debug.LogWarning("MaterialLoader: " + err.msgError);
        }

        /// <summary>
        /// Shows the loading screen, swaps every material to the empty one, then starts a coroutine
        /// that calls the event's onComplete. The loading screen is left up here, and the end of a
        /// recovery hides it.
        /// </summary>
        void OnClearMaterial(GE_Common.ClearBundleMaterial data)
        {
            if (_logger != null)
            {
                _logger.LogFormat(this, "Start ClearMaterial: {0}", data.onComplete.Target);
            }

            ShowLoadingScreen();
            SetEmptyMaterial(() => StartCoroutine(OnClearMaterialCoroutine(data.onComplete)));
        }

        IEnumerator OnClearMaterialCoroutine(Action onComplete)
        {
            // Releases assets that nothing references after the materials were emptied, then
            // defers onComplete to the end of the frame.
            Resources.UnloadUnusedAssets();
            yield return new WaitForEndOfFrame();
            if (_logger != null)
            {
                _logger.LogFormat(this, "Complete ClearMaterial: {0}", onComplete.Target);
            }
            
            if (onComplete != null) onComplete();
        }
        
        /// <summary>
        /// Reloads the materials through StartDownload. After a clear has reset _alreadLoadedBundle
        /// this is a fresh preload; otherwise it logs a double load and finishes at once. On
        /// completion it runs the event's onComplete and hides the loading screen, and an
        /// always-in-memory loader stops listening for further clear and recovery events.
        /// </summary>
        void OnRecoveryBundleMaterial(GE_Common.RecoveryBundleMaterial data)
        {
            if (_logger != null)
            {
                _logger.LogFormat(this, "Start RecoveryMaterial: {0}", data.onComplete.Target);
            }

            ShowLoadingScreen();
            StartDownload(() =>
            {
                if (_logger != null)
                {
                    _logger.LogFormat(this, "Complete RecoveryMaterial: {0}", data.onComplete.Target);
                }
                
                if (data.onComplete != null) data.onComplete();
                HideLoadingScreen();

                if (isAlwaysInMemory)
                {
                    GEvents.RemoveListener<GE_Common.ClearBundleMaterial>(OnClearMaterial);
                    GEvents.RemoveListener<GE_Common.RecoveryBundleMaterial>(OnRecoveryBundleMaterial);
                }
            });
        }

        /// <summary>
        /// Acts only when asset bundles are used and an empty material is assigned. It clears both
        /// load flags so the next StartDownload preloads again, and it copies the empty material
        /// into every tracked material in place, logging null groups or entries. The callback runs
        /// synchronously in every case.
        /// </summary>
        void SetEmptyMaterial(Action setCallback)
        {
            if (BuildDataSettings.Get.useAssetBundle && _emptyMaterial != null)
            {
                _isFinishedLoad = false;
                _alreadLoadedBundle = false;

                foreach (var bundleInfo in _materialsBundleInfo)
                {
                    if (bundleInfo.Materials == null)
                    {
                        Debug.LogError("Nullref bundle:" + bundleInfo.BundleName);
                        continue;
                    }
                    var count = bundleInfo.Materials.Length;
                    for (var i = 0; i < count; i++)
                    {
                        if (bundleInfo.Materials[i] == null)
                        {
                            Debug.LogError("Nullref material:" + bundleInfo.BundleName + " i: " + i);
                            continue;
                        }

                        bundleInfo.Materials[i].CopyPropertiesFromMaterial(_emptyMaterial);
                    }
                }
            }

            if (setCallback != null) setCallback();
        }

        /// <summary>
        /// Ends every StartDownload. It marks loading finished, flags atlases and widgets as
        /// changed so they rebuild with the new material data, sets progress to 1 and broadcasts
        /// OnLoadAllMaterial. The stored callback runs once and is cleared, and it is skipped when
        /// its target compares equal to null, as a destroyed Unity object does.
        /// </summary>
        void DownloadCallback()
        {
            _isFinishedLoad = true;
            if (reactivateObjects != null)
            {
                foreach (var atlas in reactivateObjects)
                {
                    if (atlas != null)
                    {
                        atlas.MarkAsChanged();
                    }
                }
            }

            if (reactivateWidgets != null)
            {
                foreach (var widget in reactivateWidgets)
                {
                    if (widget != null)
                    {
                        widget.MarkAsChanged();
                    }
                }
            }

            Progress = 1;

            GEvents.Report(new GE_Common.OnLoadAllMaterial(), null);

            if (_loadFinishCallback != null && !_loadFinishCallback.Target.Equals(null))
            {
                _loadFinishCallback();
                _loadFinishCallback = null;
            }
        }

        /// <summary>
        /// Makes the inspector's materials and bundle name the first bundle group. The array
        /// reference is shared, so loading fills the same material objects the scene uses.
        /// </summary>
        void InitializeDefaultMaterialBundleInfo()
        {
            var bundleInfo = new MaterialsBundleInfo
            {
                Materials = this._gameMaterials,
                BundleName = this._bundleName
            };
            _materialsBundleInfo.Add(bundleInfo);
        }

        /// <summary>
        /// Appends the filter's extra groups when the filter is enabled; a null result adds
        /// nothing.
        /// </summary>
        void ApplyMaterialsFilter()
        {
            if (_applyMaterialFilter && _materialLoaderFilter != null)
            {
                var additionalMaterialsBuldInfo = _materialLoaderFilter.GetAdditionalMaterialsBundleInfo();
                if (additionalMaterialsBuldInfo != null)
                {
                    _materialsBundleInfo.AddRange(additionalMaterialsBuldInfo);
                }
            }
        }

    }
}
