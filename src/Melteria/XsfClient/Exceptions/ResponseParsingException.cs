/*
 * Exception for a response that could not be turned into a model. The single-string constructor
 * takes the model type name and builds "Unable to parse response to model: X" from it, instead of
 * using the string as the message.
 */
using System;
using System.Runtime.Serialization;

namespace Melteria.XsfClient.Exceptions
{
    [Serializable]
    public class ResponseParsingException : Exception
    {
        public ResponseParsingException(string modelType)
            : base(string.Format("Unable to parse response to model: {0}", modelType)) { }

        public ResponseParsingException() { }
        public ResponseParsingException(string message, Exception innerException) : base(message, innerException) { }
        protected ResponseParsingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
