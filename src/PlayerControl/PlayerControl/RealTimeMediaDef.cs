/*
 * Native-layout records for recorded-file listings and record queries, image crop regions, paging
 * replies, login identity, and per-stream video and area settings. Names, times and codes travel
 * as fixed-width byte buffers, so callers convert them to and from strings themselves.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 录像文件信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECORD_FILE_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szFileName;
        /// <summary>
        /// Start and end times are 32-byte text buffers, not DateTime values, so no format is
        /// checked here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szStartTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szEndTime;
        public uint ulSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] szSpec;
    };
    /// <summary>
    /// 录像查询请求结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct REC_QUERY_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szCamCode;
        /// <summary>
        /// TIME_SLICE_S is embedded by value between the camera code and the flags, so its size
        /// sets the offset of uiDomainLevel and every later field.
        /// </summary>
        public TIME_SLICE_S stQueryTimeSlice;
        public uint uiDomainLevel;
        public uint uiIndistinctQuery;
        public uint uiType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] szReserve;
    };
    /// <summary>
    /// 图像抠取区域位置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RIMREG_POSITION_S
    {
        /// <summary>
        /// System.Drawing.Point marshals as two 32-bit signed ints, so the centre is signed while
        /// width and height are unsigned; the struct is 16 bytes.
        /// </summary>
        public Point oRegCenter;
        public uint ulRimRegWidth;
        public uint ulRimRegHeight;
    };
    /// <summary>
    /// 查询应答的分页信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RSP_PAGE_INFO_S
    {
        public uint ulRowNum;       /* 实际应答的查询行数 */
        public uint ulTotalRowNum;  /* 查询的结果的总行数 */
    };
    /// <summary>
    /// 客户端登录信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct USER_LOGIN_ID_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szUserCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szUserLoginCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szUserIpAddress;
    };
    /// <summary>
    /// 用户IPC对象视频参数配置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEO_STREAM_S
    {
        /// <summary>
        /// Fourteen uints make this 56 bytes; VINCHNL_BIND_CAMERA_S holds two of them inline, 112
        /// bytes.
        /// </summary>
        public uint ulStreamType;
        public uint ulStreamIndex;
        public uint ulEnabledFlag;
        public uint ulTranType;
        public uint ulEncodeFormat;
        public uint ulResolution;
        public uint ulBitRate;
        public uint ulFrameRate;
        public uint ulGopMode;
        public uint ulIFrameInterval;
        public uint ulImageQuality;
        public uint ulEncodeMode;
        public uint ulPriority;
        public uint ulSmoothValue;
    };
    /// <summary>
    /// 用户IPC对象视区域结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEO_AREA_S
    {
        /// <summary>
        /// Three uints and then a 16-byte AREA_SCOPE_S give 28 bytes per area.
        /// </summary>
        public uint ulAreaIndex;
        public uint ulEnabledFlag;
        public uint ulSensitivity;
        public AREA_SCOPE_S stAreaScope;
    };
}
