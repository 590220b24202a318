// Stand-in for MsgPack-CLI's IMessagePackSerializer, MessagePackSerializer<T> and MessagePackSerializer.Get: the base the generated serializers override.
using System.IO;

namespace MsgPack.Serialization
{
    /// <summary>
    /// A null packer or unpacker is not checked here, unlike MsgPack-CLI, which throws
    /// ArgumentNullException.
    /// </summary>
    public interface IMessagePackSerializer
    {
        void PackTo(Packer packer, object objectTree);
        object UnpackFrom(Unpacker unpacker);
    }

    public abstract class MessagePackSerializer<T> : IMessagePackSerializer
    {
        /// <summary>
        /// The context is dropped here, where MsgPack-CLI keeps it as OwnerContext.
        /// </summary>
        protected MessagePackSerializer(SerializationContext ownerContext)
        {
        }

        /// <summary>Packs the value; a null reference packs nil.</summary>
        public void PackTo(Packer packer, T objectTree)
        {
            if (objectTree == null)
            {
                packer.PackNull();
                return;
            }
            PackToCore(packer, objectTree);
        }

        /// <summary>Unpacks the value at the entry last read; nil gives the default value.</summary>
        public T UnpackFrom(Unpacker unpacker)
        {
            if (unpacker.LastReadData.IsNil)
            {
                return default(T);
            }
            return UnpackFromCore(unpacker);
        }

        public void Pack(Stream stream, T objectTree)
        {
            PackTo(Packer.Create(stream), objectTree);
        }

        public T Unpack(Stream stream)
        {
            Unpacker unpacker = Unpacker.Create(stream);
            if (!unpacker.Read())
            {
                throw SerializationExceptions.NewUnexpectedEndOfStream();
            }
            return UnpackFrom(unpacker);
        }

        protected internal abstract void PackToCore(Packer packer, T objectTree);

        protected internal abstract T UnpackFromCore(Unpacker unpacker);

        void IMessagePackSerializer.PackTo(Packer packer, object objectTree)
        {
            PackTo(packer, (T)objectTree);
        }

        object IMessagePackSerializer.UnpackFrom(Unpacker unpacker)
        {
            return UnpackFrom(unpacker);
        }
    }

    public static class MessagePackSerializer
    {
        public static MessagePackSerializer<T> Get<T>(SerializationContext context)
        {
            return context.GetSerializer<T>();
        }
    }
}
