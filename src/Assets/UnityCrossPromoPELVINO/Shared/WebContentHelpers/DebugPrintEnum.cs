/*
 * Severity or channel for debug output, with Test alongside the three usual levels.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	public enum DebugPrintEnum
    {
        Log,
        Warning,
        Error,
        Test
    }
}
