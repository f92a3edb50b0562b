namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 摄像头
    /// </summary>
    public class PlayerCameraInfo
    {
        /// <summary>
        /// 摄像头类型
        /// </summary>
        public int CameraType { get; set; }
        /// <summary>
        /// 摄像头编码
        /// </summary>
        public string CameraCode { get; set; }
        /// <summary>
        /// 摄像头名称
        /// </summary>
        public string CameraName { get; set; }

        /// <summary>
        /// 当前状态，0：关闭，1：打开
        /// </summary>
        public int CameraStatus { get; set; }
    }
}
