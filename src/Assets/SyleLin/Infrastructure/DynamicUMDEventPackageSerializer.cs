/*
 * Converts UMDEventPackage objects to and from MessagePack. Packing writes a 10-element array in a
 * fixed field order, and hands EventParams to UMDSerializationHelper, which writes it as a map.
 * Unpacking accepts either that array form, read by position, or a map keyed by property name,
 * read in any order with unknown names skipped. For the string and number fields, a nil or absent
 * value leaves the property as the new UMDEventPackage holds it. The per-type serializers and the
 * helper are fetched once in the constructor and shared by every pack and unpack call.
 */
using System;
using System.Collections.Generic;
using Assets.SyleLin.Engine;
using MsgPack.Serialization;

namespace Assets.SyleLin.Infrastructure
{
	/// <summary>
	///    <para>
	///       Serializer for <see cref = "Assets.SyleLin.Engine.UMDEventPackage" />.
	///    </para>
	/// </summary>
	/// <remarks>
	///    <para>
	///       This serializer was built by serializer generator.
	///    </para>
	/// </remarks>
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute( "MsgPack.Serialization.CodeDomSerializers.CodeDomSerializerBuilder", "0.6.0.0" )]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	public class DynamicUMDEventPackageSerializer : global::MsgPack.Serialization.MessagePackSerializer<global::Assets.SyleLin.Engine.UMDEventPackage>
	{
		private readonly global::MsgPack.Serialization.MessagePackSerializer<string> _serializer0;
		private readonly global::MsgPack.Serialization.MessagePackSerializer<uint> _serializer1;
		/// <summary>
		/// Used only for Sendtime, the one int field; every other numeric field goes through the
		/// uint serializer.
		/// </summary>
		private readonly global::MsgPack.Serialization.MessagePackSerializer<int> _serializer3;
		
		private readonly UMDSerializationHelper _umdSerializationHelper;

		public DynamicUMDEventPackageSerializer( global::MsgPack.Serialization.SerializationContext context ) : base( context )
		{
			this._serializer0 = context.GetSerializer<string>();
			this._serializer1 = context.GetSerializer<uint>();
			this._serializer3 = context.GetSerializer<int>();
			
			// Passing false keeps bool values inside EventParams as MessagePack booleans rather
			// than the integers 1 and 0.
			this._umdSerializationHelper = new UMDSerializationHelper(context,false);
		}

		protected internal override void PackToCore( global::MsgPack.Packer packer, global::Assets.SyleLin.Engine.UMDEventPackage objectTree )
		{
			// The header count must equal the number of values written below. Adding a property
			// means raising it and keeping the positional order in UnpackFromCore in step.
			packer.PackArrayHeader( 10 );
			this._serializer0.PackTo( packer, objectTree.AppId );
			// Checksum is nullable, and null is written as nil so that the array keeps its length
			// and the later positions stay aligned.
			if ( objectTree.Checksum != null )
			{
				this._serializer1.PackTo( packer, objectTree.Checksum.Value );
			}
			else
			{
				packer.PackNull();
			}
			this._serializer1.PackTo( packer, objectTree.DeviceHash );
			this._serializer1.PackTo( packer, objectTree.EventId );
			
			// Writes a map, or nil when EventParams is null; no log builder is passed, so nothing
			// is traced.
			_umdSerializationHelper.PackDictionary(packer, objectTree.EventParams);
			
			this._serializer0.PackTo( packer, objectTree.Platform );
			this._serializer1.PackTo( packer, objectTree.RepeatNum );
			this._serializer3.PackTo( packer, objectTree.Sendtime );
			this._serializer1.PackTo( packer, objectTree.SessionId );
			this._serializer1.PackTo( packer, objectTree.UserHash );
		}

		protected internal override global::Assets.SyleLin.Engine.UMDEventPackage UnpackFromCore( global::MsgPack.Unpacker unpacker )
		{
			var result = new global::Assets.SyleLin.Engine.UMDEventPackage();
			// Array form: values are matched purely by position, so the order below must mirror
			// PackToCore.
			if ( unpacker.IsArrayHeader )
			{
				var count = 0;
				// count is the current position, and each field is read only while count is below
				// the item count, so a shorter array leaves the trailing properties unset.
				// Example: a 3-item array fills AppId, Checksum and DeviceHash, and all later
				// reads are skipped.
				var unpackedItemCount = global::MsgPack.Serialization.UnpackHelpers.GetItemsCount( unpacker );
				var argument0 = default( string );
				if( count < unpackedItemCount )
				{
					argument0 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackStringValue( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "System.String AppId" );
				}
				// A nil string keeps whatever AppId the new object already holds instead of
				// overwriting it with null.
				if ( argument0 != null )
				{
					result.AppId = argument0;
				}

				count++;
				var argument1 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument1 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 Checksum" );
				}
				if ( argument1 != null )
				{
					result.Checksum = argument1.Value;
				}

				count++;
				argument1 = default( uint? );
				var argument2 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument2 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 DeviceHash" );
				}
				if ( argument2 != null )
				{
					result.DeviceHash = argument2.Value;
				}

				count++;
				argument2 = default( uint? );
				var argument3 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument3 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 EventId" );
				}
				if ( argument3 != null )
				{
					result.EventId = argument3.Value;
				}

				count++;
				var argument4 = default( global::System.Collections.Generic.Dictionary<object,object> );
				if( count < unpackedItemCount )
				{
					// Read moves onto the map header, which UnpackDictionary requires; if the
					// stream ends here, position 4 is reported missing.
					if ( !unpacker.Read() )
					{
						throw global::MsgPack.Serialization.SerializationExceptions.NewMissingItem( 4 );
					}
					// ReadSubtree limits reading to this map. Disposing it in finally hands
					// control back to the outer unpacker, which then reads Platform.
					var unpacker4 = unpacker.ReadSubtree();
					try
					{
						argument4 = 
							this._umdSerializationHelper.UnpackDictionary( unpacker4 );
					}
					finally
					{
						if ( unpacker4 != null )
						{
							unpacker4.Dispose();
						}
					}
				}
				if ( argument4 != null )
				{
					result.EventParams = argument4;
				}

				count++;
				var argument5 = default( string );
				if( count < unpackedItemCount )
				{
					argument5 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackStringValue( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "System.String Platform" );
				}
				if ( argument5 != null )
				{
					result.Platform = argument5;
				}

				count++;
				argument3 = default( uint? );
				var argument6 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument6 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 RepeatNum" );
				}
				if ( argument6 != null )
				{
					result.RepeatNum = argument6.Value;
				}

				count++;
				// Sendtime is read as a nullable int to match how PackToCore wrote it.
				var argument7 = default( int? );
				if( count < unpackedItemCount )
				{
					argument7 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "Int32 Sendtime" );
				}
				if ( argument7 != null )
				{
					result.Sendtime = argument7.Value;
				}

				count++;
				argument6 = default( uint? );
				var argument8 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument8 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 SessionId" );
				}
				if ( argument8 != null )
				{
					result.SessionId = argument8.Value;
				}

				count++;
				argument8 = default( uint? );
				var argument9 = default( uint? );
				if( count < unpackedItemCount )
				{
					argument9 = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 UserHash" );
				}
				if ( argument9 != null )
				{
					result.UserHash = argument9.Value;
				}

				count++;
			}
			else
			{
				// Map form: each entry is a property-name string followed by its value, and the
				// entries may come in any order.
				var unpackedItemCount = global::MsgPack.Serialization.UnpackHelpers.GetItemsCount( unpacker );
				
				for ( int i = 0; i < unpackedItemCount; i++ )
				{
					var memberName = default( string );
					var memberName_tmp = 
						global::MsgPack.Serialization.UnpackHelpers.UnpackStringValue( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "MemberName" );
					if ( memberName_tmp != null )
					{
						memberName = memberName_tmp;
					}
					else
					{
						// A nil property name is rejected with an exception rather than skipped.
						throw global::MsgPack.Serialization.SerializationExceptions.NewNullIsProhibited( "MemberName" );
					}

					// Names are compared ordinally and are case-sensitive. If a name repeats, a
					// later non-nil value overwrites the earlier one.
					if ( string.Equals( "UserHash", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 UserHash");
						if ( nullableCheck != null )
						{
							result.UserHash = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "SessionId", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 SessionId");
						if ( nullableCheck != null )
						{
							result.SessionId = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "Sendtime", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "Int32 Sendtime");
						if ( nullableCheck != null )
						{
							result.Sendtime = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "RepeatNum", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 RepeatNum");
						if ( nullableCheck != null )
						{
							result.RepeatNum = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "Platform", memberName, global::System.StringComparison.Ordinal ) )
					{
						var refCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackStringValue( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "System.String Platform");
						if ( refCheck != null )
						{
							result.Platform = refCheck;
						}
					}
					else if ( string.Equals( "EventParams", memberName, global::System.StringComparison.Ordinal ) )
					{
						var refCheck = default( global::System.Collections.Generic.Dictionary<object,object> );
						if ( !unpacker.Read() )
						{
							// In this form a missing item is reported by its entry index i, not by
							// a fixed field position.
							throw global::MsgPack.Serialization.SerializationExceptions.NewMissingItem( i );
						}
						var unpacker4 = unpacker.ReadSubtree();
						try
						{
							refCheck = 
								this._umdSerializationHelper.UnpackDictionary( unpacker4 );
						}
						finally
						{
							if ( unpacker4 != null )
							{
								unpacker4.Dispose();
							}
						}
						if ( refCheck != null )
						{
							result.EventParams = refCheck;
						}
					}
					else if ( string.Equals( "EventId", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 EventId");
						if ( nullableCheck != null )
						{
							result.EventId = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "DeviceHash", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 DeviceHash");
						if ( nullableCheck != null )
						{
							result.DeviceHash = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "Checksum", memberName, global::System.StringComparison.Ordinal ) )
					{
						var nullableCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackNullableUInt32Value( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "UInt32 Checksum");
						if ( nullableCheck != null )
						{
							result.Checksum = nullableCheck.Value;
						}
					}
					else if ( string.Equals( "AppId", memberName, global::System.StringComparison.Ordinal ) )
					{
						var refCheck = 
							global::MsgPack.Serialization.UnpackHelpers.UnpackStringValue( unpacker, typeof( global::Assets.SyleLin.Engine.UMDEventPackage ), "System.String AppId");
						if ( refCheck != null )
						{
							result.AppId = refCheck;
						}
					}
					else
					{
						// An unrecognised name skips its value so that the next loop pass reads a
						// key, not a stray value.
						unpacker.Skip();
					}
				}
			}

			return result;
		}
	}
}
