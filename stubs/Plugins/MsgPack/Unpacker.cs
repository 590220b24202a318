// Stand-in for MsgPack-CLI's Unpacker: reads standard MessagePack bytes entry by entry from a stream, with subtree readers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MsgPack
{
    public class Unpacker : IDisposable
    {
        private readonly Stream stream;
        private readonly Unpacker parent;
        // Entries still to read at each open collection level of a subtree; unused by the root reader.
        private readonly Stack<long> pending = new Stack<long>();

        private Unpacker(Stream stream, Unpacker parent)
        {
            this.stream = stream;
            this.parent = parent;
        }

        public static Unpacker Create(Stream stream)
        {
            return new Unpacker(stream, null);
        }

        /// <summary>The value last read; for an array or map header, its item count.</summary>
        public MessagePackObject LastReadData { get; private set; }

        public bool IsArrayHeader { get; private set; }

        public bool IsMapHeader { get; private set; }

        /// <summary>The count of the array or map whose header was last read.</summary>
        public long ItemsCount
        {
            get
            {
                if (!IsArrayHeader && !IsMapHeader)
                {
                    throw new InvalidOperationException("The unpacker is not at an array or map header.");
                }
                return LastReadData.AsInt64();
            }
        }

        /// <summary>Reads the next entry: a value, or an array/map header; false at the end of the data.</summary>
        public bool Read()
        {
            if (parent == null)
            {
                return ReadEntry();
            }
            if (pending.Count == 0 || !parent.Read())
            {
                return false;
            }
            LastReadData = parent.LastReadData;
            IsArrayHeader = parent.IsArrayHeader;
            IsMapHeader = parent.IsMapHeader;
            pending.Push(pending.Pop() - 1);
            OpenCollection();
            return true;
        }

        /// <summary>A reader of the array or map whose header was just read; disposing it skips what it left unread.</summary>
        public Unpacker ReadSubtree()
        {
            if (!IsArrayHeader && !IsMapHeader)
            {
                throw new InvalidOperationException("The unpacker is not at an array or map header.");
            }
            var subtree = new Unpacker(stream, this);
            subtree.LastReadData = LastReadData;
            subtree.IsArrayHeader = IsArrayHeader;
            subtree.IsMapHeader = IsMapHeader;
            subtree.OpenCollection();
            return subtree;
        }

        /// <summary>Skips the next entry with everything inside it.</summary>
        public void Skip()
        {
            if (!Read())
            {
                return;
            }
            long left = EntriesInside();
            while (left > 0 && Read())
            {
                left = left - 1 + EntriesInside();
            }
        }

        /// <summary>
        /// Only a subtree reader does anything here, reading out the rest of its collection;
        /// disposing the root reader leaves the stream open, whereas a reader from MsgPack-CLI's
        /// Create(Stream) closes it.
        /// </summary>
        public void Dispose()
        {
            if (parent != null)
            {
                while (Read())
                {
                }
            }
        }

        private long EntriesInside()
        {
            if (IsArrayHeader)
            {
                return ItemsCount;
            }
            return IsMapHeader ? ItemsCount * 2 : 0;
        }

        private void OpenCollection()
        {
            long inside = EntriesInside();
            if (inside > 0)
            {
                pending.Push(inside);
            }
            while (pending.Count > 0 && pending.Peek() == 0)
            {
                pending.Pop();
            }
        }

        private bool ReadEntry()
        {
            int code = stream.ReadByte();
            if (code < 0)
            {
                return false;
            }
            IsArrayHeader = false;
            IsMapHeader = false;
            object value;
            if (code <= 0x7f)
            {
                value = (byte)code;
            }
            else if (code <= 0x8f)
            {
                value = Header(false, (uint)(code & 0x0f));
            }
            else if (code <= 0x9f)
            {
                value = Header(true, (uint)(code & 0x0f));
            }
            else if (code <= 0xbf)
            {
                value = Encoding.UTF8.GetString(ReadBytes(code & 0x1f));
            }
            else if (code >= 0xe0)
            {
                value = (sbyte)code;
            }
            else
            {
                switch (code)
                {
                    case 0xc0: value = null; break;
                    case 0xc2: value = false; break;
                    case 0xc3: value = true; break;
                    case 0xc4: value = ReadBytes((int)ReadBigEndian(1)); break;
                    case 0xc5: value = ReadBytes((int)ReadBigEndian(2)); break;
                    case 0xc6: value = ReadBytes((int)ReadBigEndian(4)); break;
                    case 0xca: value = BitConverter.Int32BitsToSingle((int)(uint)ReadBigEndian(4)); break;
                    case 0xcb: value = BitConverter.Int64BitsToDouble((long)ReadBigEndian(8)); break;
                    case 0xcc: value = (byte)ReadBigEndian(1); break;
                    case 0xcd: value = (ushort)ReadBigEndian(2); break;
                    case 0xce: value = (uint)ReadBigEndian(4); break;
                    case 0xcf: value = ReadBigEndian(8); break;
                    case 0xd0: value = (sbyte)(byte)ReadBigEndian(1); break;
                    case 0xd1: value = (short)(ushort)ReadBigEndian(2); break;
                    case 0xd2: value = (int)(uint)ReadBigEndian(4); break;
                    case 0xd3: value = (long)ReadBigEndian(8); break;
                    case 0xd9: value = Encoding.UTF8.GetString(ReadBytes((int)ReadBigEndian(1))); break;
                    case 0xda: value = Encoding.UTF8.GetString(ReadBytes((int)ReadBigEndian(2))); break;
                    case 0xdb: value = Encoding.UTF8.GetString(ReadBytes((int)ReadBigEndian(4))); break;
                    case 0xdc: value = Header(true, (uint)ReadBigEndian(2)); break;
                    case 0xdd: value = Header(true, (uint)ReadBigEndian(4)); break;
                    case 0xde: value = Header(false, (uint)ReadBigEndian(2)); break;
                    case 0xdf: value = Header(false, (uint)ReadBigEndian(4)); break;
                    // Extension types (0xc7 to 0xc9 and 0xd4 to 0xd8) throw here, though
                    // MsgPack-CLI reads them as extended-type objects; 0xc1, which the format
                    // never uses, throws as well.
                    default:
                        throw new InvalidDataException(string.Format("Unsupported MessagePack type code 0x{0:x2}.", code));
                }
            }
            LastReadData = new MessagePackObject(value);
            return true;
        }

        private object Header(bool isArray, uint count)
        {
            IsArrayHeader = isArray;
            IsMapHeader = !isArray;
            return count;
        }

        private ulong ReadBigEndian(int size)
        {
            byte[] bytes = ReadBytes(size);
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | bytes[i];
            }
            return value;
        }

        private byte[] ReadBytes(int count)
        {
            var bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException("The MessagePack data ends inside an entry.");
                }
                read += n;
            }
            return bytes;
        }
    }
}
