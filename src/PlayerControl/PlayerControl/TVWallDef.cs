/*
 * Native-layout records for TV-wall play windows, screen details, screen-and-channel query results
 * and split-screen windows. Every text field is an inline byte buffer of fixed width, so each
 * array must be allocated at exactly its SizeConst before marshaling. A record's size is the sum
 * of its fields: SCREEN_INFO_S, for example, is 48 + 64 + 384 + 64 + 32 = 592 bytes.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 窗口信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PLAY_WND_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szPlayWndCode;
    };
    /// <summary>
    /// 数字岗屏幕的信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCREEN_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szScreenCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szScreenName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] szDevDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szDCIPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szReserve;
    };
    /// <summary>
    /// 组织树形查询结果结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCR_AND_CHANNEL_QUERY_ITEM_S
    {
        /// <summary>
        /// The channel index is embedded first, so the screen code's offset equals that record's
        /// size.
        /// </summary>
        public DEV_CHANNEL_INDEX_S stDCChannelIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szScrCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szScrName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szReserve;
    };
    /// <summary>
    /// 分割屏窗口信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SPLIT_SCR_INFO_S
    {
        public uint ulSplitScrMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szSplitScrCode;
        /// <summary>
        /// A four-byte flag between the 48-byte code and the 128 reserved bytes.
        /// </summary>
        public uint bSwitchStream;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] szReserve;
    };
}
