/*
 * Shows one planet on the space map: its name label, a mesh tinted and sized by whether the planet
 * is open or closed, and glow particles. When the planet sits in the center, its name and glow
 * widgets are tweened in. InitPlanet has to run first, because the name, state and material all
 * come from its PlanetData. The mesh material is re-applied on enable and again when the global
 * all-materials-loaded event fires. Selecting a planet plays a scale-up tween that hands the
 * planet id to a callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace BubbleBirds5.Space
{
    public class SpacePlanetElement : MonoBehaviour
    {
        public enum PlanetState
        {
            Open,
            Closed
        }

        [SerializeField] private MeshRenderer mainObject;

        [SerializeField] private UIWidget _glow;

        [SerializeField] private UILabel lbNamePlanet;

        [SerializeField] private UIWidget _containerNamePlanet;

        [SerializeField] private ParticleSystem _activeGlowPlanet;
        [SerializeField] private ParticleSystem _noActiveGlowPlanet;

        private float _initValue;

        /// <summary>
        /// Duration in seconds for every name and glow tween in SetStatePlanet.
        /// </summary>
        private float speedAnimStateCenter = 0.5f;

        private PlanetData _dataPlanet;

        private SpacePlanetController _spacePlanetController;

        private Material _cachPlanetMaterial;

        public bool AnimationLock = false;

        /// <summary>
        /// Reads Closed until InitPlanet has supplied data.
        /// </summary>
        public PlanetState CurrentState => _dataPlanet != null ? _dataPlanet.state : PlanetState.Closed;

        public int PlanetId { get; private set; }

        /// <summary>
        /// The setter writes sharedMaterial, so the assigned material object itself is what the
        /// renderer draws with, and the color change in UpdateStatePlanet lands on it.
        /// </summary>
        public Material MainMaterial
        {
            get { return _cachPlanetMaterial; }
            set
            {
                _cachPlanetMaterial = value;
                mainObject.sharedMaterial = _cachPlanetMaterial;
            }
        }

        /// <summary>
        /// Without asset bundles the renderer's own copy from Renderer.material is taken over; with
        /// them the assigned material is kept. Before InitPlanet nothing happens, since
        /// RefreshPlanetMaterial skips a null MainMaterial.
        /// </summary>
        private void OnEnable()
        {
            GlobalEvents.GEvents.AddListener<GlobalEvents.GE_Common.OnLoadAllMaterial>(OnLoadAllMaterial);

            if (BuildDataSettings.Get.useAssetBundle)
                RefreshPlanetMaterial(false);
            else
                RefreshPlanetMaterial(true);
        }

        private void OnDisable()
        {
            GlobalEvents.GEvents.RemoveListener<GlobalEvents.GE_Common.OnLoadAllMaterial>(OnLoadAllMaterial);
        }

        public void InitPlanet(PlanetData data, SpacePlanetController spacePlanetController)
        {
            _dataPlanet = data;
            _spacePlanetController = spacePlanetController;
            MainMaterial = data.matPlanet;
            PlanetId = data.planetId;
            UpdateStatePlanet();
        }

        /// <summary>
        /// Grows the whole planet to 2.5 times unit scale over 0.5 seconds with InCubic easing,
        /// then passes planetId to onEndAnim if one was given.
        /// </summary>
        public void AnimatedSelectPlanet(Action<int> onEndAnim, int planetId)
        {
            DOTween.To(() => { return gameObject.transform.localScale; },
                    x => { gameObject.transform.localScale = x; }, Vector3.one * 2.5f, 0.5f)
                .SetEase(Ease.InCubic).OnComplete(()=>{ if (onEndAnim!=null) onEndAnim(planetId); });
        }

        /// <summary>
        /// In the center the label and glow fade and scale to full size, otherwise to zero. Only
        /// the centered case picks a glow particle, and it reads _dataPlanet directly, so it needs
        /// InitPlanet first.
        /// </summary>
        public void SetStatePlanet(bool inCenter)
        {
            if (inCenter)
            {
                TweenAlpha.Begin(_containerNamePlanet.gameObject, speedAnimStateCenter, 1f, 0);
                TweenScale.Begin(_containerNamePlanet.gameObject, speedAnimStateCenter, Vector3.one);

                TweenAlpha.Begin(_glow.gameObject, speedAnimStateCenter, 1, 0);
                TweenScale.Begin(_glow.gameObject, speedAnimStateCenter, Vector3.one);

                SetGlow(_dataPlanet.state == PlanetState.Open);
            }
            else
            {
                TweenAlpha.Begin(_containerNamePlanet.gameObject, speedAnimStateCenter, 0f, 0);
                TweenScale.Begin(_containerNamePlanet.gameObject, speedAnimStateCenter, Vector3.zero);

                TweenAlpha.Begin(_glow.gameObject, speedAnimStateCenter, 0, 0);
                TweenScale.Begin(_glow.gameObject, speedAnimStateCenter, Vector3.zero);
            }
        }

        private void OnLoadAllMaterial(GlobalEvents.GE_Common.OnLoadAllMaterial data)
        {
            RefreshPlanetMaterial(true);
        }

        private void RefreshPlanetMaterial(bool copyMaterial = false)
        {
            if (MainMaterial != null)
            {
                if (copyMaterial)
                    MainMaterial = mainObject.material;

                MainMaterial.renderQueue = 3100;

                UpdateStatePlanet();
            }
        }

        private void SetGlow(bool isActive)
        {
            _activeGlowPlanet.gameObject.SetActive(isActive);
            _noActiveGlowPlanet.gameObject.SetActive(!isActive);
        }

        /// <summary>
        /// A closed planet gets a dark grey tint of 0.2 and scale 920, and an open one gets white
        /// and 1024, so a closed planet is drawn at 920/1024, about 90 percent of open size.
        /// </summary>
        private void UpdateStatePlanet()
        {
            lbNamePlanet.text = _dataPlanet.NamePlanet;
            MainMaterial.color =
                CurrentState == PlanetState.Closed ? new Color(0.2f, 0.2f, 0.2f) : new Color(1f, 1f, 1f, 1f);
            mainObject.transform.localScale = CurrentState == PlanetState.Closed
                ? new Vector3(920f, 920f, 920f)
                : new Vector3(1024f, 1024f, 1024f);
        }
        
        private void OnClick()
        {
           
        }

        private void OnDestroy()
        {
            MainMaterial.hideFlags = HideFlags.None;
        }
    }
}
