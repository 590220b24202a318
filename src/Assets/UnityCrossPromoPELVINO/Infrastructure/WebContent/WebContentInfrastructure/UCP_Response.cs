namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure
{
    /// <summary>
    /// One finished download: the address asked for and the bytes received, or the error.
    /// </summary>
    public class UCP_Response
    {
        public UCP_Response(string uri, byte[] bytes, string error)
        {
            Uri = uri;
            Bytes = bytes;
            Error = error;
        }

        public string Uri { get; private set; }
        public byte[] Bytes { get; private set; }
        public string Error { get; private set; }
    }
}
