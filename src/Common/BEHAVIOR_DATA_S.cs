/*
 * Holds one drawing description for native code: four 32-bit settings, a show flag and a fixed
 * array of six points.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct BEHAVIOR_DATA_S
    {
        public UInt32 enDrawType;	// 区域类型
        public UInt32 ulColor;	// 绘图颜色－RGB
        public UInt32 ulDir;		// 绘制虚线时的方向
        public UInt32 ulPointNum;	// 多边形 实体为总点数；虚线 10个点对；直线 2个点对
        public Boolean bShow;		// 是否绘图
        /// <summary>
        /// The Boolean marshals as a 4-byte BOOL, so the point array starts at offset 20 and must
        /// hold at least six elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public XP_POINT_S[] stXPPoint;	// 点对
    }
}
