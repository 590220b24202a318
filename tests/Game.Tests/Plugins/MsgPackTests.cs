using System.IO;
using MsgPack;
using MsgPack.Serialization;
using Xunit;

namespace Game.Tests.Plugins
{
    public class MsgPackTests
    {
        [Fact]
        public void AMapPacksToTheStandardTypeCodesAndUnpacksBack()
        {
            var context = new SerializationContext();
            var stream = new MemoryStream();
            Packer packer = Packer.Create(stream);
            packer.PackMapHeader(5);
            context.GetSerializer<string>().PackTo(packer, "n");
            context.GetSerializer<int>().PackTo(packer, -200);
            context.GetSerializer<string>().PackTo(packer, "u");
            context.GetSerializer<uint>().PackTo(packer, 70000u);
            context.GetSerializer<string>().PackTo(packer, "s");
            context.GetSerializer<string>().PackTo(packer, new string('x', 40));
            context.GetSerializer<string>().PackTo(packer, "d");
            context.GetSerializer<double>().PackTo(packer, 1.5);
            context.GetSerializer<string>().PackTo(packer, "a");
            packer.PackArrayHeader(3);
            context.GetSerializer<bool>().PackTo(packer, true);
            packer.PackNull();
            context.GetSerializer<byte>().PackTo(packer, (byte)7);

            byte[] bytes = stream.ToArray();
            Assert.Equal(0x85, bytes[0]);
            Assert.Equal(new byte[] { 0xa1, (byte)'n', 0xd1, 0xff, 0x38 }, Slice(bytes, 1, 5));
            Assert.Equal(new byte[] { 0xa1, (byte)'u', 0xce, 0x00, 0x01, 0x11, 0x70 }, Slice(bytes, 6, 7));
            Assert.Equal(new byte[] { 0xa1, (byte)'s', 0xd9, 40 }, Slice(bytes, 13, 4));
            Assert.Equal(new byte[] { 0xa1, (byte)'d', 0xcb, 0x3f, 0xf8, 0, 0, 0, 0, 0, 0 }, Slice(bytes, 57, 11));
            Assert.Equal(new byte[] { 0xa1, (byte)'a', 0x93, 0xc3, 0xc0, 0x07 }, Slice(bytes, 68, 6));
            Assert.Equal(74, bytes.Length);

            Unpacker unpacker = Unpacker.Create(new MemoryStream(bytes));
            Assert.True(unpacker.Read());
            Assert.True(unpacker.IsMapHeader);
            Assert.Equal(5, UnpackHelpers.GetItemsCount(unpacker));
            Unpacker map = unpacker.ReadSubtree();
            Assert.True(map.Read());
            Assert.Equal("n", map.LastReadData.AsString());
            Assert.True(map.Read());
            Assert.Equal(typeof(short), map.LastReadData.UnderlyingType);
            Assert.Equal(-200, map.LastReadData.AsInt32());
            Assert.Equal("u", UnpackHelpers.UnpackStringValue(map, typeof(MsgPackTests), "key"));
            Assert.Equal(70000u, UnpackHelpers.UnpackNullableUInt32Value(map, typeof(MsgPackTests), "u"));
            map.Dispose();
            Assert.False(unpacker.Read());
        }

        [Fact]
        public void UnpackedValuesKeepTheirTypes()
        {
            var stream = new MemoryStream();
            Packer packer = Packer.Create(stream);
            packer.PackArrayHeader(4);
            packer.Pack("key");
            packer.Pack(70000L);
            packer.Pack(2.5f);
            packer.PackNull();

            Unpacker unpacker = Unpacker.Create(new MemoryStream(stream.ToArray()));
            Assert.True(unpacker.Read());
            Assert.True(unpacker.IsArrayHeader);
            Assert.Equal("key", UnpackHelpers.UnpackStringValue(unpacker, typeof(MsgPackTests), "key"));
            Assert.Equal(70000, UnpackHelpers.UnpackNullableInt32Value(unpacker, typeof(MsgPackTests), "n"));
            Assert.True(unpacker.Read());
            Assert.Equal(typeof(float), unpacker.LastReadData.UnderlyingType);
            Assert.Equal(2.5f, unpacker.LastReadData.AsSingle());
            Assert.Null(UnpackHelpers.UnpackStringValue(unpacker, typeof(MsgPackTests), "nil"));
            Assert.False(unpacker.Read());
        }

        private static byte[] Slice(byte[] bytes, int start, int length)
        {
            var slice = new byte[length];
            System.Array.Copy(bytes, start, slice, 0, length);
            return slice;
        }
    }
}
