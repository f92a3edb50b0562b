/*
 * Plain settable holder of a file path, a file-name text, a size and a start time, with no logic.
 */
using System;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 海康录像下载时用于监控下载进度的文件信息
    /// </summary>
    public class HikFileInfoForDownload
    {
        public string FilePath { get; set; }
        public string IncludeInFileName { get; set; }
        public long FileSize { get; set; }
        public DateTime TimeForDownloadStart { get; set; }
    }
}
