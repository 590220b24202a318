/*
 * Carries a Json.NET serialization error's message, with the original as inner exception.
 */
using Newtonsoft.Json;
using System;

namespace Assets.Scripts.Serialization.Wrappers
{
    public class SerializationException: Exception
    {
        public SerializationException(JsonSerializationException e): base(e.Message, e) { }
    }
}
