/*
 * Reads and writes Unity Color values in JSON as HTML hex strings with alpha, so Color.red is
 * written as "#FF0000FF".
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Serialization.Converters
{
    public class ColorConverter : JsonConverter
    {
        #region Ovveriden Methods

        public override bool CanConvert(Type objectType)
        {
            return typeof(Color) == objectType;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var color = (Color) value;
            var convertedColor = "#" + ColorUtility.ToHtmlStringRGBA(color);
            serializer.Serialize(writer, convertedColor);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var colorStr = serializer.Deserialize<string>(reader);
            // A string that ColorUtility cannot parse, such as text without a valid hex code,
            // becomes white and raises no exception.
            var result   = ColorUtility.TryParseHtmlString(colorStr, out var color);
            return result ? color : Color.white;
        }

        #endregion
    }
}
