namespace Assets.SyleLin.Engine.Interfaces
{
    /// <summary>
    /// The interface may be implemented to provide a custom serialization back-end. Dashboard uses its own default implemetation is none is provided.
    /// </summary>
    public interface IUMDSerializer
    {
        /// <summary>
        /// Serializes any object to JSON/XML string format.
        /// </summary>
        /// <param name="value">Object to be serialized. Be sure to provide a serializable type.</param>
        /// <returns>Serialized object.</returns>
        string Serialize(object value);
        /// <summary>
        /// Creates an object of given type from JSON/XML string value.
        /// </summary>
        /// <typeparam name="T">Type of the object to deserialize to.</typeparam>
        /// <param name="value">JSON/XML string reprensetation of the desrialized object.</param>
        /// <returns>Deserialized object.</returns>
        T Deserialize<T>(string value);
    }
}
