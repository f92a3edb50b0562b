/*
 * Without a StructLayout attribute the struct still marshals sequentially with ANSI strings. Its
 * 256-byte folder buffer sits between eight ints, giving 288 bytes with no padding.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    public struct HikSnapParam
    {
        public int nPicType;
        public int nSnapType;
        public int nMultiType;
        public int nSpanTime;
        public int nSnapCount;
        public int Quality;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szSaveFolder;
        public int lOpenFlag;
        public int nFormatType;
    }
}
