/*
 * Keeps a loading indicator up while the map materials are refreshed from a cached asset bundle.
 * Start shows the indicator and, except on first launch, starts a coroutine. The coroutine loads
 * the bundle from the persistent data path, copies each bundled material's properties into the
 * matching serialized material, then calls DownloadCallback to hide the indicator. On first launch
 * the callback runs at once. Teardown clears pending HTTP work and resets the materials' hide
 * flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BubbleBirds5.Settings;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;


namespace  BubbleBirds5.Model.Map
{
    public class MapLoader : MonoBehaviour
    {
        /// <summary>
        /// Element i is filled from the bundle asset named "atlas" + i + " material", so the array
        /// order must match those names.
        /// </summary>
        [SerializeField]
        private Material[] _mapMaterials;
        private AssetBundle bundle;
        private float _t;

        private void Start()
        {
            // Paired with the Hide call in DownloadCallback under the same "MapLoader" key.
            PermanentSingleton<LoadingController>.Instance.Show("MapLoader", "Start", true);
            _t = Time.realtimeSinceStartup;
            string _bundlePath = "file:///" + Application.persistentDataPath + "/Data/(xhd)%20mapmaterial.unity3d";

            if (!GameplaySettings.Common.FirstLaunch)
            {
                StartCoroutine(this.DownloadAndCache(_bundlePath, 6, DownloadCallback));
            }
            else
            {
                DownloadCallback();
            }
        }

        private void DownloadCallback()
        {
            PermanentSingleton<LoadingController>.Instance.Hide("MapLoader", "DownloadCallback");
        }

        IEnumerator DownloadAndCache( string bundlePath, int version, Action ABDownloadCallback)
        {
            yield return null;

            while (!Caching.ready) yield return null;

            using (WWW www = WWW.LoadFromCacheOrDownload(bundlePath, version))
            {
                yield return www;

                // On error nothing is copied, but the callback below still runs, so the indicator
                // is hidden either way.
                if (www.error != null)
                {
                    Debug.LogError("AssetBundle (" + bundlePath + ", " + version + ") download error:" + www.error);

                }
                else
                {
                    bundle = www.assetBundle;
                    int mLength = _mapMaterials.Length;
                    for(int i = 0; i < mLength; i++)
                    {
                        AssetBundleRequest request = bundle.LoadAssetAsync("atlas" + i + " material", typeof(Material));
                        yield return request;

                        // Looks up the shader by the name this material had before copying and
                        // reassigns it afterwards, so the copied properties run on the local
                        // shader.
                        Shader tmpShader = Shader.Find(_mapMaterials[i].shader.name);
                        _mapMaterials[i].CopyPropertiesFromMaterial(request.asset as Material);
                        _mapMaterials[i].shader = tmpShader;

                        // Spreads the copies over frames, one material per frame.
                        yield return new WaitForEndOfFrame();
                    }
                    // Passing false unloads the bundle data but keeps the loaded materials, whose
                    // properties were already copied.
                    bundle.Unload(false);
                }
                www.Dispose();

                if(ABDownloadCallback != null)
                {
                    ABDownloadCallback();
                }

            }
        }


        private void OnDisable()
        {
            if (PermanentSingleton<XSFHttpManager>.Instance != null)
            {
                PermanentSingleton<XSFHttpManager>.Instance.ClearAll();
            }
        }

        private void OnDestroy()
        {
            for (int i = 0, iLength = _mapMaterials.Length; i < iLength; i++)
            {
                _mapMaterials[i].hideFlags = HideFlags.None;
            }
        }
    }
}
