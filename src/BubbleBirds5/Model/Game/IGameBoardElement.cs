/*
 * Board element contract: it is loaded from and saved to JSON, reports its size, center, occupied
 * and neighboring points, keeps component params keyed by type, and can be cloned as is or at new
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Boomlagoon.JSON;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;

namespace BubbleBirds5.Model.Game {
    public interface IGameBoardElement {
        event Action<IGameBoardElement, PropertyInfo, object> PropertyChanged;
        Dictionary<GameComponentType, IComponentParams> Modifiers { get; }
        ElementSize Size { get; }
        string ID { get; }
        GameBoardPoint Center { get; }
        void Init(JSONObject obj);
        JSONObject ToJSON();
        IEnumerable<GameBoardPoint> GetSelfCoordinates();
        IEnumerable<GameBoardPoint> GetNeighborsCoordinates();
        IGameBoardElement Clone();
        IGameBoardElement Clone(GameBoardPoint newCoordinates);
    }
}
