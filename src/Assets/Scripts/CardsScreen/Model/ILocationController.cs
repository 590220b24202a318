namespace Assets.Scripts.CardsScreen.Model
{
    /// <summary> Презентер, отвечающий за одну карту(за один зататус в карусели)</summary>
    public interface ILocationController
    {
        /// <summary>
        /// Model of the one location card this controller is responsible for.
        /// </summary>
        ILocationModel LocationModel { get; }
    }
}
