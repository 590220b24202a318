/*
 * Where a file is saved, temporary or normal; Temp is the 0 default.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	public enum FileSaveMode
	{
		Temp,
		Normal
	}
}
