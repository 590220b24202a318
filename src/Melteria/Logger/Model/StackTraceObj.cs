/*
 * Captures the call stack, with file details, at construction and formats it only when it is first
 * requested, skipping the innermost stackOffset frames. After the first non-empty build, the
 * formatted text is cached.
 */
using System;

using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace Melteria.Logger.Model
{
    public class StackTraceObj : IStackTrace
    {
        private System.Diagnostics.StackTrace _stackTrace;
        /// <summary>
        /// Count of innermost frames to skip. Frame 0 is this constructor.
        /// </summary>
        private int _stackOffset = 1;
        private string _cachStackTrace = string.Empty;
        public  StackTraceObj(int stackOffset = 1)
        {
            _stackOffset = stackOffset;
            // Passing true asks for file names and line numbers where debug symbols allow.
            _stackTrace = new System.Diagnostics.StackTrace(true);
        }
        
        
        public string GetStackTrace()
        {
            // Formatted text is reused once built. If formatting yields an empty string, the next
            // call formats again.
            if (!IsEmpty() && string.IsNullOrEmpty(_cachStackTrace))
                _cachStackTrace = GetStackTrace(_stackOffset);
            return _cachStackTrace;
        }

        public bool IsEmpty()
        {
            // True when skipping the offset leaves no frames, for example 4 frames with an offset
            // of 4.
            return _stackTrace.FrameCount <= _stackOffset;
        }
       
        
        
        /// <summary>
        /// Each line reads like "   &gt;   (1) Foo.Bar : 42 " followed by a newline, numbered from
        /// 1 at the offset frame. The loop ends when GetFrame returns null past the outermost
        /// frame.
        /// </summary>
        private  string GetStackTrace(int stackOffset = 1)
        {
            var tab = "   >   ";
            var sb = new StringBuilder();
            var offset = stackOffset;
            var frame = _stackTrace.GetFrame(offset);
            var count = 1;

            while (frame != null)
            {
                MethodBase methodBase = frame.GetMethod();
                int lineNumber = frame.GetFileLineNumber();
                if (lineNumber <= 0)
                {
                    // Falls back to the IL offset when no source line is known, so the number
                    // shown is not always a line.
                    lineNumber = frame.GetILOffset();
                }

              
                var methodName = methodBase.Name;
                var className = methodBase.ReflectedType.Name;
                // When both values are unknown, the IL offset is -1 and the line part is left out.
                var lineInfo = lineNumber != -1 ? String.Format(": {0}", lineNumber) : string.Empty;
                var stackTraceLine = String.Format("{0}({1}) {2}.{3} {4} \n", tab, count, className,methodName, lineInfo);
                sb.Append(stackTraceLine);
                
                count++;
                offset++;
                frame = _stackTrace.GetFrame(offset);
            }
            return sb.ToString();
        }
    }
}
