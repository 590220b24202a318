/*
 * Holds one Json.NET serializer that is configured once and shared by the JSON and BSON wrappers,
 * plus the output formatting they apply. Null and default values are left out of the output. Type
 * names are written, with short assembly names, only where the runtime type differs from the
 * declared one. Two converters are installed.
 */
using System.Runtime.Serialization.Formatters;
using Assets.Scripts.Serialization.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Serialization.Wrappers
{
    class SerializationWrapper
    {
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings();
        private readonly JsonSerializer _serializer;
        private Formatting _format;

        public SerializationWrapper(bool useFormatting = false)
        {
            UseFormatting = useFormatting;
            _settings.NullValueHandling = NullValueHandling.Ignore;
            _settings.TypeNameHandling = TypeNameHandling.Auto;
            _settings.DefaultValueHandling = DefaultValueHandling.Ignore;
            _settings.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
            _settings.Converters.Add(new ColorConverter());
            _settings.Converters.Add(new CustomConverter());
            _serializer = JsonSerializer.Create(_settings);
        }

        public bool UseFormatting
        {
            get { return _format == Formatting.Indented; }
            set { _format = value ? Formatting.Indented : Formatting.None; }
        }

        public Formatting Formatting
        {
            get { return _format; }
        }

        public JsonSerializer Serializer
        {
            get { return _serializer; }
        }

        /// <summary>
        /// Does nothing if a converter of TConverter or of a subclass is already in the settings.
        /// Otherwise the new converter is added both to the settings and to the serializer, which
        /// was built from the settings in the constructor.
        /// </summary>
        public void RegisterConverter<TConverter>() where TConverter : JsonConverter, new()
        {
            var cnt = _settings.Converters.Count;
            for(var i = 0; i < cnt; i++)
            {
                if(_settings.Converters[i] is TConverter)
                {
                    return;
                }
            }
            var converter = new TConverter();
            _settings.Converters.Add(converter);
            _serializer.Converters.Add(converter);
        }
    }
}
