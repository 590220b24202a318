/*
 * Wraps a trace that is already formatted as text, such as the one Unity passes with a log
 * message. A null or empty string counts as empty.
 */
namespace Melteria.Logger.Model
{
    public struct StackTraceStr : IStackTrace
    {
        private string _stackTraceStr;

        public  StackTraceStr(string stack)
        {
            _stackTraceStr = stack;
        }
        
        public string GetStackTrace()
        {
            return _stackTraceStr;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(_stackTraceStr);
        }
    }
}
