namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// κ 20180904 受理结果
    /// </summary>
    public class ResultMessage
    {
        /// <summary>
        /// 是否受理
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 错误代码以及信息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 下载文件名
        /// </summary>
        public string FileName { get; set; }
    }
}
