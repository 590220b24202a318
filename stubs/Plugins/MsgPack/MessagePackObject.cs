// Stand-in for MsgPack-CLI's MessagePackObject: one unpacked value, kept in the smallest .NET type that holds it.
using System;
using System.Globalization;
using System.Text;

namespace MsgPack
{
    /// <summary>
    /// Holds only scalars, strings and bytes: unlike MsgPack-CLI's MessagePackObject it has no
    /// IsArray, IsMap, AsList or AsDictionary and no implicit conversion operators.
    /// </summary>
    public struct MessagePackObject
    {
        private readonly object value;

        public MessagePackObject(object value)
        {
            this.value = value;
        }

        public bool IsNil
        {
            get { return value == null; }
        }

        /// <summary>The .NET type the value is held in (byte for 0..255, sbyte for -1..-128 ...), null for nil.</summary>
        public Type UnderlyingType
        {
            get { return value == null ? null : value.GetType(); }
        }

        public bool AsBoolean()
        {
            if (value is bool)
            {
                return (bool)value;
            }
            throw NotA("Boolean");
        }

        public byte AsByte()
        {
            return (byte)AsInteger(byte.MinValue, byte.MaxValue, "Byte");
        }

        public sbyte AsSByte()
        {
            return (sbyte)AsInteger(sbyte.MinValue, sbyte.MaxValue, "SByte");
        }

        public short AsInt16()
        {
            return (short)AsInteger(short.MinValue, short.MaxValue, "Int16");
        }

        public ushort AsUInt16()
        {
            return (ushort)AsInteger(ushort.MinValue, ushort.MaxValue, "UInt16");
        }

        public int AsInt32()
        {
            return (int)AsInteger(int.MinValue, int.MaxValue, "Int32");
        }

        public uint AsUInt32()
        {
            return (uint)AsInteger(uint.MinValue, uint.MaxValue, "UInt32");
        }

        public long AsInt64()
        {
            if (value is ulong)
            {
                if ((ulong)value > long.MaxValue)
                {
                    throw NotA("Int64");
                }
                return (long)(ulong)value;
            }
            return AsInteger(long.MinValue, long.MaxValue, "Int64");
        }

        public ulong AsUInt64()
        {
            if (value is ulong)
            {
                return (ulong)value;
            }
            return (ulong)AsInteger(0, long.MaxValue, "UInt64");
        }

        public float AsSingle()
        {
            if (value is float)
            {
                return (float)value;
            }
            if (value is double)
            {
                return (float)(double)value;
            }
            if (IsInteger)
            {
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            throw NotA("Single");
        }

        public double AsDouble()
        {
            if (value is float || value is double || IsInteger)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            throw NotA("Double");
        }

        /// <summary>The text of a str value (or of bin bytes read as UTF-8); null for nil.</summary>
        public string AsString()
        {
            if (value == null || value is string)
            {
                return (string)value;
            }
            var bytes = value as byte[];
            if (bytes != null)
            {
                return Encoding.UTF8.GetString(bytes);
            }
            throw NotA("String");
        }

        public override string ToString()
        {
            if (value == null)
            {
                return "null";
            }
            var bytes = value as byte[];
            if (bytes != null)
            {
                return BitConverter.ToString(bytes);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private bool IsInteger
        {
            get
            {
                return value is byte || value is sbyte || value is short || value is ushort
                    || value is int || value is uint || value is long || value is ulong;
            }
        }

        private long AsInteger(long min, long max, string typeName)
        {
            if (!IsInteger || (value is ulong && (ulong)value > long.MaxValue))
            {
                throw NotA(typeName);
            }
            long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (number < min || number > max)
            {
                throw NotA(typeName);
            }
            return number;
        }

        private InvalidOperationException NotA(string typeName)
        {
            return new InvalidOperationException(string.Format("'{0}' is not a {1}.", ToString(), typeName));
        }
    }
}
