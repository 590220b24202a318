/*
 * Polymorphic helper contracts. The known-type and tuple-item attribute interfaces both extend the
 * helper interface, so each carries a PolymorphismTarget. A byte enum lists the type-info
 * encodings.
 */
using System;

namespace MsgPack.Serialization.Polymorphic
{
    internal interface IPolymorphicDeserializer
    {
        object PolymorphicUnpackFrom(Unpacker unpacker);
    }

    internal interface IPolymorphicHelperAttribute
    {
        PolymorphismTarget Target { get; }
    }

    internal interface IPolymorphicKnownTypeAttribute : IPolymorphicHelperAttribute
    {
        Type BindingType { get; }
        string TypeCode { get; }
    }

    internal interface IPolymorphicTupleItemTypeAttribute : IPolymorphicHelperAttribute
    {
        int ItemNumber { get; }
    }

    internal enum TypeInfoEncoding : byte
    {
        KnownType,
        RawCompressed,
    }
}
