/*
 * Describes one camera query result as a fixed 308-byte packed block. The embedded 56-byte device
 * channel index comes first, followed by camera code, name, type, PTZ and multicast settings and a
 * reserve buffer.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// The nested DEV_CHANNEL_INDEX_S is laid out inline, so szCamCode starts at offset 56, and any
    /// size change in that struct shifts every later field.
    /// </summary>
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CAM_AND_CHANNEL_QUERY_ITEM_S
    {
        /* ECXXXX和DCXXXX的设备编码、ECID */
        public DEV_CHANNEL_INDEX_S stECChannelIndex;
        /* 摄像机编码 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szCamCode;
        /* 摄像机名称 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szCamName;
        /* 摄像头类型 */
        public UInt32 ulCamType;
        /* 摄像头PTZ控制协议类型 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szPtzProtocol;
        /* 摄像头PTZ控制地址编码 */
        public UInt32 ulPtzAddrCode;
        /* 摄像头的组播地址 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szMulticastAddr;
        /* 摄像头的组播端口号 */
        public UInt32 ulMulticastPort;
        /* 保留符 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szReserve;

    }
}
