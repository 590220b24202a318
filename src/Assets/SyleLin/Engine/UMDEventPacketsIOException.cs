/*
 * Exception that both Save and Load of the packets file throw, usually wrapping the original
 * error; the format overloads build the message with string.Format before passing it to the base
 * class.
 */
using System;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPacketsIOException : Exception
    {
        public UMDEventPacketsIOException(string message)
            : base(message)
        {
        }

        public UMDEventPacketsIOException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        public UMDEventPacketsIOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public UMDEventPacketsIOException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }
    }
}
