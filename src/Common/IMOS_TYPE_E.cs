/*
 * Classifies managed objects into numbered bands: 1–3 for organization and domains, 11–17 and
 * 201–202 for services and devices, and 1001–1200 for cameras and device resources. Further bands
 * are 2001–2008 for plans, maps and screens, then the TV wall and conference values. The values
 * are sparse, so they cannot serve as array indexes.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum IMOS_TYPE_E
    {
        IMOS_TYPE_ORG = 1, 		/* 组织 */
        IMOS_TYPE_OUTER_DOMAIN = 2, 		/* 外域设备 */
        IMOS_TYPE_LOCAL_DOMAIN = 3,		/* 本域设备 */

        IMOS_TYPE_DM = 11,			/* 设备管理 服务(包括:VTM,EML,DNS)*/
        IMOS_TYPE_MS = 12,			/* 媒体服务器*/
        IMOS_TYPE_VX500 = 13,			/* VX500系列*/
        IMOS_TYPE_MONITOR = 14,
        IMOS_TYPE_EC = 15,			/* 编码器 */
        IMOS_TYPE_DC = 16,			/* 解码器 */
        IMOS_TYPE_GENERAL = 17,		/*通用的 */

        IMOS_TYPE_MCU = 201,

        IMOS_TYPE_MG = 202,			/* MG媒体网关*/

        IMOS_TYPE_CAMERA = 1001,		/* 摄像机类型 */
        IMOS_TYPE_ALARM_SOURCE = 1003,	/* 报警源 */
        IMOS_TYPE_STORAGE_DEV = 1004,	/* 存储设备 */
        IMOS_TYPE_TRANS_CHANNEL = 1005,	/* 透明通道 */

        IMOS_TYPE_ALARM_OUTPUT = 1200,	/* 报警输出 */

        /*注意这个类型定义值将会被用于record这个数据会被当存到数据库中 */
        IMOS_TYPE_GUARD_TOUR_RESOURCE = 2001,	/* 看守位/轮切资源 */
        /// <summary>
        /// GUARD_TOUR_PLAN (2002) and GUARD_PLAN (2007) carry the same comment but are different
        /// values, and 2004 is not assigned.
        /// </summary>
        IMOS_TYPE_GUARD_TOUR_PLAN = 2002,		/* 看守位/轮切计划 */
        IMOS_TYPE_MAP = 2003,			/* 1.0-电子地图 */
        IMOS_TYPE_XP = 2005,
        IMOS_TYPE_XP_WIN = 2006,		/* 大屏窗口 */
        IMOS_TYPE_GUARD_PLAN = 2007,	/* 看守位/轮切计划 */
        IMOS_TYPE_DEV_ALL = 2008,		/* 全部设备类型 */

        IMOS_TYPE_TV_WALL = 3001,		/* 电视墙 */

        IMOS_TYPE_CONFERENCE = 4001,   /* 会议 */

        IMOS_TYPE_MAX = 4002			/**< 无效值 */
    }
}
