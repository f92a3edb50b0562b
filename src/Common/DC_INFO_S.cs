/*
 * Carries a decoder's full configuration as a packed 816-byte native block. It holds code and name
 * buffers, channel, multicast, temperature, alarm and time settings, password, description and IP
 * buffers, online state and a 96-byte reserve.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DC_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szDCCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDCName;
        public UInt32 ulDCType;
        public UInt32 ulChannum;
        public UInt32 ulIsMulticast;
        /// <summary>
        /// The temperature limits and lTimeZone are signed Int32, so negative values pass through,
        /// unlike the neighbouring UInt32 fields.
        /// </summary>
        public Int32 lTemperatureMax;
        public Int32 lTemperatureMin;
        public UInt32 ulEnableAlarm;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szOrgCode;
        public UInt32 ulTimeSyncMode;
        public Int32 lTimeZone;
        public UInt32 ulLanguage;
        /// <summary>
        /// ulStandard comes before ulEncodeSet here, the reverse of EC_INFO_S, so copying between
        /// the two by position would swap these values.
        /// </summary>
        public UInt32 ulStandard;
        public UInt32 ulEncodeSet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDevPasswd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public Byte[] szDevDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDCIPAddr;
        public UInt32 ulIsDCOnline;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
        public Byte[] szReserve;
    }
}
