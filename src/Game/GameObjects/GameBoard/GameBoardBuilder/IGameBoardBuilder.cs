/*
 * Board-building contract: Init takes a completion callback, and ProcessLoadedLevel takes the
 * loaded elements, level settings and level type. Spawn, add and remove calls change the birds,
 * while counters, the center nest and the boss reference can be read back.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Level;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public interface IGameBoardBuilder
    {
        int BirdsCounter { get; }
        void Init(Action callback);
        void ProcessLoadedLevel(IEnumerable<IGameBoardElement> loadedLevel, BoardBuliderLevelSettings levelSettings,
                                LevelType currentLevelType);
        /// <summary>
        /// Takes the container GameObject; GetContainerRigidbody returns a Rigidbody2D.
        /// </summary>
        void SetGameBoardContainer(GameObject gameBoardContainer);
        Rigidbody2D GetContainerRigidbody();
        int GetItemsCounter();
        int GetSimpleBirdsCounter();
        GameElementNest GetCenterGameElement();
        GameElementBoss GetBossReference();
        /// <summary>
        /// Modifiers map each GameComponentType to its IComponentParams.
        /// </summary>
        void SpawnBird(GameBoardPoint point, ElementType type, int elementParam,
                       Dictionary<GameComponentType, IComponentParams> modifiers);
        void AddSimpleBird(GameBoardPoint point, Color birdColor,
                           Dictionary<GameComponentType, IComponentParams> modifiers);
        void RemoveBird(GameElementBase callbackObject);
        void UpdateBirdsCounter(int newValue);
        void Reset();
    }
}
