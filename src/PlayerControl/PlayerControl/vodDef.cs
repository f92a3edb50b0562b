/*
 * Interop records and enums for playback and media handling: points, rectangles, port error
 * reports, transport protocol, parsed audio and video frames, URL and server address, picture
 * fluency, playback speed and status, and push subscription types. Structs holding an IntPtr
 * change layout with process bitness, so their offsets differ between 32-bit and 64-bit builds.
 */
using System;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [StructLayout(LayoutKind.Sequential)]
    public struct XP_POINT_S
    {
        /// <summary>
        /// These coordinates are unsigned, unlike the signed Int32 edges of XP_RECT_S, so a point
        /// cannot hold a negative value.
        /// </summary>
        public uint lX;
        public uint lY;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct XP_RECT_S
    {
        public Int32 lLeft;
        public Int32 lTop;
        public Int32 lRight;
        public Int32 lBottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct XP_RUN_INFO_EX_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szPortCode;
        public UInt32 ulErrCode;
    };

    public enum XP_PROTOCOL_E
    {
        XP_PROTOCOL_UDP = 0,
        XP_PROTOCOL_TCP = 1,
        XP_PROTOCOL_TCP_SERVER = 2
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct XP_PARSE_AUDIO_DATA_S
    {
        /// <summary>
        /// Only a pointer is held here; reading the frame means copying ulDataLen bytes from it,
        /// for example with Marshal.Copy.
        /// </summary>
        public IntPtr pucData;
        public uint ulDataLen;
        public uint ulAudioCodeFormat;
        public uint ulWaveFormat;
        /// <summary>
        /// In a 64-bit process the pointer takes 8 bytes and three uints reach offset 20, so four
        /// padding bytes put this timestamp at 24. In a 32-bit process it falls at 16 with no
        /// padding.
        /// </summary>
        public Int64 dlTimeStamp;
        public uint ulReserved1;
        public uint ulReserved2;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct XP_PARSE_VIDEO_DATA_S
    {
        public IntPtr pucData;
        public uint ulDataLen;
        public uint ulVideoFrameType;
        public uint ulVideoCodeFormat;
        public uint ulHeight;
        public uint ulWidth;
        public Int64 dlTimeStamp;
        public uint ulReserved1;
        public uint ulReserved2;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct XP_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szXpCode;
        public uint ulScreenIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szXpFirstWndCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szVoiceTalkCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szVoiceBroadcastCode;
        public uint ulSipAddrType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szSipIpAddress;
        public uint ulSipPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szServerCode;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct URL_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] szURL;
        /// <summary>
        /// The server address record is embedded by value (68 bytes), so URL_INFO_S totals 512 + 68
        /// + 64 = 644 bytes.
        /// </summary>
        public VOD_SEVER_IPADDR_S stVodSeverIP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szDecoderTag;
    };

    public enum XP_PICTURE_FLUENCY_E
    {
        XP_PICTURE_TIME_PRIORITY = 0,
        XP_PICTURE_FLUENCY_PRIORITY = 1,
        XP_PICTURE_TIME_FLUENCY_PRIORITY = 2,
        XP_PICTURE_HIGH_LOWDELAY = 3
    };

    public enum PlaySpeed
    {
        /// <summary>
        /// There is no stop or pause value: reverse speeds take 0 to 6 and forward speeds 7 to 13,
        /// with _1_FORWARD at 9.
        /// </summary>
        _16_BACKWARD,
        _8_BACKWARD,
        _4_BACKWARD,
        _2_BACKWARD,
        _1_BACKWARD,
        _HALF_BACKWARD,
        _QUARTER_BACKWARD,
        _QUARTER_FORWARD,
        _HALF_FORWARD,
        _1_FORWARD,
        _2_FORWARD,
        _4_FORWARD,
        _8_FORWARD,
        _16_FORWARD
    };

    public enum PLAYBACK_LOAD_E
    {
        MS_NEEDED = 0,
        MS_BYPASS = 1
    };

    public enum SUBSCRIBE_PUSH_TYPE_E
    {
        SUBSCRIBE_PUSH_TYPE_ALL = 0,
        SUBSCRIBE_PUSH_TYPE_ALARM = 1,
        SUBSCRIBE_PUSH_TYPE_ALARM_STATUS = 2,
        SUBSCRIBE_PUSH_TYPE_MAX = 3,
        /// <summary>
        /// This value is implicit and takes 4, one past SUBSCRIBE_PUSH_TYPE_MAX.
        /// </summary>
        SUBSCRIBE_PUSH_TYPE_INVALID
    };

    /// <summary>
    /// 回放播放状态(速度), 与 PlaySpeed 一一对应
    /// </summary>
    public enum XP_PLAY_STATUS_E
    {
        /// <summary>
        /// Kept in step with PlaySpeed: PlaySpeed._2_FORWARD and XP_PLAY_STATUS_2_FORWARD are both
        /// 10, so adding a member to only one enum breaks the cast between them.
        /// </summary>
        XP_PLAY_STATUS_16_BACKWARD = 0,
        XP_PLAY_STATUS_8_BACKWARD,
        XP_PLAY_STATUS_4_BACKWARD,
        XP_PLAY_STATUS_2_BACKWARD,
        XP_PLAY_STATUS_1_BACKWARD,
        XP_PLAY_STATUS_HALF_BACKWARD,
        XP_PLAY_STATUS_QUARTER_BACKWARD,
        XP_PLAY_STATUS_QUARTER_FORWARD,
        XP_PLAY_STATUS_HALF_FORWARD,
        XP_PLAY_STATUS_1_FORWARD,
        XP_PLAY_STATUS_2_FORWARD,
        XP_PLAY_STATUS_4_FORWARD,
        XP_PLAY_STATUS_8_FORWARD,
        XP_PLAY_STATUS_16_FORWARD
    };

    /// <summary>
    /// 解码后的图像数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct XP_PICTURE_DATA_S
    {
        public IntPtr pucData;
        public uint ulDataLen;
        public uint ulPictureFormat;
        public uint ulHeight;
        public uint ulWidth;
        /// <summary>
        /// A pointer and four uints take 24 bytes in a 64-bit process, already aligned for this
        /// Int64. In a 32-bit process they take 20, so four padding bytes put the render time at
        /// 24.
        /// </summary>
        public Int64 dlRenderTime;
    };
}
