/*
 * Keeps the loading view alive across scene loads and, when it wakes, registers its serialized
 * view with the LoadingController singleton.
 */
using System;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Object = UnityEngine.Object;

namespace CalveVel.View
{
    public class LoadingViewContainer : MonoBehaviour
    {
        [SerializeField] LoadingViewBase _loadingView;

        void Awake()
        {
            DontDestroyOnLoad( transform.gameObject );
            PermanentSingleton<LoadingController>.Instance.View = _loadingView;
        }
    }
}
