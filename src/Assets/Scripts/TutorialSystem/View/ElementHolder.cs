using System;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// Pairs an element type with its object: a prefab the tutorial instantiates, or a scene
    /// object the tutorial highlights.
    /// </summary>
    [Serializable]
    public class ElementHolder
    {
        public ElementType Type;
        public GameObject ElementPrefab;
    }
}
