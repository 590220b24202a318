/*
 * Holds the Graph API base address, which has no trailing slash, and a key for request parameters.
 */
namespace CalveVel.Helpers.XSF.ClientModules.GraphApi
{
    internal static class GraphApiConsts
    {
        public const string FB_GRAPHAPI_URL = "https://graph.facebook.com";
        public const string REQUEST_PARAMS = "fb_request_params";
    }
}
