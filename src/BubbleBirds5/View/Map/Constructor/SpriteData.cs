/*
 * A serializable pair naming a back sprite and its collection.
 */
using UnityEngine;
using System;

namespace BubbleBirds5.View.Map.Constructor {
    [Serializable]
    public struct SpriteData {
        public string BackCollectionName;
        public string BackSpriteName;
    }
}
