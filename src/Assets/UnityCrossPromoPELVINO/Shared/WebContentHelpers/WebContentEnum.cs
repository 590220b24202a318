namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	/// <summary>
    /// Тип пакета объектов, подлежащих кешированию, каждый из которых (тип) лежит в своей папке
    /// </summary>
	public enum WebContentEnum   
    {
        /// <summary>
        /// Each value maps to its own cache folder.
        /// </summary>
        Root,

        Campaign,

        Button,

        Page,

        Resource
    }
}
