/*
 * Packs loosely typed values, chiefly Dictionary<object,object> event parameters, into MessagePack
 * and reads such maps back. PackObject picks a serializer by the value's exact runtime type,
 * recurses into arrays, writes nil for null and falls back to ToString for other types, optionally
 * appending a readable trace to a StringBuilder. UnpackDictionary reverses a map, reading each key
 * as a string and turning each value into a boxed primitive, string, null or object[] through
 * GetDictionaryValue and ReadArray, which call each other for nested arrays. All serializers are
 * fetched once from the SerializationContext in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MsgPack;
using MsgPack.Serialization;

namespace Assets.SyleLin.Infrastructure
{
	public class UMDSerializationHelper
	{

		//используется для паковки eventParams
		public readonly MessagePackSerializer<string> StringSerializer;
		private readonly MessagePackSerializer<byte> _byteSerializer;
		private readonly MessagePackSerializer<sbyte> _sbyteSerializer;
		private readonly MessagePackSerializer<short> _shortSerializer;
		private readonly MessagePackSerializer<ushort> _ushortSerializer;
		private readonly MessagePackSerializer<int> _intSerializer;
		private readonly MessagePackSerializer<uint> _uintSerializer;
		private readonly MessagePackSerializer<long> _longSerializer;
		private readonly MessagePackSerializer<ulong> _ulongSerializer;
		private readonly MessagePackSerializer<float> _floatSerializer;
		private readonly MessagePackSerializer<double> _doubleSerializer;
		/// <summary>
		/// When true, bools are packed as the int 1 or 0 instead of MessagePack booleans, so
		/// GetDictionaryValue reads them back as numbers, not bools.
		/// </summary>
		private readonly bool _convertBoolToInt;
		private readonly MessagePackSerializer<bool> _boolSerializer;

		public UMDSerializationHelper(SerializationContext context,bool convertBoolToInt)
		{
			StringSerializer = context.GetSerializer<string>();
			_byteSerializer = context.GetSerializer<byte>();
			_sbyteSerializer = context.GetSerializer<sbyte>();
			_shortSerializer = context.GetSerializer<short>();
			_ushortSerializer = context.GetSerializer<ushort>();
			_intSerializer = context.GetSerializer<int>();
			_uintSerializer = context.GetSerializer<uint>();
			_longSerializer = context.GetSerializer<long>();
			_ulongSerializer = context.GetSerializer<ulong>();
			_floatSerializer = context.GetSerializer<float>();
			_doubleSerializer = context.GetSerializer<double>();
			_boolSerializer = context.GetSerializer<bool>();
			_convertBoolToInt = convertBoolToInt;
		}

		/// <summary>
		/// Writes an array header with the element count, then each element through PackObject, so
		/// nested arrays recurse. A null array writes nothing at all.
		/// </summary>
		public void PackArray(MsgPack.Packer packer, Array arr,StringBuilder sbLog)
		{
			if (arr == null)
				return;

			packer.PackArrayHeader(arr.Length);

			foreach (var o in arr)
			{
				PackObject(packer, o, sbLog);
			}
		}

		/// <summary>
		/// Each branch tests the exact boxed type, so a boxed byte goes through the byte serializer
		/// rather than being widened to int.
		/// </summary>
		public void PackObject(MsgPack.Packer packer, object obj,StringBuilder sbLog)
		{
			if (obj == null)
			{
				packer.PackNull();
				sbLog?.Append("NULL");
				return;
			}

			if (obj is Array)
			{
				sbLog?.Append("Array:\r\n");
				PackArray(packer, obj as Array, sbLog);
				return;
			}

			//remove boxing
			if (obj is byte)
			{
				var v = (byte)obj;
				_byteSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(byte){0}", v);
				return;
			}

			if (obj is sbyte)
			{
				var v = (sbyte)obj;
				_sbyteSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(sbyte){0}", v);
				return;
			}

			if (obj is short)
			{
				var v = (short)obj;
				_shortSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(short){0}", v);
				return;
			}

			if (obj is ushort)
			{
				var v = (ushort)obj;
				_ushortSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(ushort){0}", v);
				return;
			}

			if (obj is int)
			{
				var v = (int) obj;
				_intSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(int){0}", v);
				return;
			}

			if (obj is uint)
			{
				var v = (uint)obj;
				_uintSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(uint){0}", v);
				return;
			}

			if (obj is long)
			{
				var v = (long) obj;
				_longSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(long){0}", v);
				return;
			}

			if (obj is ulong)
			{
				var v = (ulong)obj;
				_ulongSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(ulong){0}", v);
				return;
			}

			if (obj is float)
			{
				var v = (float) obj;
				_floatSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(float){0}", v);
				return;
			}

			if (obj is double)
			{
				var v = (double) obj;
				_doubleSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(double){0}", v);
				return;
			}

			if (obj is string)
			{
				var v = (string) obj;
				StringSerializer.PackTo(packer, v);
				sbLog?.AppendFormat("(string){0}", v);
				return;
			}

			if (obj is bool)
			{
				if (_convertBoolToInt)
				{
					var v = (bool)obj ? 1 : 0;
					_intSerializer.PackTo(packer, v);
					sbLog?.AppendFormat("(bool){0}", v);
					return;
				}
				else
				{
					var v = (bool)obj;
					_boolSerializer.PackTo(packer, v);
					sbLog?.AppendFormat("(bool){0}", v);
					return;
				}
			}

			// Any type not matched above, for example an enum or DateTime, is sent as its ToString
			// text and therefore comes back from UnpackDictionary as a string.
			var s = obj.ToString();
			StringSerializer.PackTo(packer, s);
			sbLog?.AppendFormat("(string){0}", s);
		}

		public void PackDictionary(MsgPack.Packer packer,Dictionary<object,object> dict,StringBuilder sbLog=null)
		{
			if (dict == null)
			{
				packer.PackNull();
				return;
			}

			// The header promises dict.Count entries, and the loop writes exactly that many
			// key/value pairs.
			packer.PackMapHeader(dict.Count);
			foreach (var kvp in dict)
			{
				// The key is logged here as text and then packed with no log builder, so it
				// appears only once in the trace.
				sbLog?.AppendFormat("  {0} - ",kvp.Key);
				PackObject(packer, kvp.Key, null);
				PackObject(packer, kvp.Value, sbLog);
				sbLog?.Append("\r\n");
			}
		}

		//методы восстановления словаря
		public Dictionary<object,object> UnpackDictionary(Unpacker unpacker)
		{
			var dict = new Dictionary<object, object>();

			// The unpacker must already sit on the map header; the event serializer ensures this
			// by calling Read before ReadSubtree.
			if (!unpacker.IsMapHeader)
			{
				throw SerializationExceptions.NewIsNotMapHeader();
			}

			var unpackedItemCount = MsgPack.Serialization.UnpackHelpers.GetItemsCount(unpacker);
			for (var i = 0; i < unpackedItemCount; i++)
			{
				//ключ замаплен как строка
				if (!unpacker.Read())
				{
					throw SerializationExceptions.NewUnexpectedEndOfStream();
				}

				// Every key is read as a string, so the returned dictionary's keys are strings
				// even though its type allows any object.
				var key = unpacker.LastReadData.AsString();

				//считываем значение
				if (!unpacker.Read())
				{
					throw SerializationExceptions.NewUnexpectedEndOfStream();
				}
				
				var lastReadData = unpacker.LastReadData;
				var val = GetDictionaryValue(unpacker, lastReadData);

				// Add throws on a repeated key, so a map with duplicate keys fails the whole read.
				dict.Add(key,val);
			}

			return dict;
		}

		private static object GetDictionaryValue(Unpacker unpacker, MessagePackObject lastReadData)
		{
			// Nil and array headers are handled before the scalar checks, so an array becomes
			// object[] instead of being matched as a scalar.
			if (lastReadData.IsNil)
				return null;

			if (unpacker.IsArrayHeader)
			{
				return ReadArray(unpacker);
			}

			if (lastReadData.UnderlyingType == typeof (Boolean))
				return lastReadData.AsBoolean();

			if (lastReadData.UnderlyingType == typeof(byte))
				return lastReadData.AsByte();

			if (lastReadData.UnderlyingType == typeof(sbyte))
				return lastReadData.AsSByte();

			if (lastReadData.UnderlyingType == typeof(short))
				return lastReadData.AsInt16();

			if (lastReadData.UnderlyingType == typeof(int))
				return lastReadData.AsInt32();

			if (lastReadData.UnderlyingType == typeof(Int64))
				return lastReadData.AsInt64();

			if (lastReadData.UnderlyingType == typeof(ushort))
				return lastReadData.AsUInt16();

			if (lastReadData.UnderlyingType == typeof(uint))
				return lastReadData.AsUInt32();

			if (lastReadData.UnderlyingType == typeof(UInt64))
				return lastReadData.AsUInt64();

			if (lastReadData.UnderlyingType == typeof(Single))
				return lastReadData.AsSingle();

			if (lastReadData.UnderlyingType == typeof(Double))
				return lastReadData.AsDouble();

			if (lastReadData.UnderlyingType == typeof(String))
				return lastReadData.AsString();

			// Any other underlying type falls back to its ToString text.
			return lastReadData.ToString();
		}

		private static Array ReadArray(Unpacker unpacker)
		{
			if (unpacker.IsMapHeader)
				throw new Exception("Array is MapHeader");

			var unpackedItemCount = MsgPack.Serialization.UnpackHelpers.GetItemsCount(unpacker);
			// Elements are read in turn from the same unpacker, and a nested array consumes its
			// own elements before this loop continues. Example: [1,[2,3]] yields object[] {1,
			// object[] {2,3}}.
			var objects = new object[unpackedItemCount];
			for (var i = 0; i < unpackedItemCount; i++)
			{
				//считываем значение
				if (!unpacker.Read())
				{
					throw SerializationExceptions.NewUnexpectedEndOfStream();
				}

				var lastReadData = unpacker.LastReadData;
				var val = GetDictionaryValue(unpacker, lastReadData);

				objects[i] = val;
			}
			return objects;
		}
	}
}
