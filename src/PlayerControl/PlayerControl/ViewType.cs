/*
 * Three window layout kinds with fixed values zero through two.
 */
namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 视图类型
    /// </summary>
    public enum ViewType
    {
        SmallView = 0,
        MaxView = 1,
        NineSquaredView = 2
    };
}
