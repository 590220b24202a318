/*
 * Comment tag kind reported through the out parameter of UCP_IUriHelper.ContainsComment.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	public enum HTMLTagSignType
    {
        Undefined,
        Open,
        Close,
        OpenClose
    }
}
