/*
 * Logger whose Log method discards every message.
 */
namespace Melteria.XsfClient.Infrastructure.Logging
{
    public class MockLogger : ILogger
    {
        public void Log(string msg)
        {
            
        }
    }
}
