/*
 * Component with an empty 2D trigger-enter handler that reacts to nothing.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class TestLog : MonoBehaviour
    {
        public void OnTriggerEnter2D(Collider2D collidedObject)
        {
        }
    }
}
