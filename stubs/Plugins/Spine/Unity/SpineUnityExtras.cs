// Stand-in for Spine-Unity's SpineEvent attribute, MeshGenerator and the SetColor skeleton extension.
using System;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// Marks a string field as naming a Spine event (an inspector drop-down in Unity). In namespace
    /// Spine because the game names it with only `using Spine;` (TapSpineAnimManager).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
    }
}

namespace Spine.Unity
{
    /// <summary>
    /// Named by MeshGeneratorBuffers in src/Spine/Unity/SpineUnityTypes.cs; no mesh is made.
    /// </summary>
    public class MeshGenerator
    {
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.r = color.r;
            skeleton.g = color.g;
            skeleton.b = color.b;
            skeleton.a = color.a;
        }
    }
}
