/*
 * Wraps a count and a fixed array of 16 query condition items. The array always marshals 16 slots,
 * whatever ulItemNum holds.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct COMMON_QUERY_CONDITION_S
    {
        public UInt32 ulItemNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public QUERY_CONDITION_ITEM_S[] astQueryConditionList;
    }
}
