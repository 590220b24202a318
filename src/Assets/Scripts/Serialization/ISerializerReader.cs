/*
 * Token enumerator reporting whether the current token starts or ends an object, names a property,
 * or holds a float or an integer.
 */
using System.Collections;

namespace Assets.Scripts.Serialization
{
    public interface ISerializerReader : IEnumerator
    {
        bool IsEndObject { get; }
        bool IsFloat { get; }
        bool IsInteger { get; }
        bool IsPropertyName { get; }
        bool IsStartObject { get; }
    }
}
