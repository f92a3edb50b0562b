/*
 * Holds login fields plus an error code and message in one packed 712-byte block: three 64-byte
 * strings, port and code as 32-bit values, and a 512-byte message. Each string keeps at most
 * SizeConst - 1 characters.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct HikLoginInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szPassword;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szServerUrl;
        public uint uServerPort;
        public int nErrCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string szErrInfo;
    }
}
