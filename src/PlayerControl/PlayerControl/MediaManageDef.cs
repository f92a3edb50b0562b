/*
 * Two enums with explicit numeric values: download media speed steps (0 to 3) and the stream file
 * container, TS or FLV.
 */
namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 上下媒体文件速度
    /// </summary>
    public enum XP_DOWN_MEDIA_SPEED_E
    {
        XP_DOWN_MEDIA_SPEED_ONE = 0,
        XP_DOWN_MEDIA_SPEED_TWO = 1,
        XP_DOWN_MEDIA_SPEED_FOUR = 2,
        XP_DOWN_MEDIA_SPEED_EIGHT = 3
    };

    /// <summary>
    /// 码流业务媒体文件类型
    /// </summary>
    public enum XP_MEDIA_FILE_FORMAT_E
    {
        XP_MEDIA_FILE_TS = 0,
        XP_MEDIA_FILE_FLV = 1
    };
}
