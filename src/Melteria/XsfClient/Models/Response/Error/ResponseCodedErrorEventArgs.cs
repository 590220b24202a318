/*
 * Error event data that adds no fields and passes the code and message straight to the base class.
 */
namespace Melteria.XsfClient.Models.Response.Error
{
    public class ResponseCodedErrorEventArgs : ResponseErrorEventArgs
    {
        public ResponseCodedErrorEventArgs(int responseCode, string error) : base(responseCode, error)
        {
        }
    }
}
