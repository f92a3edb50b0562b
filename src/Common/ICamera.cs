
namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 摄像机接口
    /// </summary>
    public interface ICamera
    {
        /// <summary>
        /// 摄像机编码
        /// </summary>
        string CameraCode
        {
            get;
            set;
        }

        /// <summary>
        /// This is a string, as is StartLive's streamType, which defaults to "0". Default argument
        /// values declared on this interface apply only to calls made through ICamera.
        /// </summary>
        string StreamType
        {
            get;
            set;
        }

        /// <summary>
        /// 停止视频播放
        /// </summary>
        ResultMessage StopLive(bool isKeepingScreen = false);

        /// <summary>
        /// 开始视频播放
        /// </summary>
        /// <param name="cameraCode">摄像机编码</param>
        /// <param name="category">GG摄像机或者第三方摄像机</param>
        /// <param name="streamType">码流类型</param>
        /// <returns>是否成功</returns>
        ResultMessage StartLive(string cameraCode, CameraCatetory category, string streamType = "0");


        /// <summary>
        /// 当前摄像机类型
        /// GG_HIK_VISION 海康摄像机
        /// GG_UNI_VIEW 宇视摄像机
        /// DUAN_UNI_VIEW 第三方摄像机
        /// </summary>
        CameraCatetory currentCameraCatetory { set; get; }


        /// <summary>
        /// 当前视频是否正在播放
        /// </summary>
        bool IsLiveVedioPlaying
        {
            // The public setter lets callers change this flag apart from StartLive and StopLive.
            set ;
            get ;
        }
        byte[] GetChannel();
    }
}
