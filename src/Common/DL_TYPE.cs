using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// NUL is 0, so a default-initialized DL_PARAM carries DL_TYPE_NUL.
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum DL_TYPE
    {
        /// <summary>
        /// 无
        /// </summary>
        DL_TYPE_NUL = 0,
        /// <summary>
        /// 标签
        /// </summary>
        DL_TYPE_LABEL = 1,
        /// <summary>
        /// 视频
        /// </summary>
        DL_TYPE_VIDEO = 2
    }
}
