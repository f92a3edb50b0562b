/*
 * Packs three 256-byte string buffers and one 2048-byte string buffer into 2816 bytes. Longer
 * strings are cut to 255 or 2047 characters, because ByValTStr reserves one byte for the
 * terminating null.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DOWNLOAD_PARAM
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sCamIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sTmFrom;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sTmTo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string sSegUrl;

    }
}
