/*
 * Packs a camera index, start and end time strings and a DL_TYPE value into 132 bytes, with the
 * enum marshaled as a 4-byte int. Each ByValTStr keeps at most SizeConst - 1 characters plus a
 * terminating null.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DL_PARAM
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string camIndex;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string tmFrom;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string tmTo;

        public DL_TYPE dlType;
    }
}
