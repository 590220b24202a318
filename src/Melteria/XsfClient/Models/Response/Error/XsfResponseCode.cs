namespace Melteria.XsfClient.Models.Response.Error
{
    /// <summary>
    /// Server "rc" values the client tells apart; 31 is a purchase the server did not validate.
    /// </summary>
    public enum XsfResponseCode
    {
        InvalidValidating = 31,
    }
}
