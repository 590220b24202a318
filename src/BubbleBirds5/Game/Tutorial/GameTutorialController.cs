/*
 * Owns the list of tutorials, runs at most one at a time and moves on to the next when the current
 * one completes. On Start it listens on its own tutorial event channel, builds the tutorials and
 * starts the first one that can start. At each round start it resets every tutorial and chooses
 * again. Completion reports flow from a tutorial through the shared event manager into
 * OnChangeStateTutorial, which clears the current tutorial and starts the next.
 */
using UnityEngine;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Events;
using BubbleBirds5.Controller;

namespace BubbleBirds5.Game.Tutorial
{
    public class GameTutorialController : CalveVel.Helpers.Singleton.Singleton<GameTutorialController>
    {
        [SerializeField]
        private Transform _parentTutorial = null;
        private IGameTutorial _currentTutorial = null;

        [SerializeField]
        private List<IGameTutorial> _allTutorials = new List<IGameTutorial>();

        private EventsManager<TutorialEventBase> eventManager = new EventsManager<TutorialEventBase>();

        private void Start()
        {
            // Registered before the tutorials are built, so no completion report is missed.
            eventManager.AddListener<ChangeStateGameTutorial>(OnChangeStateTutorial);
            

            InitTutorials();
            StartNextTutorial();
            GEvents.AddListener<GlobalEvents.GE_Game.StartRoundGame>(OnLoadLevel);
        }

        private void OnDestroy()
        {
            GEvents.RemoveListener<GlobalEvents.GE_Game.StartRoundGame>(OnLoadLevel);
            foreach (var tutor in _allTutorials)
            {
                tutor.Destroy();
            }
        }

        public T GetTutorial<T>() where T : IGameTutorial
        {
            var findType = typeof(T);
            // Matches the exact runtime type only, so a subclass of T is not found; returns null
            // when nothing matches.
            var val = _allTutorials.Find(x => x.GetType() == findType);
            return(T)val;
        }

        private void InitTutorials()
        {
            _allTutorials.Clear();

            // List order is priority order for StartNextTutorial, so AimOnLevel is tried before
            // BuyAddBird.
            AddTutorial(new TutorialAimOnLevel());
            AddTutorial(new TutorialBuyAddBird());

        }

        private void OnChangeStateTutorial(ChangeStateGameTutorial data)
        {
            // Reports from a tutorial other than the current one, or from one that is not
            // complete, are ignored.
            if (_currentTutorial != null && _currentTutorial.IdTutorial == data.IdTutorial && _currentTutorial.IsComplete)
            {
                _currentTutorial = null;
                StartNextTutorial();
            }
        }

        private void StartNextTutorial()
        {
            foreach (var tutor in _allTutorials)
            {
                // Starts the first tutorial in list order whose IsCanStart is true; if none can
                // start, _currentTutorial is left unchanged.
                if (tutor.IsCanStart)
                {
                    _currentTutorial = tutor;
                    _currentTutorial.Start();
                    break;
                }
            }
        }

        private void AddTutorial(IGameTutorial tutor)
        {
            IGameTutorialUI uiTutorial = null;
            tutor.ResetForTest();
            // UI is loaded only here. A tutorial that cannot start at this point keeps a null UI
            // for the controller's lifetime, and its ShowTutorial returns without showing
            // anything.
            if (tutor.IsCanStart)
            {
                uiTutorial = LoadUITutorial(tutor);
            }

            tutor.Initialize(eventManager, uiTutorial);
            if (uiTutorial != null)
            {
                // The new UI is hidden after Initialize has given it its id, callback and
                // parameters.
                uiTutorial.HideTutorial();
            }

            _allTutorials.Add(tutor);
        }

        private IGameTutorialUI LoadUITutorial(IGameTutorial tutor)
        {
            // For example, a PathForLoadUI of "AimOnLevel" loads "GameTutorialUI/AimOnLevel".
            var resourceLoad = $"GameTutorialUI/{tutor.PathForLoadUI}";
            var ob = Resources.Load(resourceLoad);
            if (ob == null)
            {
                Debug.LogError("Error load Tutorial UI " + resourceLoad);
                return null;
            }

            var go = (Instantiate(ob, _parentTutorial) as GameObject);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            var ui = go.GetComponent<IGameTutorialUI>();
            // A prefab without an IGameTutorialUI component logs an error and returns null, so the
            // tutorial runs without UI.
            if (ui == null)
            {
                Debug.LogError("Error load Script Tutorial UI " + resourceLoad);
            }

            return ui;
        }

        private void OnLoadLevel(GlobalEvents.GE_Game.StartRoundGame e)
        {
            // Each round start clears the current tutorial and resets every tutorial before
            // choosing again, so a tutorial that was stopped mid-run can be picked again.
            _currentTutorial = null;
            foreach (var tutor in _allTutorials)
            {
                tutor.ResetForTest();
                tutor.Reset();
            }
            StartNextTutorial();
        }
    }
}
