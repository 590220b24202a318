/*
 * Unity resource kinds; only Texture2D is defined besides the 0 default Undefined.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	public enum UnityResourceEnum
    {
        Undefined,
        Texture2D
    }
}
