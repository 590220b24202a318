/*
 * Computes a rotation turning the up axis onto the start-to-end direction, returning the given
 * default when both points coincide and no direction exists.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public static class SightHelper
    {
        public static Quaternion CreateQuaternion(Vector2 startPoint, Vector2 endPoint, Quaternion defaultRotate)
        {
            if (startPoint.Equals(endPoint))
            {
                return defaultRotate;
            }
            else
            {
                return Quaternion.FromToRotation(Vector2.up, endPoint - startPoint);
            }
        }
    }
}
