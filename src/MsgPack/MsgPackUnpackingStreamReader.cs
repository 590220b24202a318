/*
 * Helper types for MessagePack unpacking: a value paired with the number of bytes consumed to read
 * it, and a StreamReader base that also records a byte length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MsgPack {
	public struct UnpackingResult<T> : IEquatable<UnpackingResult<T>> {
		private readonly int _readCount;
		private readonly T _value;

		internal UnpackingResult( T value, int readCount ) {
			this._value = value;
			this._readCount = readCount;
		}

		public int ReadCount { get { return this._readCount; } }
		public T Value { get { return this._value; } }

		public override bool Equals( object obj ) {
			if ( ( obj is UnpackingResult<T> ) == false ) {
				return false;
			}

			return Equals( ( UnpackingResult<T> ) obj );
		}

		public bool Equals( UnpackingResult<T> other ) {
			// Two results are equal only when both the byte count and the value match, with the
			// value compared by the default comparer for T.
			return ( this._readCount == other._readCount ) && ( EqualityComparer<T>.Default.Equals( this._value, other._value ) );
		}

		public override int GetHashCode() {
			return this._readCount.GetHashCode() ^ ( this._value == null ? 0 : this._value.GetHashCode() );
		}

		public override string ToString() {
			// A value of 42 read from 1 byte formats as "42(1 bytes)".
			return String.Format( System.Globalization.CultureInfo.CurrentCulture, "{0}({1} bytes)", this._value, this._readCount );
		}

		public static bool operator ==( UnpackingResult<T> left, UnpackingResult<T> right ) {
			return left.Equals( right );
		}

		public static bool operator !=( UnpackingResult<T> left, UnpackingResult<T> right ) {
			return !left.Equals( right );
		}
	}

	public abstract class UnpackingStreamReader : StreamReader {
		private readonly long _byteLength;

		internal UnpackingStreamReader( Stream stream, Encoding encoding, long byteLength )
			: base( stream, encoding, detectEncodingFromByteOrderMarks: true ) {
			this._byteLength = byteLength;
		}

		public long ByteLength { get { return this._byteLength; } }
	}
}
