/*
 * Query condition and paging request records in native field order. The query data is a fixed
 * 64-byte inline buffer, and the count flag is kept as a four-byte uint rather than a bool.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 查询条件
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QUERY_CONDITION_ITEM_S
    {
        public uint ulQueryType;
        public uint ulLogicFlag;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szQueryData;
    };

    /// <summary>
    /// 查询的分页信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QUERY_PAGE_INFO_S
    {
        public uint ulPageRowNum;			/* 一页要查询的行数 */
        public uint ulPageFirstRowNumber;	/* 该页首行行号 */
        public uint bQueryCount;			/* 查询行数时否查询总行数 */
    };
}
