/*
 * Identifies one channel on a device as a 56-byte packed block: a 48-byte device code, a device
 * type and a channel index.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DEV_CHANNEL_INDEX_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szDevCode;
        public UInt32 ulDevType;
        public UInt32 ulChannelIndex;

    }
}
