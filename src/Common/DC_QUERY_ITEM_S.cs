/*
 * Describes one decoder in a query result as a packed 288-byte block. Its fields match
 * EC_QUERY_ITEM_S in order and size, so the two have identical byte layouts.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DC_QUERY_ITEM_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szDCCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDCName;
        public UInt32 ulDCType;
        public UInt32 ulDevaddrtype;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDevAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szOrgCode;
        /// <summary>
        /// The six UInt32 status and setting fields start at offset 232, after the code, name,
        /// type, address-type, address and org code fields.
        /// </summary>
        public UInt32 ulIsOnline;
        public UInt32 ulDevExtStatus;
        public UInt32 ulIsMulticast;
        public UInt32 ulEnableAlarm;
        public UInt32 ulEncodeType;
        public UInt32 ulStandard;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szReserve;

    }
}
