using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// Lists, in the UI, the object set for each tutorial element type.
    /// </summary>
    public class TutorialElementHolder : MonoBehaviour
    {
        public List<ElementHolder> Elements = new List<ElementHolder>();

        /// <summary>
        /// Null when no object is set for the type.
        /// </summary>
        public ElementHolder GetElement(ElementType type)
        {
            return Elements.Find(element => element != null && element.Type == type);
        }
    }
}
