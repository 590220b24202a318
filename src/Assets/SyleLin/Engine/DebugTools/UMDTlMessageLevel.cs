/*
 * Severity of a single logged message, from Log to Error. It has no access modifier, so it is
 * internal to its assembly.
 */
namespace Assets.SyleLin.Engine.DebugTools
{
    enum UMDTlMessageLevel
    {
        Log,
        Warning,
        Error
    }
}
