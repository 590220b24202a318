/*
 * Enums and small interfaces that steer MsgPack serialization: collection classification,
 * date-time and enum conversion choices, nil handling, polymorphism schema kinds, serializer
 * generation options and registration flags. It also declares single-object pack and unpack and a
 * customizable enum serializer contract.
 */
using System;

namespace MsgPack.Serialization
{
    internal enum CollectionDetailedKind
    {
        NotCollection,
        Array,
        GenericList,
        NonGenericList,
        GenericDictionary,
        NonGenericDictionary,
        GenericCollection,
        NonGenericCollection,
        GenericEnumerable,
        NonGenericEnumerable,
        Unserializable,
    }

    internal enum CollectionKind
    {
        NotCollection,
        Array,
        Map,
        Unserializable,
    }

    public enum DateTimeConversionMethod
    {
        Native,
        UnixEpoc,
    }

    /// <summary>
    /// Default takes value zero here, which shifts Native to 1 and UnixEpoc to 2, while in
    /// DateTimeConversionMethod Native is 0, so casting between the two enums by value changes the
    /// meaning.
    /// </summary>
    public enum DateTimeMemberConversionMethod
    {
        Default,
        Native,
        UnixEpoc,
    }

    internal enum EmitterFlavor
    {
        ContextBased,
        FieldBased,
        ExpressionBased,
        CodeDomBased,
        ReflectionBased,
    }

    /// <summary>
    /// The same shift applies here: ByName is 1 in this enum but 0 in EnumSerializationMethod.
    /// </summary>
    public enum EnumMemberSerializationMethod
    {
        Default,
        ByName,
        ByUnderlyingValue,
    }

    public enum EnumSerializationMethod
    {
        ByName,
        ByUnderlyingValue,
    }

    internal interface ICustomizableEnumSerializer
    {
        ICustomizableEnumSerializer GetCopyAs(EnumSerializationMethod method);
    }

    public interface IMessagePackSingleObjectSerializer : IMessagePackSerializer
    {
        byte[] PackSingleObject(object objectTree);
        object UnpackSingleObject(byte[] buffer);
    }

    /// <summary>
    /// Extends INilImplicationHandlerParameter, so implementers expose both ItemType and Store.
    /// </summary>
    internal interface INilImplicationHandlerOnUnpackedParameter<TAction> : INilImplicationHandlerParameter
    {
        TAction Store { get; }
    }

    internal interface INilImplicationHandlerParameter
    {
        Type ItemType { get; }
    }

    public enum NilImplication
    {
        MemberDefault,
        Null,
        Prohibit,
    }

    internal enum PolymorphismSchemaChildrenType
    {
        None,
        CollectionItems,
        DictionaryKeyValues,
        TupleItems,
    }

    /// <summary>
    /// Member has no counterpart in PolymorphismSchemaChildrenType, where None holds zero instead.
    /// </summary>
    internal enum PolymorphismTarget
    {
        Member,
        CollectionItem,
        DictionaryKey,
        TupleItem,
    }

    internal enum PolymorphismType
    {
        None,
        KnownTypes,
        RuntimeType,
    }

    public enum SerializationMethod
    {
        Array,
        Map,
    }

    public enum SerializationMethodGeneratorOption
    {
        CanDump,
        CanCollect,
        Fast,
    }

    [Flags]
    public enum SerializerRegistrationOptions
    {
        None = 0,
        AllowOverride = 1,
    }
}
