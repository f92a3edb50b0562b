using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// The high byte picks the action group. For groups 0x01-0x08 the low byte runs
    /// stop/start/stop/start: 0x0101 stops what 0x0102 starts, and 0x0103 stops what 0x0104 starts.
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum MW_PTZ_CMD_E
    {
        /* 要求其他设备至少能够响应云台转动方向，光圈，远近，变倍 */
        MW_PTZ_IRISCLOSESTOP = 0x0101, /* /< 光圈收（停止） */
        MW_PTZ_IRISCLOSE = 0x0102, /* /< 光圈收 */
        MW_PTZ_IRISOPENSTOP = 0x0103, /* /< 光圈开（停止） */
        MW_PTZ_IRISOPEN = 0x0104, /* /< 光圈开 */
        MW_PTZ_FOCUSNEARSTOP = 0x0201, /* /< 远近（停止） */
        MW_PTZ_FOCUSNEAR = 0x0202, /* /< 远近 */
        MW_PTZ_FOCUSFARSTOP = 0x0203, /* /< 近远（停止） */
        MW_PTZ_FOCUSFAR = 0x0204, /* /< 近远 */
        MW_PTZ_ZOOMTELESTOP = 0x0301, /* /< 长焦（停止） */
        MW_PTZ_ZOOMTELE = 0x0302, /* /< 长焦 */
        MW_PTZ_ZOOMWIDESTOP = 0x0303, /* /< 短焦（停止） */
        MW_PTZ_ZOOMWIDE = 0x0304, /* /< 短焦 */
        MW_PTZ_TILTUPSTOP = 0x0401, /* /< 镜头向上（停止） */
        MW_PTZ_TILTUP = 0x0402, /* /< 镜头向上 */
        MW_PTZ_TILTDOWNSTOP = 0x0403, /* /< 镜头向下（停止） */
        MW_PTZ_TILTDOWN = 0x0404, /* /< 镜头向下 */
        MW_PTZ_PANRIGHTSTOP = 0x0501, /* /< 镜头向右（停止） */
        MW_PTZ_PANRIGHT = 0x0502, /* /< 镜头向右 */
        MW_PTZ_PANLEFTSTOP = 0x0503, /* /< 镜头向左（停止） */
        MW_PTZ_PANLEFT = 0x0504, /* /< 镜头向左 */
        MW_PTZ_PRESAVE = 0x0601, /* /< 预置位保存 */
        MW_PTZ_PRECALL = 0x0602, /* /< 调用预置位 */
        MW_PTZ_PREDEL = 0x0603, /* /< 预置位删除 */
        MW_PTZ_LEFTUPSTOP = 0x0701, /* /< 左上（停止） */
        MW_PTZ_LEFTUP = 0x0702, /* /< 左上 */
        MW_PTZ_LEFTDOWNSTOP = 0x0703, /* /< 左下（停止） */
        MW_PTZ_LEFTDOWN = 0x0704, /* /< 左下 */
        MW_PTZ_RIGHTUPSTOP = 0x0801, /* /< 右上（停止） */
        MW_PTZ_RIGHTUP = 0x0802, /* /< 右上 */
        MW_PTZ_RIGHTDOWNSTOP = 0x0803, /* /< 右下（停止） */
        MW_PTZ_RIGHTDOWN = 0x0804, /* /< 右下 */
        MW_PTZ_ALLSTOP = 0x0901, /* /< 停止以上所有的动作 */

        /* 指定的CMD可以根据设备而不同。设备如果不支持这些指定CMD，请返回不支持。 */
        MW_PTZ_BRUSHON = 0x0a01, /* /< 雨刷开 */
        MW_PTZ_BRUSHOFF = 0x0a02, /* /< 雨刷关 */
        MW_PTZ_LIGHTON = 0x0b01, /* /< 打开灯光 */
        MW_PTZ_LIGHTOFF = 0x0b02, /* /< 关闭灯光 */
        MW_PTZ_HEATON = 0x0c01, /* /< 加热 */
        MW_PTZ_HEATOFF = 0x0c02, /* /< 关闭加热 */
        MW_PTZ_INFRAREDON = 0x0d01, /* /< 打开红外 */
        MW_PTZ_INFRAREDOFF = 0x0d02, /* /< 关闭红外 */

        /// <summary>
        /// For the cruise groups the order flips: 01 starts and 02 stops, the opposite of the
        /// movement groups.
        /// </summary>
        MW_PTZ_SCANCRUISE = 0x0e01, /* /< 扫描巡航开始 */
        MW_PTZ_SCANCRUISESTOP = 0x0e02, /* /< 扫描巡航结束 */
        MW_PTZ_TRACKCRUISE = 0x0f01, /* /< 轨迹巡航开始 */
        MW_PTZ_TRACKCRUISESTOP = 0x0f02, /* /< 轨迹巡航结束 */
        MW_PTZ_PRESETCRUISE = 0x1001, /* /< 预置位巡航开始 */
        MW_PTZ_PRESETCRUISESTOP = 0x1002, /* /< 预置位巡航结束 */

        /// <summary>
        /// These share high byte 0x10 with preset cruise, so the high byte alone does not identify
        /// the group here.
        /// </summary>
        PTZ_RELEASE = 0x1003,       /** <遥控器释放控制 */
        PTZ_LOCK = 0x1004,          /** <解码加锁 */
        PTZ_UNLOCK = 0x1005,        /** <解码解锁 */

        /// <summary>
        /// BUTT has no explicit value and becomes 0x1006, one past PTZ_UNLOCK. Adding a member
        /// before it shifts it.
        /// </summary>
        MW_PTZ_CMD_BUTT
    }
}
