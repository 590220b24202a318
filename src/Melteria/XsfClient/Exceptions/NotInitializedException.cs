/*
 * Exception type with the four standard constructors, including the protected serialization
 * constructor that lets a [Serializable] exception be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Melteria.XsfClient.Exceptions
{
    [Serializable]
    public class NotInitializedException : Exception
    {
        public NotInitializedException() { }
        public NotInitializedException(string message) : base(message) { }
        public NotInitializedException(string message, Exception innerException) : base(message, innerException) { }
        protected NotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
