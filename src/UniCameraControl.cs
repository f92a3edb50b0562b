/*
 * Wraps one live video stream from the UniManage and UniViewSDK calls in a WinForms control whose
 * window handle the SDK draws into. StartLive stores the camera code, category and stream type,
 * then StartLiveWithUni checks the login, converts the code to a 48-byte buffer, takes a free
 * channel and binds it to this control. It also starts a timer that logs bit rate and packet loss
 * every five seconds. StopLive stops the monitor on the stored channel, clears the playing state
 * and unregisters the control from UniManage's global cache. The stored channel array is the state
 * shared with the timer: replacing or clearing it ends the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace LanraBex.GG.PlayerControl
{
    public partial class UniCameraControl : UserControl, ICamera
    {
        /// <summary>
        /// Only the strings "0" to "5" map to SDK stream numbers; ConvertStreamType turns every
        /// other string into 0.
        /// </summary>
        private readonly Dictionary<string, uint> uniStreamType = new Dictionary<string, uint>
        {
            {"0", 0},
            {"1", 1},
            {"2", 2},
            {"3", 3},
            {"4", 4},
            {"5", 5}
        };

        /// <summary>
        /// 摄像机对应的TS编码
        /// </summary>
        public string CameraCode { get; set; }

        /// <summary>
        /// 摄像机视频码流识别，取有效值'MAIN/SUB/RT' or '0/1/2/3/4/5'
        /// </summary>
        public string StreamType { get; set; }

        /// <summary>
        /// 当摄像机对应宇视时，记录其实时视频绑定通道
        /// </summary>
        public byte[] UniCurrentChannelCodeBytesForLive { get; set; }

        /// <summary>
        /// 记录当前摄像机的登录类型
        /// </summary>
        public CameraCatetory currentCameraCatetory { get; set; } = CameraCatetory.GG_UNI_VIEW;

        /// <summary>
        /// 该摄像机的视频是否处于播放状态
        /// </summary>
        public bool IsLiveVedioPlaying { get; set; }

        #region 辅助工具类

        /// <summary>
        /// 转换视频码流类型
        /// </summary>
        /// <returns></returns>

        private uint ConvertStreamType(string type)
        {
            // Falls back to 0 when the key is missing, so "7" and "SUB" both give 0.
            uint code = 0;
            if (uniStreamType.ContainsKey(type))
                code = uniStreamType[type];
            return code;
        }

        #endregion

        /// <summary>
        /// 封装消息对象
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="isSucess"></param>
        /// <returns></returns>
        public ResultMessage Message(string msg, bool isSucess = false)
        {
            // Result wrapper used by every playback method; isSucess defaults to false, so
            // Message(text) builds a failure and Message("", true) builds a success.
            var rs = new ResultMessage
            {
                ErrorMessage = msg,
                IsSuccess = isSucess
            };
            return rs;
        }

        #region 播放视频

        /// <summary>
        /// 开启实时视频预览
        /// </summary>
        /// <returns></returns>
        public ResultMessage StartLive(string cameraCode, CameraCatetory category, string streamType)
        {
            // Starts as a failure, so the finally block below only marks playback when
            // StartLiveWithUni actually returned success.
            var rs = Message("系统中出现未知错误");
            try
            {
                // The HIK category takes the same Uni path: it is rewritten before being stored,
                // so after this call currentCameraCatetory is not GG_HIK_VISION.
                if (category == CameraCatetory.GG_HIK_VISION)
                    category = CameraCatetory.GG_UNI_VIEW;

                // These are stored before StartLiveWithUni runs because it reads CameraCode,
                // StreamType and currentCameraCatetory instead of taking parameters.
                CameraCode = cameraCode;
                currentCameraCatetory = category;
                StreamType = streamType;

                // A null or empty stream type falls back to the configured sub stream.
                if (string.IsNullOrEmpty(streamType))
                    StreamType = ConfigProvider.UniCodeStreamSub;

                rs = StartLiveWithUni();

                return rs;
            }
            catch (System.Exception exc)
            {
                LogProvider.LogError(exc.ToString());
                rs = Message(exc.ToString());
                return rs;
            }
            finally
            {
                // Runs on every exit; only a successful start sets the playing flag and registers
                // this control with UniManage's global cache.
                if (rs.IsSuccess)
                {
                    IsLiveVedioPlaying = true;
                    //记录全局对象
                    UniManage.RegeistCameraControlToGlobalCache(this);
                }
            }
        }

        /// <summary>
        /// 关闭视频预览
        /// </summary>
        /// <returns></returns>
        public ResultMessage StopLive(bool isKeepingScreen = false)
        {
            ResultMessage rs;
            try
            {
                // When nothing is playing, no SDK call is made and a failure result is returned,
                // but the finally block still clears state.
                if (IsLiveVedioPlaying)
                {
                    rs = StopLiveForUni();
                    LogProvider.LogDebug(string.Format("宇视摄像头：{0}，停止实时预览：{1}",
                        CameraCode, rs.IsSuccess ? "成功" : "失败"));
                }
                else
                {
                    LogProvider.LogDebug(string.Format("当前摄像机{0}没有启动实时视频播放.", CameraCode));
                    rs = Message("实时视频未启动");
                }
            }
            catch (System.Exception exc)
            {
                LogProvider.LogError(exc.ToString());
                rs = Message(exc.ToString());
            }
            finally
            {
                // Unless the caller keeps the last frame, pending window messages are processed,
                // the thread waits 10 ms and the control repaints.
                if (!isKeepingScreen)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Refresh();
                }
                //从全局对象清除
                UniManage.UnRegeistCameraControlToGlobalCache(this);
                // Whether stopping succeeded, failed or threw, the control is unregistered, marked
                // not playing and its CameraCode emptied.
                IsLiveVedioPlaying = false;
                CameraCode = string.Empty;
            }
            return rs;
        }

        /// <summary>
        /// 验证当前宇视账户是否登录到平台
        /// </summary>
        /// <returns></returns>
        private bool ValidUser()
        {
            // Login info is looked up per category, so a camera passes only while its own
            // category's login exists and has error code 0.
            var loginInfo = UniManage.GetCurrentLoginInfoWithUni(currentCameraCatetory);

            if (loginInfo == null || loginInfo.UniLoginErrorCode != 0)
            {
                LogProvider.LogDebug("尚未成功登录到宇视平台");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 启动宇视摄像头实时预览
        /// </summary>
        /// <returns></returns>
        private ResultMessage StartLiveWithUni()
        {
            // Each check below returns before a channel is taken, so none of these early failures
            // leave a channel to release.
            if (!ValidUser())
                return Message("尚未成功登录到宇视平台");

            //校验该摄像机是否已经处于视频播放状态,防止视频重复播放
            if (IsLiveVedioPlaying)
            {
                LogProvider.LogDebug(String.Format("当前摄像机{0}正在播放的实时视频. 请先停止实时视频!", CameraCode));
                return Message("需要先停止视频播放");
            }

            LogProvider.LogDebug(String.Format("正在启动实时视频:{0}预览...", CameraCode));
            // A null here means the code could not be copied into the 48-byte buffer.
            byte[] cameraCode = ConvertCameraCode(CameraCode);
            if (cameraCode == null)
            {
                return Message("宇视摄像头编号[" + CameraCode + "]转码失败!");
            }


            //获取视频通道编号
            byte[] channelCodeBytes = GetChannelCodeForUni();
            if (channelCodeBytes == null)
            {
                return Message("获取视频空闲通道失败");
            }

            LogProvider.LogDebug(String.Format("正在绑定摄像头{0}的播放控件...", CameraCode));

            // The login ID is passed by ref to StartMonitor and written back only after a
            // successful start.
            var tmpLoginID = UniManage.GetCurrentUserLoginIDWithUni(currentCameraCatetory);
            var streamType = ConvertStreamType(StreamType);

            LogProvider.LogDebug(String.Format("摄像头{0}码流设置为：{1}", CameraCode, streamType));
            //绑定解码播放显示控件
            uint setBitStreamErrorCode = UniManage.StartMonitor(ref tmpLoginID, cameraCode, channelCodeBytes, streamType, this.Handle);
            // On failure the channel taken above is released before returning, so a failed start
            // does not keep it.
            if (setBitStreamErrorCode != 0)
            {
                //自动释放获得的空闲视频通道
                UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, channelCodeBytes);
                return Message("设置摄像头[" + CameraCode + "]启动实况失败!");
            }

            //获取码率
            DebugRate(tmpLoginID, channelCodeBytes);

            //记录当前视频窗口编号
            UniCurrentChannelCodeBytesForLive = channelCodeBytes;
            // Stores back the login ID that StartMonitor may have updated through ref.
            UniManage.SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);

            LogProvider.LogDebug(String.Format("宇视摄像头:{0}的实时预览成功!", CameraCode));
            return Message("", true);
        }


        #region 获取码率和丢包率
        /// <summary>
        /// 实时获取摄像头码率和丢包率
        /// </summary>
        /// <param name="tmpLoginID"></param>
        /// <param name="channel"></param>
        private void DebugRate(USER_LOGIN_ID_INFO_S tmpLoginID, byte[] channel)
        {
            // The first tick comes 5 seconds after the start, by which time StartLiveWithUni has
            // stored the channel in UniCurrentChannelCodeBytesForLive, so the check below does not
            // stop a fresh timer.
            Timer timer = new Timer();
            timer.Interval = 5000;  //5秒钟打印log一次
            // System.Timers.Timer raises Elapsed on a pool thread. The check compares array
            // references, so the timer disposes itself once StopLiveForUni clears the field or a
            // later start stores a different array.
            timer.Elapsed += delegate(object sender, ElapsedEventArgs e)
                    {
                        //视频已停止(通道已释放或更换)时不再获取, 并释放定时器
                        if (UniCurrentChannelCodeBytesForLive != channel) { timer.Dispose(); return; }
                        //将SDK中的数据回调转到主线程中
                        this.Invoke(new Action(() =>
                        {
                            //1.获取码率
                            uint bitRate = 0;
                            // Invoke runs this block on the control's UI thread. The rate is
                            // divided by 1024 twice, so 2097152 gives 2 Mbps.
                            uint getBitRateErrorCode = UniManage.GetBitRate(ref tmpLoginID, channel, ref bitRate);
                            string bitMessage = string.Format("码率为：{0}Mbps", (float)bitRate / 1024 / 1024);
                            LogProvider.LogDebug("摄像机" + CameraCode + "调用GetBitRate" + (getBitRateErrorCode == 0 ? "成功!" + bitMessage : string.Format("失败！错误码:{0}", getBitRateErrorCode)));

                            //2.获取丢包率
                            uint receivedPackets = 0, lostPackets = 0;
                            uint getLostPacketRateErrorCode = UniManage.GetLostPacketRate(ref tmpLoginID, channel, ref receivedPackets, ref lostPackets);
                            string msg = String.Format("接收包：{0},丢失包：{1}", receivedPackets, lostPackets);
                            // Guards the division: with 200 received and 5 lost the rate is 5 *
                            // 100 / 200 = 2.5%, while 0 received skips the rate and logs only the
                            // counts.
                            if (receivedPackets != 0)
                            {
                                String lostRate = Convert.ToString((float)lostPackets * 100 / receivedPackets);
                                msg += ",丢包率：" + lostRate + "%";
                            }
                            LogProvider.LogDebug("摄像机" + CameraCode + "调用GetLostPacketRate" + (getLostPacketRateErrorCode == 0 ? "成功!" + msg : string.Format("失败！错误码:{0}", getLostPacketRateErrorCode)));
                        }));
                    };
            timer.Enabled = true;
        }
        #endregion

        /// <summary>
        /// (宇视编码格式：18个ANSI  + 24个ASCII + GUID)。 最前面两个是设备域名简称; 第三个为设备类型: 0为用户主机，1为管理主机，2为NVR；后面那个为设备编号(前三者需要相同，最后一个被忽略,一般0000000001)；第四个是设备GUID或用户的roleId(看用什么类型在订阅服务器注册的，永远使用那个类型)；第五个是位置。
        /// </summary>
        /// <param name="cameraCode"></param>
        /// <returns></returns>
        public static byte[] ConvertCameraCode(string cameraCode)
        {
            // New arrays are zero-filled, so a code shorter than 48 bytes is followed by zero
            // bytes.
            byte[] deviceID = new byte[48];
            try
            {
                deviceID.Initialize();
                // A null code makes GetBytes throw, and an encoding longer than 48 bytes makes
                // CopyTo throw; both are caught below and return null.
                byte[] idByte = System.Text.Encoding.Default.GetBytes(cameraCode);
                idByte.CopyTo(deviceID, 0);
            }
            catch (System.Exception exc)
            {
                LogProvider.LogError(exc.ToString());
                deviceID = null;
            }

            return deviceID;
        }

        /// <summary>
        /// 向服务器获取视频空闲通道
        /// </summary>
        /// <returns></returns>
        private byte[] GetChannelCodeForUni()
        {
            // Stays null on an exception, which the caller reports as no free channel.
            byte[] rs = null;
            try
            {
                LogProvider.LogDebug("系统正在获取视频通道信息...");
                var loginID = UniManage.GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                rs = UniManage.GetChannelCodeForUni(ref loginID);
                LogProvider.LogDebug("系统正在获取视频通道信息..." + (rs == null ? "失败" : "成功") + "!");
            }
            catch (System.Exception exc)
            {
                LogProvider.LogError(exc.ToString());
            }

            return rs;
        }

        /// <summary>
        /// 停止宇视的播放
        /// </summary>
        /// <returns></returns>
        private ResultMessage StopLiveForUni()
        {
            if (!ValidUser())
                return Message("尚未成功登录到宇视平台");
            LogProvider.LogDebug(String.Format("启动停止实时视频:{0}播放程序...", CameraCode));

            // Uses the channel recorded at start rather than asking the SDK for it.
            byte[] channelCodeBytes = UniCurrentChannelCodeBytesForLive;

            LogProvider.LogDebug(String.Format("正在关闭视频{0}播放器, 通道编号:{1}...", CameraCode, BitConverter.ToString(channelCodeBytes)));

            var id =  UniManage.GetCurrentUserLoginIDWithUni(currentCameraCatetory);
            // 点击关闭视频按钮关闭视频,释放其占用的视频通道
            uint stopCameraVideoErrorCode = UniManage.StopMonitor(ref id, channelCodeBytes);
            // Even when stopping fails, the channel is released and the field cleared, which also
            // ends the DebugRate timer on its next tick; StopLive marks the control stopped either
            // way.
            if (stopCameraVideoErrorCode != 0)
            {
                LogProvider.LogDebug(String.Format("摄像头{0}的停止实时视频失败！", CameraCode));
                //状态已标记为停止, 仍释放通道(码率定时器随之停止)
                UniViewSDK.IMOS_FreeChannelCode(ref id, channelCodeBytes);
                UniCurrentChannelCodeBytesForLive = null;
                return Message("正在停止实时视频失败");
            }

            // The login ID that StopMonitor may have updated is written back only on success.
            UniManage.SetCurrentUserLoginIDWithUni(currentCameraCatetory, id);

            // Clearing the field tells the DebugRate timer to dispose itself on its next tick.
            UniCurrentChannelCodeBytesForLive = null;
            LogProvider.LogDebug(String.Format("启动停止实时视频:{0}播放程序...成功!", CameraCode));
            return Message("", true);
        }
        #endregion

        /// <summary>
        /// Null when no live stream is bound, because StopLiveForUni clears the field.
        /// </summary>
        public byte[] GetChannel()
        {
            return UniCurrentChannelCodeBytesForLive;
        }

     
        public UniCameraControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the parameterless setup first through this(), then adds a white label docked left
        /// that shows num.
        /// </summary>
        public UniCameraControl(int num):this(){
            var lab = new Label()
            {
                Text = num.ToString(),
                Dock=DockStyle.Left,
                ForeColor = Color.White,
            };
            this.Controls.Add(lab);
        }
    }
}
