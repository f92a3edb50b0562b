/*
 * Plain settable data for one recording segment: begin and end times, a type, a data length, an
 * IsLocked value and a play URL, all unchecked.
 */
using System;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 海康录像片段(HikPt_QueryRecord 返回的 RecordSegment 节点)
    /// </summary>
    public class RecordSegment
    {
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public int RecordType { get; set; }
        public long MediaDataLen { get; set; }
        public int IsLocked { get; set; }
        public string PlayURL { get; set; }
    }
}
