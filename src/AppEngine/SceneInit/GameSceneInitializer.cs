/*
 * Builds the game scene's startup chain. Init shows the loading screen and registers a material
 * loading step followed by four serialized scene components, each waiting on the one before it. It
 * then starts the chain and hides the loading screen once every step has reported completion.
 * OnDestroy tears down the initializer that Init created.
 */
using UnityEngine;
using AppEngine.SceneInitializer;
using BubbleBirds5.Initializer;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;
using CalveVel.Controller;
using BubbleBirds5.Controller.Shop;

namespace AppEngine.SceneInit
{
    public sealed class GameSceneBootstrapper : LocalBootstrapperBase
    {
    }

    public class GameSceneInitializer : SceneInitializerBase
    {
        [SerializeField]
        GameViewController _gameViewController;

        [SerializeField]
        GameBoardManager _gameBoardManager;

        [SerializeField]
        GameEventManager _gameEventManager;

        [SerializeField]
        RefillEnergyController _refillEnergyController;

        IInitializeManager _initManager;

        public override void Init()
        {
            _initManager = new Initializer("GameSceneInitializer");

            PermanentSingleton<LoadingController>.Instance.Show("GameSceneInitializer", "Init", true);

            ProcessInitializeMaterial prMat = new ProcessInitializeMaterial();

            _initManager.AddInitItem(prMat);
            // Each dependent item names the one it waits on, giving a single linear order:
            // materials, event manager, board, energy refill, then view.
            _initManager.AddDependentInitItem(_gameEventManager, prMat);
            _initManager.AddDependentInitItem(_gameBoardManager, _gameEventManager);
            _initManager.AddDependentInitItem(_refillEnergyController, _gameBoardManager);
            _initManager.AddDependentInitItem(_gameViewController, _refillEnergyController);

            // OnEndInit runs only after the last item in the chain, the view controller, has
            // completed.
            _initManager.StartInit(OnEndInit);
        }

        void OnDestroy()
        {
            _initManager.Destroy();
        }

        void OnEndInit()
        {
            PermanentSingleton<LoadingController>.Instance.Hide("GameSceneInitializer", "Init");
        }
    }
}
