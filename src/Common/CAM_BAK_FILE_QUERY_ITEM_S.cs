/*
 * Describes one backup file returned by a query, packed without padding. The block holds
 * identifying codes and names, the file path and creation time, an embedded TIME_SLICE_S, then
 * capacity, type, format, status, lock and case description fields.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CAM_BAK_FILE_QUERY_ITEM_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szBakFileCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szBMCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szBMName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szCamCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szCamName;
        public UInt32 ulCameraType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] szBakFilePath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] szFileCreateTime;
        /// <summary>
        /// The embedded TIME_SLICE_S starts at offset 564: 272 bytes of codes and names, 4 for the
        /// type, 256 for the path and 32 for the time. The 196 bytes after it shift with its size.
        /// </summary>
        public TIME_SLICE_S stBakTime;
        public UInt32 ulFileCapacity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szBakResCode;
        public UInt32 ulFileType;
        public UInt32 ulFileFormat;
        public UInt32 ulFileStatus;
        public UInt32 ulLockFlag;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public Byte[] szCaseDesc;
    }
}
