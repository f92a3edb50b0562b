/*
 * Describes one recorded video file; the DisplayName labels become column captions when a list of
 * these objects is data-bound, for example to a DataGridView.
 */
using System;
using System.ComponentModel;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 20180821 录像文件信息类
    /// </summary>
    public class RecordFileInfo
    {
        [DisplayName("文件名")]
        public string Name { get; set; }

        [DisplayName("起始时间")]
        public DateTime BeginTime { get; set; }

        [DisplayName("结束时间")]
        public DateTime EndTime { get; set; }

        [DisplayName("文件大小")]

        public long FileSize { get; set; }
    }
}
