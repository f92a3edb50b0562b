/*
 * Groups four cover-detection areas followed by four motion-detection areas. Each array must hold
 * at least four VIDEO_AREA_S entries before marshaling.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DETECT_AREA_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public VIDEO_AREA_S[] astCoverDetecArea;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public VIDEO_AREA_S[] astMotionDetecArea;
    }
}
