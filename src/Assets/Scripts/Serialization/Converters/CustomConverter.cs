/*
 * Lets any type that implements ISerializationCustomConverter write and read its own JSON, by
 * passing Json.NET's writer or reader to SerializeSelf or DeserializeSelf wrapped in
 * SerializerWriter or SerializerReader.
 */
using System;
using Assets.Scripts.Serialization.Wrappers;
using Newtonsoft.Json;

namespace Assets.Scripts.Serialization.Converters
{
    public class CustomConverter : JsonConverter
    {
        #region Ovveriden Methods

        public override bool CanConvert(Type objectType)
        {
            var result = typeof(ISerializationCustomConverter).IsAssignableFrom(objectType);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var customConverter = (ISerializationCustomConverter) value;

            customConverter.SerializeSelf(new SerializerWriter(writer));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // When the serializer is filling an existing object, that instance is reused;
            // otherwise a new one is made with Activator, which needs a public parameterless
            // constructor on objectType.
            if (existingValue is ISerializationCustomConverter customConverterObj == false)
            {
                customConverterObj = (ISerializationCustomConverter) Activator.CreateInstance(objectType);
            }

            customConverterObj.DeserializeSelf(new SerializerReader(reader));

            return customConverterObj;
        }

        #endregion
    }
}
