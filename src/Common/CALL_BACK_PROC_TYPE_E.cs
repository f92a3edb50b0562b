/*
 * Enumerates the kinds of notification a callback can carry, stored as 32-bit unsigned values.
 * Values fall in two bands: 0–25 for device, media, wall, tour and domain events, and 100–122 for
 * conference and terminal events. Values 26 to 99 are unused, so a range check must test each band
 * and not only an upper and lower bound.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum CALL_BACK_PROC_TYPE_E : uint
    {
        PROC_TYPE_DEV_STATUS = 0,		// U8A用 设备状态改变通知
        PROC_TYPE_ALARM = 1,			// 报警类型
        PROC_TYPE_DEV_CAM_SHEAR = 2,
        PROC_TYPE_MONITOR_BE_REAVED = 3,		/* 媒体已被抢占 */
        PROC_TYPE_SWITCH_BE_REAVED = 4,
        PROC_TYPE_MONITOR_BE_STOPPED = 5,		/* 媒体停止发送 */
        PROC_TYPE_SWITCH_BE_STOPPED = 6,
        PROC_TYPE_VOCSRV_BE_REAVED = 7,
        PROC_TYPE_PTZ_EVENT = 8,    		/* PTZ事件，参照MW_NOTIFY_PTZ_EVENT_S */
        PROC_TYPE_TRB_PROC = 9,		/* 请求接手告警 */
        PROC_TYPE_SRV_SETUP = 10,		/* 服务设定 */
        PROC_TYPE_XP_ALARM_SETUP = 11,		/* 大屏报警设定 */
        PROC_TYPE_LOGOUT = 12,		/* 登出通知 */
        PROC_TYPE_MEDIA_PARAM_CHANGE = 13,	/* 媒体参数发生变化 */
        PROC_TYPE_EXDOMAIN_STATUS = 14,	/* 外域连接状态改变 */
        PROC_TYPE_BACKUP_DATA_FINISH = 15,	/* 备份数据完成 */
        PROC_TYPE_TL_EVENT = 16, 		/* 对讲 */
        PROC_TYPE_SALVO_UNIT_EVENT = 17,	/* 轮巡单元事件 */
        PROC_TYPE_SALVO_EVENT = 18,	/* 轮巡计划事件 */
        PROC_TYPE_START_XP_SALVO = 19,	/* 开始上墙轮巡 */
        PROC_TYPE_VODWALL_BE_REAVED = 20,	/* VODWALL媒体已被抢占 */
        PROC_TYPE_VODWALL_BE_STOPPED = 21,	/* VODWALL停止发送 */
        PROC_TYPE_VOD_BE_REAVED = 22,		/* VOD被上墙 */

        PROC_TYPE_DOMAIN_SYN_RESULT = 23,	/* 数据同步结果通知 */
        PROC_TYPE_VOC_REQ = 24, /* 远程一点通请求通知 */
        PROC_TYPE_VOC_STATE_NOTIFY = 25, /* 远程一点通状态通知 */

        /// <summary>
        /// Because values jump from 25 to 100, looping from 0 up to PROC_TYPE_MAX would visit 74
        /// unnamed values, 26 through 99.
        /// </summary>
        PROC_TYPE_ACCEPT_SPEAK_YESORNO = 100,/* 同意发言请求 */

        PROC_TYPE_CONF_STATUS_CHANGE = 101,		/* 会议状态改变 */
        PROC_TYPE_DEVICE_CODE_CHANGE = 102,		/* 设备CODE值改变 */
        PROC_TYPE_DEVICE_CHANGE = 103,			/* 设备EQPID改变 */
        PROC_TYPE_MODIFY_TERM = 104,			/* 修改终端参数 */
        PROC_TYPE_CHAIR_CHANGE = 105,			/* 主席变化 */
        PROC_TYPE_SPEAKER_CHANGE = 106,		/* 发言人变化 */
        PROC_TYPE_TERM_STATUS_CHANGE = 107,	/* 终端状态变化 */
        PROC_TYPE_DELAY_CONF = 108,			/* 延长会议 */
        PROC_TYPE_SYNCHRONIZE_WITH_WEB = 109,	/* 同步WEB数据 */
        PROC_TYPE_MCU_BACKUP_CHANGE_TO_MASTER = 110,	/* 会议MCU备份情况 */
        PROC_TYPE_SEND_ROLE_SITE_CHANGE = 111,	/* 参数-角色改变 */
        PROC_TYPE_AUTOMULTIPIC_CHANGE = 112,	/* 参数-自动多画面 */
        PROC_TYPE_SET_TURN_BROADCAST_CHANGE = 113,	/* 参数-可否轮询 */
        PROC_TYPE_SET_PIC_MODE_CHANGE = 114,	/* 设置画面模式 */
        PROC_TYPE_MCU_SYNC_STATUS_CHANGE = 115,	/* MCU主备同步状态 */
        PROC_TYPE_CUR_BROADCAST_CHANGE = 116,	/* 当前广播源 */
        PROC_TYPE_CUR_CHAIR_BROWSE_CHANGE = 117,	/* 当前 主席浏览 */
        PROC_TYPE_CONF_FECC_CHANGE = 118,		/* FECC配置改变 */
        PROC_TYPE_CONF_MCU_BACKUP_CHANGE = 119,       /* MCU备份状态变化 */
        PROC_TYPE_CALL_SITE_RESULT = 120,     /* 呼叫终端结果 */
        PROC_TYPE_GK_REG_STATE = 121,     /* GK系统的注册状态 */

        PROC_TYPE_MG_SESSION_STATUS_CHANGE = 122, /* MG单板状态改变 */

        /// <summary>
        /// PROC_TYPE_MAX is one above the last named value, 122, and is not a member count: only 26
        /// + 23 = 49 values are named below it.
        /// </summary>
        PROC_TYPE_MAX = 123,
        /// <summary>
        /// PROC_TYPE_INVALID lies far above PROC_TYPE_MAX, so a check of value &lt; PROC_TYPE_MAX
        /// already rejects it.
        /// </summary>
        PROC_TYPE_INVALID = 0xfffffffe
    }
}
