/*
 * Manages one map location: it spawns a level button at each serialized point, numbers the buttons
 * consecutively from a start index, and forwards their clicks through LevelControlClicked. Init
 * clears the level list, clones the example button under every point, initializes each clone with
 * its level index, then subscribes to each clone's Clicked event; OnDestroy removes those
 * subscriptions. RefreshUI flags the configured widgets so they redraw. Three editor context-menu
 * commands build, replace or delete points and buttons while the scene is being edited.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BubbleBirds5.View.Map.Controls{
    public class LocationControl : MonoBehaviour{
        [SerializeField] private string _locationName;
        [SerializeField] private int _startLevelIndex;
        [SerializeField] private GameObject _levelContainer;
        [SerializeField] private List<Transform> _pointLevels;
        [SerializeField] private LevelControl _exampleBtn;
        [SerializeField] private List<LevelControl> _levels = new List<LevelControl>();
        [SerializeField] private UIWidget[] _updateWidgets;
        
        private Transform _cachedTransform;
        private UIWidget _cachedUiWidjet;

        public event Action <LocationControl> LocationTextureLoaded;
        public event Action<LevelControl> LevelControlClicked;

        public Transform CachedTransform {
            // Looks the component up on first access and caches it; later calls reuse the cached
            // reference.
            get { return _cachedTransform ?? (_cachedTransform = GetComponent<Transform>()); }
        }

        public UIWidget CachedUiWidjet {
            get { return _cachedUiWidjet ?? (_cachedUiWidjet = GetComponent<UIWidget>()); }
        }

        public string LocationName {
            get { return _locationName; }
            set { _locationName = value; }
        }

        public int StartLevelIndex {
            get { return _startLevelIndex; }
            set { _startLevelIndex = value; }
        }

        public GameObject LevelContainer {
            get { return _levelContainer; }
            set { _levelContainer = value; }
        }

        public List<LevelControl> Levels {
            get { return _levels; }
        }

        public void Init () {
            // Clears only the list and not the button objects created earlier, so a second Init
            // spawns a second set of buttons.
            Levels.Clear ();
            var indexOfLevelInLocation = 0;

            foreach (Transform pointLevel in _pointLevels) {
                // Levels are numbered in point order; for example, a StartLevelIndex of 20 with
                // three points gives 20, 21 and 22.
                var currentLevelIndex = StartLevelIndex + indexOfLevelInLocation;
                var levelControl = CreateBtn (pointLevel);
                levelControl.Init (currentLevelIndex);
                Levels.Add (levelControl);
                indexOfLevelInLocation++;
            }

            // Hooks every created button to LevelControlOnClicked, which re-raises the click as
            // this location's LevelControlClicked.
            foreach (var l in _levels) {
                l.Clicked += LevelControlOnClicked;
            }
        }

        public void RefreshUI()
        {
            // The array is null when no widgets are set; MarkAsChanged flags each widget so NGUI
            // redraws it.
            if (_updateWidgets != null) {
                foreach (UIWidget widget in _updateWidgets) {
                    widget.MarkAsChanged();
                }
            }
        }

        private LevelControl CreateBtn (Transform parent) {
            // The clone is parented to the point and reset to its origin at unit scale, so it sits
            // exactly on the point whatever the example's own transform is; MarkParentAsChanged
            // lets the parent NGUI widgets notice the new child.
            var go = Instantiate (_exampleBtn.gameObject, parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.gameObject.name = "Control_" + parent.name;
            NGUITools.MarkParentAsChanged(go);
            return go.GetComponent<LevelControl>();
        }

        [ContextMenu ("CreatePoints")]
        private void CreatePoints () {
            // Empty slots get a new point cloned from the ExamplePoint resource and placed at the
            // position of the nearest filled slot before them, or at zero when none comes before;
            // filled slots only update that carried position.
            var pointPosition = Vector3.zero;
            for (var i = 0; i < _pointLevels.Count; i++) {
                var pointLevel = _pointLevels [i];

                if (pointLevel == null) {
                    var go = Instantiate (Resources.Load("ExamplePoint") as GameObject);
                    // Drops the first nine characters of LocationName, parses the rest as an
                    // integer and pads both numbers to two digits, so slot index 0 becomes 01; a
                    // remainder that is not a number makes int.Parse throw.
                    go.name = string.Format ("PointLev_{0:00}_{1:00}", int.Parse(LocationName.Remove(0,9)), i + 1);
                    go.transform.SetParent (_levelContainer.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = pointPosition;
                    _pointLevels [i] = go.transform;
                }
                else {
                    pointPosition = pointLevel.localPosition;
                }
            }
        }

        [ContextMenu ("Remove all levels")]
        private void RemoveAllLevels () {
            foreach (var levelControl in _levels) {
                // Deletes each button object at once, then empties the list so it holds no
                // destroyed references.
                DestroyImmediate (levelControl.gameObject);
            }

            _levels.Clear ();
        }
        
        [ContextMenu("Refresh All Points from Example")]
        private void RefreshAllPoint () {
            // Swaps every filled point for a fresh ExamplePoint copy that keeps the old name,
            // parent, local scale and position; empty slots are skipped.
            for (var i = 0; i < _pointLevels.Count; i++) {
                var pointLevel = _pointLevels [i];

                if (pointLevel != null) {
                    var go = Instantiate (Resources.Load("ExamplePoint") as GameObject);
                    go.name = _pointLevels[i].name;
                    go.transform.SetParent (_pointLevels[i].parent);
                    go.transform.localScale = _pointLevels[i].localScale;
                    go.transform.localPosition = _pointLevels[i].localPosition;
                    // The old point is destroyed only after its values are copied, and any button
                    // parented to it is destroyed along with it.
                    DestroyImmediate (_pointLevels[i].gameObject);
                    _pointLevels [i] = go.transform;
                }
            }
        }
        
        private void Start () {
            // Raises LocationTextureLoaded once at startup with this location, when anyone has
            // subscribed.
            if (LocationTextureLoaded != null) {
                LocationTextureLoaded (this);
            }
        }

        private void TextureLoadedCallback (bool b, object o) {
            if (LocationTextureLoaded != null) {
                LocationTextureLoaded (this);
            }
        }

        private void LevelControlOnClicked (LevelControl levelControl) {
            if (LevelControlClicked != null) {
                LevelControlClicked (levelControl);
            }
        }

        private void OnDestroy () {
            foreach (var l in _levels) {
                l.Clicked -= LevelControlOnClicked;
            }
        }
    }
}
