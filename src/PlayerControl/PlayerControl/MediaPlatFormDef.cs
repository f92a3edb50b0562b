/*
 * Mirrors native platform records as sequential structs: resource query results, OSD overlays,
 * physical input and output channel settings, and a server address. Bigger records embed smaller
 * ones by value. The two channel-binding records each hold an OSD_INFO_S, which holds time, name
 * and mask-area records that end in AREA_SCOPE_S corner pairs. Each field's position is its native
 * offset, so field order, types and every SizeConst must stay as declared; any change shifts all
 * later fields.
 */
using System;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 组织资源查询结果结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ORG_RES_QUERY_ITEM_S
    {
        /// <summary>
        /// ByValArray buffers are stored inside the struct, so each managed array must be allocated
        /// with exactly its SizeConst length, here 48 bytes, before marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szResCode; /* 资源编码 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szResName; /* 资源名称 */
        public uint ulResType; /* 资源类型 */
        public uint ulResSubType; /* 资源子类型 */
        public uint ulResStatus; /* 资源状态 */
        public uint ulResExtStatus; /* IPC扩展状态，当ulResType=VIDEO_CAMERA且ulResSubType=VIDEO_CAMERA_IPC时有效 */
        public uint ulResIsBeShare;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szOrgCode; /* 归属域 */
        public uint ulStreamNum; /* 支持的码流数 */
        public uint ulResIsForeign;
    };

    /// <summary>
    /// OSD信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OSD_INFO_S
    {
        public OSD_TIME_S stOSDTime;
        /// <summary>
        /// A one-element inline array: create it as new OSD_NAME_S[1] and size that element's own
        /// byte buffers too.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public OSD_NAME_S[] astOSDName;
        /// <summary>
        /// With the time record at 40 bytes and the name record at 188, the mask areas start at
        /// offset 228 and the whole record is 340 bytes.
        /// </summary>
        public OSD_MASK_AREA_S stOSDMaskArea;
    };
    /// <summary>
    /// OSD遮盖区域结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OSD_MASK_AREA_S
    {
        /// <summary>
        /// Each VIDEO_AREA_S is three uints plus a 16-byte AREA_SCOPE_S, 28 bytes, so these four
        /// slots take 112 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public VIDEO_AREA_S[] astMaskArea;
    };
    /// <summary>
    /// OSD名称配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OSD_NAME_S
    {
        public uint ulEnabledFlag;
        public uint ulOsdNameIndex;
        public uint ulOsdColor;
        public uint ulTransparence;
        public AREA_SCOPE_S stAreaScope;
        public uint ulOsdType1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szOsdString1;
        public uint ulOsdType2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szOsdString2;
        public uint ulSwitchIntval;
        /// <summary>
        /// The reserved tail completes a 188-byte record: 16 for the first four uints, 16 for the
        /// area, 68 for each type-and-text pair, 4 for the interval, and 16 here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] szReserve;
    };
    /// <summary>
    /// OSD时间配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OSD_TIME_S
    {
        public uint ulOsdTimeIndex;
        public uint ulEnableFlag;
        public uint ulOsdTimeFormat;
        public uint ulOsdDateFormat;
        public uint ulOsdColor;
        public uint ulTransparence;
        public AREA_SCOPE_S stAreaScope;
    };
    /// <summary>
    /// PhyOUT通道配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PHYOUT_CHANNEL_S
    {
        public uint ulPhyoutMode;
        public uint ulDecodeFormat;
        public uint ulAudioFormat;
        public uint ulAudioTrack;
        public uint ulAudioEnabled;
        public uint ulVolume;
        public uint ulOutputIndex;
        public uint ulMaxScreenNum;
    };
    /// <summary>
    /// 设备PhyIN通道绑定摄像机配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VINCHNL_BIND_CAMERA_S
    {
        /// <summary>
        /// These sub-records sit by value in this order, so a size change in any of them moves
        /// every later field.
        /// </summary>
        public DEV_CHANNEL_INDEX_S stECChannelIndex;
        public CAMERA_INFO_S stCameraInfo;
        public VIN_CHANNEL_S stVinChannel;
        public OSD_INFO_S stOSDInfo;
        /// <summary>
        /// The two-slot stream array below must be allocated with two elements whatever value this
        /// count holds.
        /// </summary>
        public uint ulVideoStreamNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public VIDEO_STREAM_S[] astVideoStream;
        public DETECT_AREA_S stDetectArea;
    };
    /// <summary>
    /// 设备PhyIN通道配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIN_CHANNEL_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] szVinChannelDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szMulticastAddr;
        public uint ulMulticastPort;
        public uint ulIsAutofit;
        public uint ulUseMSNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] aszMSCode;
        public uint ulEnableKeepout;
        public uint ulEnableMotionDetect;
        public uint ulEnableVideoLost;
        public uint ulSerialIndex;
        public uint ulBrightness;
        public uint ulContrast;
        public uint ulSaturation;
        public uint ulTone;
        public uint ulAudioEnabled;
        public uint ulAudioCoding;
        public uint ulAudioTrack;
        public uint ulSamplingRate;
        public uint ulAudioCodeRate;
        public uint ulIncrement;
    };
    /// <summary>
    /// 视频专网IP地址
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VOD_SEVER_IPADDR_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szServerIp;
        public UInt16 usServerPort;
        /// <summary>
        /// The 64-byte address and 2-byte port make 66 bytes; these two reserved bytes bring the
        /// struct to 68, which URL_INFO_S embeds inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] acReserved;
    };
    /// <summary>
    /// 设备PhyIN通道绑定设备用户配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VOUTCHNL_BIND_SCREEN_S
    {
        public DEV_CHANNEL_INDEX_S stDCChannelIndex;
        public SCREEN_INFO_S stScreenInfo;
        public VOUT_CHANNEL_S stVoutChannel;
        public OSD_INFO_S stOSDInfo;
        public PHYOUT_CHANNEL_S stPhyoutChannel;
    };
    /// <summary>
    /// PhyOUT通道配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VOUT_CHANNEL_S
    {
        public uint ulVoutChannelindex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] szVoutChannelDesc;
        public uint ulEnable;
        public uint ulStreamType;
        public uint ulTranType;
        public uint ulEnableJitterBuff;
    };

    /// <summary>
    /// 区域范围(左上角与右下角)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AREA_SCOPE_S
    {
        /// <summary>
        /// Two points of two uints each make 16 bytes; the coordinates are unsigned, so a negative
        /// position cannot be stored.
        /// </summary>
        public XP_POINT_S stTopLeft;
        public XP_POINT_S stBottomRight;
    };
}
