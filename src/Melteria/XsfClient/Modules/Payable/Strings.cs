/*
 * JSON and parameter keys shared by the payable request and response models.
 */
namespace Melteria.XsfClient.Modules.Payable
{
    internal static class Strings
    {
        public const string DEVICE_ID_KEY = "device_id";
        public const string PRODUCTS_COUNTS_KEY = "products_counts";
    }
}
