/*
 * An initialization step that completes once the scene's material loader has finished. It listens
 * for the global all-materials-loaded event from construction, so an event that arrives before
 * Initialize is still recorded. Initialize completes at once if that event was seen or the loader
 * already reports finished; otherwise it waits for the event. Destroy removes the listener.
 */
using System;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Initializer;
using BubbleBirds5.Events;
using BubbleBirds5.Model;
using UnityEngine;


namespace BubbleBirds5.Initializer
{
    public class ProcessInitializeMaterial : IInitializeItem
    {
        private bool _isInit;
        private bool _isStartInit;
        private Action _onComplete;

        private MaterialLoader _materialManager;

        private MaterialLoader MaterialManager
        {
            get
            {
                if (_materialManager == null)
                {
                    // The loader is found by the "MaterialLoader" tag on first access and cached;
                    // this needs a tagged object in the scene.
                    GameObject go = GameObject.FindGameObjectWithTag("MaterialLoader");

                    _materialManager = go.GetComponent<MaterialLoader>();
                }
                return _materialManager;
            }
        }

        public ProcessInitializeMaterial()
        {
            GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnLoadMaterial);
        }

        #region IInitializeItem implementation

        public void Initialize(Action onComplete)
        {
            _isStartInit = true;
            _onComplete = onComplete;

            if (_isInit || MaterialManager.IsFinishedLoad)
            {
                OnEndInit();
            }
        }

        public void Destroy()
        {
            GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnLoadMaterial);
        }

        #endregion

        private void OnLoadMaterial(GE_Common.OnLoadAllMaterial e)
        {
            _isInit = true;
            // Before Initialize this only records that loading finished, since there is no
            // callback to call yet.
            if(_isStartInit)
            {
                OnEndInit();
            }
        }

        private void OnEndInit()
        {
            _isInit = true;
            // Clearing _isStartInit stops a repeated load event from invoking the callback a
            // second time.
            _isStartInit = false;

            if (_onComplete != null)
            {
                _onComplete();
            }
        }
    }
}
