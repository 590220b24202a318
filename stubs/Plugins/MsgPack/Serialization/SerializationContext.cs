// Stand-in for MsgPack-CLI's SerializationContext and SerializerRepository: registered serializers plus the built-in ones for strings, numbers and bool.
using System;
using System.Collections.Generic;

namespace MsgPack.Serialization
{
    public class SerializationContext
    {
        private readonly SerializerRepository serializers = new SerializerRepository();

        public SerializerRepository Serializers
        {
            get { return serializers; }
        }

        /// <summary>The registered serializer of T, else the built-in one; no serializer is generated.</summary>
        public MessagePackSerializer<T> GetSerializer<T>()
        {
            MessagePackSerializer<T> serializer = serializers.Get<T>();
            if (serializer != null)
            {
                return serializer;
            }
            serializer = PrimitiveSerializers.Create<T>(this);
            if (serializer == null)
            {
                // Any type but string, bool and the ten numeric types listed in
                // PrimitiveSerializers throws here, whereas MsgPack-CLI builds a serializer for
                // other types at run time and has built-in ones for types such as char, decimal
                // and DateTime.
                throw new NotSupportedException(string.Format("No serializer is registered for {0}.", typeof(T)));
            }
            serializers.Register(serializer);
            return serializer;
        }
    }

    public class SerializerRepository
    {
        private readonly Dictionary<Type, object> serializers = new Dictionary<Type, object>();

        /// <summary>Registers the serializer of T; false when T already has one.</summary>
        public bool Register<T>(MessagePackSerializer<T> serializer)
        {
            if (serializers.ContainsKey(typeof(T)))
            {
                return false;
            }
            serializers.Add(typeof(T), serializer);
            return true;
        }

        public MessagePackSerializer<T> Get<T>()
        {
            object serializer;
            serializers.TryGetValue(typeof(T), out serializer);
            return serializer as MessagePackSerializer<T>;
        }
    }

    internal static class PrimitiveSerializers
    {
        public static MessagePackSerializer<T> Create<T>(SerializationContext context)
        {
            Type type = typeof(T);
            object serializer = null;
            if (type == typeof(string))
            {
                serializer = new Primitive<string>(context, (p, v) => p.Pack(v), o => o.AsString());
            }
            else if (type == typeof(bool))
            {
                serializer = new Primitive<bool>(context, (p, v) => p.Pack(v), o => o.AsBoolean());
            }
            else if (type == typeof(byte))
            {
                serializer = new Primitive<byte>(context, (p, v) => p.Pack((ulong)v), o => o.AsByte());
            }
            else if (type == typeof(sbyte))
            {
                serializer = new Primitive<sbyte>(context, (p, v) => p.Pack((long)v), o => o.AsSByte());
            }
            else if (type == typeof(short))
            {
                serializer = new Primitive<short>(context, (p, v) => p.Pack((long)v), o => o.AsInt16());
            }
            else if (type == typeof(ushort))
            {
                serializer = new Primitive<ushort>(context, (p, v) => p.Pack((ulong)v), o => o.AsUInt16());
            }
            else if (type == typeof(int))
            {
                serializer = new Primitive<int>(context, (p, v) => p.Pack((long)v), o => o.AsInt32());
            }
            else if (type == typeof(uint))
            {
                serializer = new Primitive<uint>(context, (p, v) => p.Pack((ulong)v), o => o.AsUInt32());
            }
            else if (type == typeof(long))
            {
                serializer = new Primitive<long>(context, (p, v) => p.Pack(v), o => o.AsInt64());
            }
            else if (type == typeof(ulong))
            {
                serializer = new Primitive<ulong>(context, (p, v) => p.Pack(v), o => o.AsUInt64());
            }
            else if (type == typeof(float))
            {
                serializer = new Primitive<float>(context, (p, v) => p.Pack(v), o => o.AsSingle());
            }
            else if (type == typeof(double))
            {
                serializer = new Primitive<double>(context, (p, v) => p.Pack(v), o => o.AsDouble());
            }
            return (MessagePackSerializer<T>)serializer;
        }

        private class Primitive<T> : MessagePackSerializer<T>
        {
            private readonly Action<Packer, T> pack;
            private readonly Func<MessagePackObject, T> unpack;

            public Primitive(SerializationContext context, Action<Packer, T> pack, Func<MessagePackObject, T> unpack)
                : base(context)
            {
                this.pack = pack;
                this.unpack = unpack;
            }

            protected internal override void PackToCore(Packer packer, T objectTree)
            {
                pack(packer, objectTree);
            }

            protected internal override T UnpackFromCore(Unpacker unpacker)
            {
                return unpack(unpacker.LastReadData);
            }
        }
    }
}
