/*
 * Constants for a client-server message protocol: a header size of 10 and message type codes
 * counted from OFFSET_CS_OT, each request code followed by its acknowledgement code.
 */
using UnityEngine;

namespace ZenveTec
{
	static class	Protocol
	{
		public const ushort	HEADER_SIZE = 10;
	
	    public const ushort	OFFSET_CS_OT						= 0;
	    public const ushort	CS_OT_WELCOME_ACK					= (OFFSET_CS_OT+ 0);
	    public const ushort	CS_OT_CONNECT_REQ					= (OFFSET_CS_OT+ 1);
	    public const ushort	CS_OT_CONNECT_ACK					= (OFFSET_CS_OT+ 2);
	    public const ushort	CS_OT_GAMERECORD_REQ				= (OFFSET_CS_OT+ 3);
	    public const ushort	CS_OT_GAMERECORD_ACK				= (OFFSET_CS_OT+ 4);
	    public const ushort	CS_OT_RANKLIST_REQ					= (OFFSET_CS_OT+ 5);
	    public const ushort	CS_OT_RANKLIST_ACK					= (OFFSET_CS_OT+ 6);
	}
}
