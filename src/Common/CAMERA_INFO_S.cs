/*
 * Carries one camera's settings as a fixed 1144-byte packed native block. It mixes byte buffers
 * for code, name, descriptions, PTZ protocol, coordinates and encoder details with 32-bit numeric
 * settings.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CAMERA_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szCameraCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szCameraName;
        public UInt32 ulCameraType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public Byte[] szCameraDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szPtzProtocol;
        public UInt32 ulPtzAddrCode;
        public UInt32 ulPtzTranslateMode;
        /// <summary>
        /// Longitude and latitude are 32-byte buffers rather than numeric fields, so any numeric
        /// use must convert the bytes first.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szLongitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szLatitude;
        public UInt32 ulGuardPosition;
        public UInt32 ulAutoGuard;
        /// <summary>
        /// This second 384-byte description buffer begins at offset 612, after the first
        /// description and the PTZ, coordinate and guard fields.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public Byte[] szDevDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szECCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szECIPAddr;
        public UInt32 ulChannelIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szReserve;
    }
}
