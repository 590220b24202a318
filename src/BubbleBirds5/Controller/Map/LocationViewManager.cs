/*
 * Builds the map's level buttons and routes their clicks to one callback. Init must run first: it
 * initializes every location in list order, which rebuilds that location's level controls, then
 * copies those controls into one flat list, followed by the coming-soon view's last control when
 * present. Clicks pass from each level control through its location's LevelControlClicked event to
 * OnLevelControlClicked and on to the callback given to Init. A global material-load event makes
 * every location refresh its widgets.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Map;
using BubbleBirds5.View.Map;
using BubbleBirds5.View.Map.Constructor;
using BubbleBirds5.View.Map.Controls;
using UnityEngine;

namespace BubbleBirds5.Controller.Map{
    public class LocationViewManager : MonoBehaviour{
        [SerializeField] private CommingsSoonView _commingsSoonView;
        [SerializeField] private PortalView _portalView;
        [SerializeField] private List<LocationControl> _locations;
        [SerializeField] private Transform _pointStartFlyingEagle;
        [SerializeField] private Transform _pointEndFlyingEagle;

        private Action<LevelControl> _onClick;

        private List<string> _idAllLocation = new List<string>();
        /// <summary>
        /// Flat list, in location order and then level order, filled only by Init; each Init call
        /// appends to it again rather than replacing it.
        /// </summary>
        private List<MapControl> _AllPlanetPointControl = new List<MapControl>();

        public Transform PointStartFlyingEagle{
            get { return _pointStartFlyingEagle; }
        }

        public Transform PointEndFyingEagle{
            get { return _pointEndFlyingEagle; }
        }

        public PortalView PortalView {
            get { return _portalView; }
        }

        public List<LocationControl> Locations
        {
            get { return _locations; }
        }

        public int NumberLocations {
            get { return _locations.Count; }
        }

        public List<MapControl> AllPlanetPointControl {
            get { return _AllPlanetPointControl; }
        }

        public LocationControl MainLocation {
            // Takes the first serialized location; an empty list makes this throw
            // ArgumentOutOfRangeException.
            get { return _locations [0]; }
        }

        public void Init (Action<LevelControl> onClick) {
            _onClick = onClick;

            foreach (LocationControl locationControl in _locations) {
                // Must come before reading Levels, because LocationControl.Init clears that list
                // and refills it with newly created buttons.
                locationControl.Init ();
                _idAllLocation.Add (locationControl.LocationName);
                locationControl.LevelControlClicked += OnLevelControlClicked;

                foreach (LevelControl tmp in locationControl.Levels) {
                    _AllPlanetPointControl.Add (tmp);
                }
            }

            // Appended after the loop so it follows every level control in the flat list.
            if (_commingsSoonView != null && _commingsSoonView.LastControl != null) {
                _AllPlanetPointControl.Add (_commingsSoonView.LastControl);
            }

            GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnLoadMaterial);
        }

        private void OnDestroy () {
            if (_locations != null) {
                foreach (LocationControl locationControl in _locations) {
                    locationControl.LevelControlClicked -= OnLevelControlClicked;
                }
            }
            GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnLoadMaterial);
        }

        private void OnLoadMaterial(GE_Common.OnLoadAllMaterial data){
            if (Locations != null) {
                foreach (LocationControl locationControl in Locations)
                {
                    locationControl.RefreshUI();
                }
            }
        }
        
        private void OnLevelControlClicked(LevelControl levelControl){
            // Clicks that arrive before Init has stored a callback are dropped.
            if (_onClick != null) {
                _onClick(levelControl);
            }
        }
    }
}
