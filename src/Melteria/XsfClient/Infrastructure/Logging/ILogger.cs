/*
 * A minimal logging sink that takes one message string. It is separate from Unity's own logger
 * type.
 */
namespace Melteria.XsfClient.Infrastructure.Logging
{
    public interface ILogger
    {
        void Log(string msg);
    }
}
