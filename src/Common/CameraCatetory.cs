using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 摄像机类别
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum CameraCatetory
    {
        /// <summary>
        /// 海康摄像机
        /// </summary>
        GG_HIK_VISION = 0,

        /// <summary>
        /// 宇视摄像机
        /// </summary>
        GG_UNI_VIEW = 1,

        /// <summary>
        /// 第三方摄像机（端宇视）
        /// </summary>
        DUAN_UNI_VIEW = 2
    }
}
