/*
 * Log severity levels Log, Warning and Error, visible only inside this assembly.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.UnityCrossPromoPELVINO.Engine.DebugTools
{
    internal enum TlMessageLevel
    {
        Log,
        Warning,
        Error
    }
}
