/*
 * Copies the anchor's world position onto this object every frame, leaving rotation and scale
 * alone; _anchorObj must be assigned.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class TransformAnchor : MonoBehaviour
    {
        [SerializeField]
        private Transform _anchorObj;

        private Transform _transform;

        private void Awake()
        {
            _transform = transform;
        }

        private void Update()
        {
            _transform.position = _anchorObj.position;
        }
    }
}
