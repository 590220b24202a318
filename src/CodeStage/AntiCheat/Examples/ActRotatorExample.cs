/*
 * Spins the object about its local Y axis every frame.
 */
using UnityEngine;

namespace CodeStage.AntiCheat.Examples
{
    [AddComponentMenu("")]
    public class ActRotatorExample : MonoBehaviour
    {
        [Range(1, 100)] public float speed = 5f;

        void Update()
        {
            // Scaling by deltaTime makes speed degrees per second rather than per frame.
            transform.Rotate(0f, speed * Time.deltaTime, 0f);
        }
    }
}
