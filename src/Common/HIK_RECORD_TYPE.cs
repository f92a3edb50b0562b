/*
 * Record types use distinct bit values 1, 2, 4 and 16, so they combine with OR, for example PLAN |
 * ALARM = 5, and 0xff covers every bit.
 */
namespace LanraBex.GG.PlayerControl
{
    public enum HIK_RECORD_TYPE
    {
        HIK_RECTYPE_UNKNOWN = 0,     // 未知类型
        HIK_RECTYPE_PLAN = 1,     // 计划录像   
        HIK_RECTYPE_MOVE = 2,     // 移动侦测录像    
        HIK_RECTYPE_ALARM = 4,     // 报警侦测录像    
        HIK_RECTYPE_MANUAL = 16,     // 手动录像    
        HIK_RECTYPE_ALL = 0xff,   // 所有录像
    }
}
