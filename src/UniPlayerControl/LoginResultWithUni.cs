namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// Uni登录返回结果
    /// </summary>
    public class LoginResultWithUni
    {
        public LoginResultWithUni()
        {
            // Both codes start at 1 instead of the uint default 0 and keep that value until a
            // login or play call sets them. UniInitErrorCode is static and shared by all
            // instances.
            UniLoginErrorCode = 1;
            UniStartPlayerResult = 1;
        }
        /// <summary>
        /// UniPt获取服务信息状态码
        /// </summary>
        public static uint UniInitErrorCode { get; set; }

        /// <summary>
        /// Uni登录状态码
        /// </summary>
        public uint UniLoginErrorCode { get; set; }
        /// <summary>
        /// UNI_WAS登录状态码
        /// </summary>
        public LOGIN_INFO_S UniCurrentLoginInfo { get; set; }

        /// <summary>
        /// Uni播放受理状态码
        /// </summary>
        public uint UniStartPlayerResult { get; set; }
    }
}
