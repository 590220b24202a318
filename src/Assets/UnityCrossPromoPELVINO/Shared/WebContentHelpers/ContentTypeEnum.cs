/*
 * Used by UCP_IUriHelper to decide link handling per line.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	/// <summary>
    /// Типы контента.
    /// </summary>
	public enum ContentTypeEnum
    {
        /// <summary>
        /// Undefined is 0, the value of an unassigned field.
        /// </summary>
        Undefined,
        HTML,
        CSS, 
        /// <summary>
        /// AllAnotherContent covers any content that is neither HTML nor CSS.
        /// </summary>
        AllAnotherContent
    }
}
