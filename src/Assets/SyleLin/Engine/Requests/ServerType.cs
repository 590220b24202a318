/*
 * Two-value choice between a test and a live server.
 */
namespace Assets.SyleLin.Engine.Requests
{
    public enum ServerType
    {
        Test,
        Live
    }
}
