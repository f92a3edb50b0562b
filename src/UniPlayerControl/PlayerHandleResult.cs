namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// This holds a success flag plus a message. On a failed Hik call, the message carries the SDK
    /// error code and its text.
    /// </summary>
    public class PlayerHandleResult
    {
        /// <summary>
        /// u 是否处理成功
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// u 处理消息
        /// </summary>
        public string ResultMessage { get;set; }
    }
}
