/*
 * Pack and unpack hooks for MsgPack types, packer compatibility flags and an unpacking mode.
 */
using System;

namespace MsgPack
{
    public interface IPackable
    {
        void PackToMessage(Packer packer, PackingOptions options);
    }

    public interface IUnpackable
    {
        void UnpackFromMessage(Unpacker unpacker);
    }

    [Flags]
    public enum PackerCompatibilityOptions
    {
        None = 0,
        PackBinaryAsRaw = 1,
        ProhibitExtendedTypeObjects = 2,
        /// <summary>
        /// Classic is 3, the union of PackBinaryAsRaw (1) and ProhibitExtendedTypeObjects (2).
        /// </summary>
        Classic = 3,
    }

    internal enum UnpackingMode
    {
        PerEntry,
        SkipSubtree,
    }
}
