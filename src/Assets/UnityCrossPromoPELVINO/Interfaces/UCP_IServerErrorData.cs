/*
 * Error payload from the server: a message and a currency value.
 */
namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IServerErrorData
    {
        string ErrorMessage { get; }
        int CurrencyValue { get; }
    }
}
