/*
 * Converts service state, quality, protocol version and description to and from a byte array:
 * three Int32 values in BitConverter's machine byte order, then the description as UTF-8.
 */
using System;
using System.Text;

namespace QuavoZa.Communication.Net
{
	public static class ServiceStatePacking
	{
		public static void Pack( out byte[ ] data , ServiceStateEnum selectState , int selectQuality, int selectProtocolVersion, string selectDescription )
		{
			if( selectDescription == null ) selectDescription = string.Empty;
			byte[ ] descriptionBytes	= Encoding.UTF8.GetBytes( selectDescription );
			// E.g. description "OK" gives 12 + 2 = 14 bytes; null is packed as empty text, giving
			// exactly 12.
			data						= new byte[ 3 * sizeof( int ) + descriptionBytes.Length ];
			Buffer.BlockCopy( BitConverter.GetBytes( ( int ) selectState )	, 0 , data , 0				, sizeof( int ) );
			Buffer.BlockCopy( BitConverter.GetBytes( selectQuality )		, 0 , data , sizeof( int )	, sizeof( int ) );
			Buffer.BlockCopy( BitConverter.GetBytes( selectProtocolVersion ), 0 , data , 2*sizeof( int )	, sizeof( int ) );
			if( descriptionBytes.Length != 0 )
			Buffer.BlockCopy( descriptionBytes				, 0 , data , 3 * sizeof( int ) , descriptionBytes.Length );
		}

		public static void Unpack( byte[ ] data , out ServiceStateEnum state , out int quality , out int selectProtocolVersion, out string description )
		{
			state					= ( ServiceStateEnum ) BitConverter.ToInt32( data , 0 * sizeof( int ) );
			quality					= BitConverter.ToInt32( data , 1 * sizeof( int ) );
			selectProtocolVersion	= BitConverter.ToInt32( data , 2 * sizeof( int ) );
			// Everything after byte 12 is the description, so empty text round-trips; data shorter
			// than 12 bytes makes BitConverter throw.
			description				= Encoding.UTF8.GetString( data, 3 * sizeof( int ) , data.Length - 3 * sizeof( int ) );
		}
	}
}
