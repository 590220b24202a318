// Stand-in for MsgPack-CLI's UnpackHelpers and SerializationExceptions: the helpers the generated serializers call.
using System;
using System.Runtime.Serialization;

namespace MsgPack.Serialization
{
    public static class UnpackHelpers
    {
        public static int GetItemsCount(Unpacker unpacker)
        {
            long count = unpacker.ItemsCount;
            if (count > int.MaxValue)
            {
                throw new SerializationException(string.Format("The collection of {0} items is too large.", count));
            }
            return (int)count;
        }

        /// <summary>Reads the next entry as text; nil gives null.</summary>
        public static string UnpackStringValue(Unpacker unpacker, Type objectType, string memberName)
        {
            return ReadValue(unpacker, objectType, memberName).AsString();
        }

        public static int? UnpackNullableInt32Value(Unpacker unpacker, Type objectType, string memberName)
        {
            MessagePackObject value = ReadValue(unpacker, objectType, memberName);
            return value.IsNil ? (int?)null : value.AsInt32();
        }

        public static uint? UnpackNullableUInt32Value(Unpacker unpacker, Type objectType, string memberName)
        {
            MessagePackObject value = ReadValue(unpacker, objectType, memberName);
            return value.IsNil ? (uint?)null : value.AsUInt32();
        }

        private static MessagePackObject ReadValue(Unpacker unpacker, Type objectType, string memberName)
        {
            if (!unpacker.Read())
            {
                throw SerializationExceptions.NewUnexpectedEndOfStream();
            }
            if (unpacker.IsArrayHeader || unpacker.IsMapHeader)
            {
                throw new SerializationException(string.Format("{0}.{1} is a collection, not a value.", objectType, memberName));
            }
            return unpacker.LastReadData;
        }
    }

    public static class SerializationExceptions
    {
        public static Exception NewMissingItem(int index)
        {
            return new SerializationException(string.Format("Item {0} is missing.", index));
        }

        public static Exception NewNullIsProhibited(string memberName)
        {
            return new SerializationException(string.Format("{0} cannot be nil.", memberName));
        }

        public static Exception NewIsNotMapHeader()
        {
            return new SerializationException("The unpacker is not at a map header.");
        }

        public static Exception NewUnexpectedEndOfStream()
        {
            return new SerializationException("The stream ended before the object was complete.");
        }
    }
}
