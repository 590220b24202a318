/*
 * Screen orientation choice, where Portrait is the 0 default.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Common
{
	public enum UCP_DeviceOrientation
	{
		Portrait,
		Landscape
	}
}
