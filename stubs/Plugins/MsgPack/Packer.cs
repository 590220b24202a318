// Stand-in for MsgPack-CLI's Packer and PackingOptions: writes standard MessagePack bytes straight to a stream.
using System;
using System.IO;
using System.Text;

namespace MsgPack
{
    /// <summary>
    /// PackingOptions is empty here, unlike MsgPack-CLI's, which carries a StringEncoding, and this
    /// Packer is not IDisposable, unlike the library's.
    /// </summary>
    public class PackingOptions
    {
    }

    public class Packer
    {
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[9];

        private Packer(Stream stream)
        {
            this.stream = stream;
        }

        public static Packer Create(Stream stream)
        {
            return new Packer(stream);
        }

        public Packer PackNull()
        {
            stream.WriteByte(0xc0);
            return this;
        }

        public Packer Pack(bool value)
        {
            stream.WriteByte(value ? (byte)0xc3 : (byte)0xc2);
            return this;
        }

        public Packer Pack(long value)
        {
            if (value >= 0)
            {
                return Pack((ulong)value);
            }
            if (value >= -32)
            {
                stream.WriteByte((byte)(sbyte)value);
            }
            else if (value >= sbyte.MinValue)
            {
                WriteBigEndian(0xd0, (ulong)value, 1);
            }
            else if (value >= short.MinValue)
            {
                WriteBigEndian(0xd1, (ulong)value, 2);
            }
            else if (value >= int.MinValue)
            {
                WriteBigEndian(0xd2, (ulong)value, 4);
            }
            else
            {
                WriteBigEndian(0xd3, (ulong)value, 8);
            }
            return this;
        }

        public Packer Pack(ulong value)
        {
            if (value <= 0x7f)
            {
                stream.WriteByte((byte)value);
            }
            else if (value <= byte.MaxValue)
            {
                WriteBigEndian(0xcc, value, 1);
            }
            else if (value <= ushort.MaxValue)
            {
                WriteBigEndian(0xcd, value, 2);
            }
            else if (value <= uint.MaxValue)
            {
                WriteBigEndian(0xce, value, 4);
            }
            else
            {
                WriteBigEndian(0xcf, value, 8);
            }
            return this;
        }

        public Packer Pack(float value)
        {
            WriteBigEndian(0xca, (uint)BitConverter.SingleToInt32Bits(value), 4);
            return this;
        }

        public Packer Pack(double value)
        {
            WriteBigEndian(0xcb, (ulong)BitConverter.DoubleToInt64Bits(value), 8);
            return this;
        }

        /// <summary>Packs the text as UTF-8 (fixstr/str8/str16/str32); null packs nil.</summary>
        public Packer Pack(string value)
        {
            if (value == null)
            {
                return PackNull();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length <= 31)
            {
                stream.WriteByte((byte)(0xa0 | bytes.Length));
            }
            else if (bytes.Length <= byte.MaxValue)
            {
                WriteBigEndian(0xd9, (ulong)bytes.Length, 1);
            }
            else if (bytes.Length <= ushort.MaxValue)
            {
                WriteBigEndian(0xda, (ulong)bytes.Length, 2);
            }
            else
            {
                WriteBigEndian(0xdb, (ulong)bytes.Length, 4);
            }
            stream.Write(bytes, 0, bytes.Length);
            return this;
        }

        public Packer PackArrayHeader(int count)
        {
            return PackHeader(0x90, 0xdc, 0xdd, count);
        }

        public Packer PackMapHeader(int count)
        {
            return PackHeader(0x80, 0xde, 0xdf, count);
        }

        private Packer PackHeader(byte fixCode, byte code16, byte code32, int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (count <= 15)
            {
                stream.WriteByte((byte)(fixCode | count));
            }
            else if (count <= ushort.MaxValue)
            {
                WriteBigEndian(code16, (ulong)count, 2);
            }
            else
            {
                WriteBigEndian(code32, (ulong)count, 4);
            }
            return this;
        }

        private void WriteBigEndian(byte code, ulong value, int size)
        {
            buffer[0] = code;
            for (int i = 0; i < size; i++)
            {
                buffer[size - i] = (byte)(value >> (8 * i));
            }
            stream.Write(buffer, 0, size + 1);
        }
    }
}
