/*
 * Wraps the HikVisionSDK and UniViewSDK camera platforms behind one WinForms control. The control
 * renders live preview and recorded playback into its own window handle, takes snapshots, queries
 * recordings and downloads them. Static Login/LoginOut set each SDK up once per process and keep
 * the shared sessions in static fields: a Hik login handle, and a per-category dictionary of Uni
 * login results whose login IDs are read before and stored back after each SDK call. Each instance
 * holds its own camera code, category, stream type and channel or playback handles, and picks the
 * Hik or Uni path from its category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using LanraBex.GG.PlayerControl.HikVision;
using System.Drawing;
using System.Xml.Linq;
using System.IO;
using static LanraBex.GG.PlayerControl.HikVision.HikVisionSDK;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// Each instance is one video pane. The static members below are shared by every pane, so one
    /// Login serves all panes and StopAllLive reaches every pane with a running live view.
    /// </summary>
    public class HikCameraControl : UserControl
    {
        /// <summary>
        /// Result of HikPt_Init. It is -1 until initialization runs and 0 after success;
        /// UnInitializeHik calls HikPt_Uninit only when the value is non-negative, then resets it
        /// to -1.
        /// </summary>
        private static int HikInitHandle = -1;
        /// <summary>
        /// Result of HikPt_Login. Only 0 counts as logged in, and record query and playback check
        /// for 0 before any Hik call; the rollback in InitializeHik resets it to -1.
        /// </summary>
        private static int HikLoginHandle = -1;
        /// <summary>
        /// Last Hik record-query XML. Every pane writes this same static field, from
        /// OnQueryRecordForHik and from StartVod.
        /// </summary>
        private static string szResultXml = string.Empty;

        /// <summary>
        /// Panes with a running live view. StartLive adds a pane on success, and StopLive's finally
        /// block removes it. StopAllLive and UnInitializeUni loop until the list is empty, which
        /// depends on StopLive always removing the pane.
        /// </summary>
        private static List<HikCameraControl> GlobalCameraControls = new List<HikCameraControl>();
        /// <summary>
        /// One Uni session per platform category, filled by InitializeUni for GG_UNI_VIEW and
        /// DUAN_UNI_VIEW. A null value marks a failed login or player start for that category.
        /// </summary>
        private static Dictionary<CameraCatetory, LoginResultWithUni> UniLoginInfo = new Dictionary<CameraCatetory, LoginResultWithUni>();

        /// <summary>
        /// Control codes passed to HikPt_PlayBackControl by ResumePlay, PauseVod and PlayOnSpeed
        /// respectively.
        /// </summary>
        internal const int HikPlayBackResume = 10001;
        internal const int HikPlayBackPause = 10002;
        internal const int HikPlayBackSpeed = 10003;

        /// <summary>
        /// Maps the StreamType string to the Hik preview stream argument: "0"→-1, "1"→0, "2"→1.
        /// StartLiveWithHik falls back to -1 for any other string.
        /// </summary>
        private readonly Dictionary<string, int> hikStreamType = new Dictionary<string, int>()
        {
            { "0", -1 }, {"1", 0 }, { "2", 1 }
        };
        /// <summary>
        /// Maps the same StreamType strings one-to-one to the Uni monitor stream argument.
        /// StartLiveWithUni falls back to 0 for any other string.
        /// </summary>
        private readonly Dictionary<string, uint> uniStreamType = new Dictionary<string, uint>()
        {
            { "0", 0 }, {"1", 1 }, { "2", 2 }
        };

        /// <summary>
        /// Folder of the last Hik snapshot. GetScreenShot clears it before each Hik snapshot, the
        /// snapshot callback and then GetScreenShot set it, and RepairFile searches it.
        /// </summary>
        private string shotPicturePath = string.Empty;
        /// <summary>
        /// Records found by the last Uni StartVod query; only the first entry is played.
        /// </summary>
        private List<RECORD_FILE_INFO_S> recordInfosForUni = null;
        /// <summary>
        /// Hik playback instance from HikPt_StartPlayBack. Pause, resume, speed, playback snapshot
        /// and StopVod use it; -1 means playback was never started on this pane.
        /// </summary>
        private int playBackLInstanceForHik = -1;
        /// <summary>
        /// Hik preview session returned by HikPt_StartPreview, where -1 means the last start
        /// failed. StopLiveForHik and the live snapshot pass it back to the SDK.
        /// </summary>
        private int previewResponseForHik = -1;
        /// <summary>
        /// Target folder of the last Hik download request.
        /// </summary>
        private string fileNameForDownLoadWithHik = string.Empty;
        /// <summary>
        /// Keeps the decode callback delegate reachable for as long as the SDK holds the function
        /// pointer made from it in StartVod. A local variable would be eligible for garbage
        /// collection while native code still calls it.
        /// </summary>
        private UniViewSDK.StreamCallbackPf uniDecodeVideoCallback;

        public HikCameraControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the pane number in a white label docked to the left edge, over the black
        /// background set in InitializeComponent.
        /// </summary>
        public HikCameraControl(int num)
        {
            InitializeComponent();
            var numberLabel = new Label()
            {
                Text = num.ToString(), Dock = DockStyle.Left, ForeColor = Color.White
            };
            this.Controls.Add(numberLabel);
        }

        #region 公共属性
        /// <summary>
        /// Code of the camera bound to this pane. StartLive and StartVod set it, and StopLive and
        /// StopVod reset it to empty. GetScreenShot and the playback timer use the empty value to
        /// detect an idle pane.
        /// </summary>
        public string CameraCode
        {
            get; private set;
        }
        /// <summary>
        /// The stream type string given to StartLive, with null or empty stored as "2". It is
        /// looked up in hikStreamType or uniStreamType.
        /// </summary>
        public string StreamType
        {
            get; private set;
        }
        /// <summary>
        /// Category chosen by the last StartLive or StartVod. Every later call on this pane uses it
        /// to pick the SDK path and the Uni session.
        /// </summary>
        public CameraCatetory currentCameraCatetory
        {
            get; private set;
        }

        
        /// <summary>
        /// Uni channel code that holds the live view. StartLiveWithUni gets it from
        /// GetChannelCodeForUni and sets it back to null when a later start step fails.
        /// GetScreenShot needs it for Uni snapshots.
        /// </summary>
        public byte[] UniCurrentChannelCodeBytesForLive
        {
            get; set;
        }
        /// <summary>
        /// Uni channel used for playback. StartVod frees any previous channel before acquiring a
        /// new one, and StopVod frees it and sets it to null.
        /// </summary>
        public byte[] UniCurrentChannelCodeBytesForVod
        {
            get; set;
        }

        /// <summary>
        /// Start and end of the Uni record being played, parsed from the record's time bytes.
        /// timerPlayback_Tick measures progress between them.
        /// </summary>
        public DateTime UniReplayBeginTime
        {
            get; set;
        }
        public DateTime UniReplayEndTime
        {
            get; set;
        }

        /// <summary>
        /// Raised with a readable message whenever LogHikError runs or a Uni password-encryption or
        /// login step fails. It is static, so one subscriber receives errors from every pane.
        /// </summary>
        public static event Action<string> OnErrorMessage;

        /// <summary>
        /// True between a successful StartLive and the next StopLive. It guards StopLive,
        /// StartLiveWithUni and the live branch of GetScreenShot.
        /// </summary>
        public bool IsLiveVedioPlaying
        {
            get; private set;
        }
        /// <summary>
        /// True while a playback runs. StartVod refuses to start a second one, and pause, resume
        /// and the playback snapshot require it.
        /// </summary>
        public bool IsVodPlaying
        {
            get; private set;
        }
        /// <summary>
        /// Outcome of the most recent InitializeHik or InitializeUni call made through Login. A
        /// call limited to one platform leaves the other flag unchanged.
        /// </summary>
        public static bool HikLoginFlag { get; set; }
        public static bool UniLoginFlag { get; set; }



        #endregion

        #region 公共方法

        /// <summary>
        /// static method for login by hik or uni
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        public static bool Login(string platform = "")
        {
            // An empty platform string selects both SDKs. Otherwise a case-sensitive substring
            // test decides, so "hik,uni" also selects both.
            if (string.IsNullOrEmpty(platform) || platform.Contains("hik"))
            {
                HikLoginFlag = InitializeHik();
                if (!HikLoginFlag)
                {
                    LogProvider.LogDebug($"海康视频平台登录失败!");
                }
            }
            if (string.IsNullOrEmpty(platform) || platform.Contains("uni"))
            {
                UniLoginFlag = InitializeUni();
                if (!UniLoginFlag)
                {
                    LogProvider.LogDebug($"宇视视频平台登录失败!");
                }
            }
            // Flags not updated by this call keep their previous values. For example, Login("uni")
            // still returns true after an earlier Hik success even if the Uni login fails.
            return HikLoginFlag || UniLoginFlag;
        }
        public static void LoginOut(string platform = "")
        {
            // Uses the same platform selection as Login: empty means both, otherwise a substring
            // test.
            if (string.IsNullOrEmpty(platform) || platform.Contains("hik"))
            {
                UnInitializeHik();
            }
            if (string.IsNullOrEmpty(platform) || platform.Contains("uni"))
            {
                UnInitializeUni();
            }
        }

        public static bool CheckIsHikCamera(string cameraCode)
        {
            // The first letter decides: a code starting with "C" or "H" counts as Uni, any other
            // as Hik. For example, "C0012" gives false and "34017" gives true; a null code throws.
            return !cameraCode.StartsWith("C")
                && !cameraCode.StartsWith("H");
        }
        /// <summary>
        /// Category-based check used by every instance path; only GG_HIK_VISION counts as Hik.
        /// </summary>
        public static bool CheckIsHikCamera(CameraCatetory category)
        {
            return category == CameraCatetory.GG_HIK_VISION;
        }
        public static void StopAllLive(bool isKeepingScreen=false)
        {
            // StopLive removes the pane in its finally block even when it fails or the pane is not
            // playing. Index 0 therefore changes on every pass, and the loop ends.
            while (GlobalCameraControls.Count > 0)
            {
                GlobalCameraControls[0].StopLive(isKeepingScreen);
            }
        }

        /// <summary>
        /// Returns an empty list when the query fails. Uni errors are logged inside, but malformed
        /// Hik XML raises an exception from ConvertToEntity to the caller.
        /// </summary>
        public static List<RecordFileInfo> QueryRecord(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
        {
            List<RecordFileInfo> result = new List<RecordFileInfo>();
            if (CheckIsHikCamera(category))
            {
                result = OnQueryRecordForHik(cameraCode, startTime, endTime);
            }
            else
            {
                result = OnQueryRecordForUni(category, cameraCode, startTime, endTime);
            }
            return result;
        }

        #endregion

        #region 公共方法 to batch initialize or uninitialize

        #region 处理宇视视频SDK初始化
        /// <summary>
        /// Initializes the Uni SDK once, then logs in to two platforms with separate addresses and
        /// credentials on the same port, storing both results. It returns true only when both
        /// sessions are ready, but a single successful session is still kept in UniLoginInfo and
        /// can be used.
        /// </summary>
        private static bool InitializeUni()
        {
            try
            {
                LogProvider.LogDebug("正在初始化宇视平台SDK...");
                // The init code is a static on LoginResultWithUni: 0 means initialized.
                // UnInitializeUni and OnQueryRecordForUni test it.
                LoginResultWithUni.UniInitErrorCode = UniViewSDK.IMOS_Initiate("N/A", (uint)ConfigProvider.UniRemoteServerPort, 1, 1);
                if (LoginResultWithUni.UniInitErrorCode != 0)
                {
                    LogProvider.LogDebug($"正在初始化宇视平台SDK...失败! 错误编码: {LoginResultWithUni.UniInitErrorCode}");
                    return false;
                }
                else
                {
                    LogProvider.LogDebug($"正在初始化宇视平台SDK...成功!");
                    LogProvider.LogDebug($"正在准备登录：IP:[{ConfigProvider.UniRemoteServerIP}], Port:[{ConfigProvider.UniRemoteServerPort}], LoginName:[{ConfigProvider.UniRemoteServerLoginName}], Password:[******]");
                    var result = LoginRemotePlatformWithUni(ConfigProvider.UniRemoteServerIP, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName, ConfigProvider.UniRemoteServerPassword);
                    UniLoginInfo[CameraCatetory.GG_UNI_VIEW] = result;

                    LogProvider.LogDebug($"正在准备登录：IP:[{ConfigProvider.UniRemoteServerIP1}], Port:[{ConfigProvider.UniRemoteServerPort}], LoginName:[{ConfigProvider.UniRemoteServerLoginName1}], Password:[******]");
                    result = LoginRemotePlatformWithUni(ConfigProvider.UniRemoteServerIP1, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName1, ConfigProvider.UniRemoteServerPassword1);
                    UniLoginInfo[CameraCatetory.DUAN_UNI_VIEW] = result;
                    // LoginRemotePlatformWithUni returns null on any failure, so a null entry is
                    // the failure marker for that category.
                    if (UniLoginInfo[CameraCatetory.GG_UNI_VIEW] != null
                        && UniLoginInfo[CameraCatetory.DUAN_UNI_VIEW] != null)
                        return true;

                    return false;
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Stops every live view, then for each Uni category stops the player and logs out, then
        /// cleans up the SDK. Each status code is set to 1 afterwards, so a second call skips the
        /// steps already done.
        /// </summary>
        private static void UnInitializeUni()
        {
            try
            {
                
                // StopLive always removes the pane, so this loop ends; it stops Hik panes as well
                // as Uni ones.
                while(GlobalCameraControls.Count>0)
                {
                    GlobalCameraControls[0].StopLive();
                    Thread.Sleep(1);
                }

                var uniCatetory = UniLoginInfo.Keys.ToList();
                foreach (var category in uniCatetory)
                {
                    var loginInfo = UniLoginInfo[category];

                    // UniStartPlayerResult 0 means IMOS_StartPlayer succeeded for this session, so
                    // the player is stopped before logging out.
                    if (loginInfo != null && loginInfo.UniStartPlayerResult == 0)
                    {
                        LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...");
                        var userInfo = loginInfo.UniCurrentLoginInfo;
                        // The login ID is passed by ref, so the login info is stored back
                        // afterwards to keep whatever the SDK wrote into it.
                        uint lret = UniViewSDK.IMOS_StopPlayer(ref userInfo.stUserLoginIDInfo);
                        loginInfo.UniCurrentLoginInfo = userInfo;
                        if (lret == 0)
                        {
                            // 停止播放成功
                            loginInfo.UniStartPlayerResult = 1;
                            LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...成功!");
                        }
                        else
                        {
                            LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...失败! 错误代码:" + lret);
                        }
                    }

                    // Logout runs even when stopping the player failed. Setting the code to 1
                    // makes StartLiveWithUni, StopLiveForUni and GetScreenShot treat the category
                    // as logged out.
                    if (loginInfo != null && loginInfo.UniLoginErrorCode == 0)
                    {
                        LogProvider.LogDebug("正在退出宇视的平台登录...");
                        var userLoginID = loginInfo.UniCurrentLoginInfo.stUserLoginIDInfo;
                        var lret = UniViewSDK.IMOS_Logout(ref userLoginID);
                        LogProvider.LogDebug($"正在退出宇视的平台登录...{(lret == 0 ? "成功" : "失败")}!");
                        loginInfo.UniLoginErrorCode = 1;
                    }
                }
                // IMOS_CleanUp pairs with IMOS_Initiate. Resetting the code to 1 makes
                // OnQueryRecordForUni return empty without calling the SDK.
                if (LoginResultWithUni.UniInitErrorCode == 0)
                {
                    var lret = UniViewSDK.IMOS_CleanUp(IntPtr.Zero);
                    if (lret != 0)
                    {
                        LogProvider.LogError($"宇视视频在初始化时出现故障, 系统已进行异常处理. 但监控到,IMOS_Initiate 方法对应的资源回收方法:IMOS_CleanUp执行不成功.");
                    }
                    else
                    {
                        LogProvider.LogDebug("成功释放所有宇视SDK的资源...!");
                    }
                    LoginResultWithUni.UniInitErrorCode = 1;
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
        }

       
        #endregion

        #region 处理海康视频SDK初始化

        /// <summary>
        /// Initializes the Hik SDK and logs in with the configured server, returning true only when
        /// HikLoginHandle is 0. Errors go through LogHikError, which also raises OnErrorMessage.
        /// </summary>
        private static bool InitializeHik()
        {
            try
            {
                LogProvider.LogDebug("正在初始化海康SDK...");
                HikInitHandle = HikVisionSDK.HikPt_Init();
                // Any non-zero init result counts as failure and is left in HikInitHandle.
                // UnInitializeHik still calls HikPt_Uninit for a positive value.
                if (HikInitHandle != 0)
                {
                    LogHikError("正在初始化海康SDK...失败!");
                    return false;
                }
                LogProvider.LogDebug("正在初始化海康SDK...成功!");
                LogProvider.LogDebug($"正在登录到海康视频平台...[平台IP:{ConfigProvider.HikRemoteServerIP};平台端口:{ConfigProvider.HikRemoteServerPort}; 平台账号:{ConfigProvider.HikRemoteServerLoginName}; 平台密码:******]");
                HikLoginInfo hikLoginInfo = new HikLoginInfo();
                hikLoginInfo.szUserName = ConfigProvider.HikRemoteServerLoginName;
                hikLoginInfo.szPassword = ConfigProvider.HikRemoteServerPassword;
                hikLoginInfo.szServerUrl = ConfigProvider.HikRemoteServerIP;
                hikLoginInfo.uServerPort = (UInt32)ConfigProvider.HikRemoteServerPort;
                HikLoginHandle = HikVisionSDK.HikPt_Login(ref hikLoginInfo);
                // A failed login leaves the SDK initialized (HikInitHandle stays 0), so LoginOut
                // can still release it.
                if (HikLoginHandle != 0)
                {
                    byte[] szErrMsg = new byte[512];
                    szErrMsg.Initialize();
                    int getLastErrorResult = HikVisionSDK.HikPt_GetLastError(szErrMsg, szErrMsg.Length);
                    LogHikError($"用户:[{hikLoginInfo.szUserName}]登录海康中心平台[{hikLoginInfo.szServerUrl}:{hikLoginInfo.uServerPort}]失败！");
                }
                return HikLoginHandle == 0;
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                //进行退出登录
                if (HikLoginHandle == 0)
                {
                    LogProvider.LogDebug("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出海康的平台登录...");
                    var retResult = HikVisionSDK.HikPt_Logout();
                    LogProvider.LogDebug($"海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出海康的平台登录...{(retResult == 0 ? "成功" : "失败")}!");
                    HikLoginHandle = -1;
                }
                //进行回收资源
                if (HikInitHandle == 0)
                {
                    LogProvider.LogDebug("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在回收海康平台初始化资源...");
                    var retResult = HikVisionSDK.HikPt_Uninit();
                    LogProvider.LogDebug($"海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在回收海康平台初始化资源...{(retResult == 0 ? "成功" : "失败")}!");
                    HikInitHandle = -1;
                }
                return false;
            }
        }


        /// <summary>
        /// Returns the live channel code set by StartLiveWithUni. It is null when no Uni live view
        /// was started or a start step failed.
        /// </summary>
        public byte[] GetChannel()
        {
            return this.UniCurrentChannelCodeBytesForLive;
        }
          

      
        /// <summary>
        /// Calls HikPt_Uninit only when init ran (HikInitHandle &gt;= 0) and marks it undone with
        /// -1. Any result of 0 or more is logged as success.
        /// </summary>
        private static void UnInitializeHik()
        {
            try
            {
                if (HikInitHandle >= 0)
                {
                    int result = HikVisionSDK.HikPt_Uninit();
                    LogProvider.LogDebug($"正在回收海康平台初始化资源...{(result >= 0 ? "成功" : "失败")}!");
                    HikInitHandle = -1;
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
        }

        #endregion

        #endregion

        #region 私有方法 to call SDK for Initialize Uni SDK or login platform with the given info

        /// <summary>
        /// Runs the Uni login sequence: encrypt the password, log in, read back the login info,
        /// then start a player with 64 play windows. It returns a populated LoginResultWithUni only
        /// when every step returns 0, otherwise null.
        /// </summary>
        private static LoginResultWithUni LoginRemotePlatformWithUni(string remoteIP, int remotePort, string loginName, string password)
        {
            LoginResultWithUni result = null;
            // Starts at 1 (not logged in) so the catch block logs out only when IMOS_LoginEx has
            // returned 0.
            uint loginErrorCode = 1;
            LOGIN_INFO_S loginInfo = new LOGIN_INFO_S();
            uint startPlayerResult = 1;
            try
            {
                LogProvider.LogDebug("正在加密宇视平台SDK的登录密码...");
                //加密原始密码
                IntPtr pwdEncrypted = Marshal.AllocHGlobal(128);
                //使用原始密码进行宇视平台加密
                var ret = UniViewSDK.IMOS_Encrypt(password, (uint)password.Length, pwdEncrypted);
                //加密成功就返回“0”   ，加密失败就返回“错误代码”
                if (ret != 0)
                {
                    LogProvider.LogDebug($"正在加密宇视平台SDK的登录密码...失败! 错误编码:{ret}");
                    Marshal.FreeHGlobal(pwdEncrypted);
                    OnErrorMessage?.Invoke($"正在初始化宇视SDK...失败!");

                    return result;
                }
                LogProvider.LogDebug("正在加密宇视平台SDK的登录密码...成功!");

                LogProvider.LogDebug("正在返序列化平台登录密码...");
                //加密成功 。重新对密码进行返序列化
                string pwdResult = Marshal.PtrToStringAnsi(pwdEncrypted);
                Marshal.FreeHGlobal(pwdEncrypted);

                LogProvider.LogDebug("正在返序列化平台登录密码...成功!");
                LogProvider.LogDebug($"正在登录到宇视平台...[平台IP:{remoteIP}; 平台端口:{remotePort}; 平台账号:{loginName}; 平台密码:******]");
                // Buffer sized to LOGIN_INFO_S. The SDK fills it, and PtrToStructure copies it
                // into a managed value before the buffer is freed.
                IntPtr loginInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LOGIN_INFO_S)));
                loginErrorCode = UniViewSDK.IMOS_LoginEx(loginName, pwdResult, remoteIP, "N/A", loginInfoPtr);
                if (loginErrorCode != 0)
                {
                    LogProvider.LogDebug($"正在登录到宇视平台...失败! 错误编码:{loginErrorCode}");
                    Marshal.FreeHGlobal(loginInfoPtr);
                    OnErrorMessage?.Invoke($"用户:[{loginName}]登录宇视平台[{remoteIP}:{remotePort}]失败！错误码为：[{loginErrorCode}]");

                    return result;
                }
                LogProvider.LogDebug("正在登录到宇视平台...成功!");
                LogProvider.LogDebug("正在反序列化宇视登录账号信息...");
                //对登录帐号信息进行反序列化
                loginInfo = (LOGIN_INFO_S)Marshal.PtrToStructure(loginInfoPtr, typeof(LOGIN_INFO_S));
                Marshal.FreeHGlobal(loginInfoPtr);
                LogProvider.LogDebug("正在反序列化宇视登录账号信息...成功! 初始化宇视平台成功!");

                LogProvider.LogDebug("正在向宇视平台申请通道数...");
                // Room for 64 PLAY_WND_INFO_S entries, matching the count passed to
                // IMOS_StartPlayer. The buffer is freed right after the call, so the window info
                // written into it is not kept.
                IntPtr cameraHandlePtr = Marshal.AllocHGlobal(64 * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
                startPlayerResult = UniViewSDK.IMOS_StartPlayer(ref loginInfo.stUserLoginIDInfo, 64, cameraHandlePtr);
                Marshal.FreeHGlobal(cameraHandlePtr);
                if (startPlayerResult != 0)
                {
                    LogProvider.LogDebug("正在向宇视平台申请通道数...失败! 错误编码:" + startPlayerResult);
                    // A session without a player is logged out and reported as null, so callers
                    // only ever receive sessions that have a player.
                    UniViewSDK.IMOS_Logout(ref loginInfo.stUserLoginIDInfo);

                    return result;
                }
                else
                {
                    LogProvider.LogDebug("正在向宇视平台申请通道数...成功!");
                    // Both codes are 0 here. UnInitializeUni later reads them as the "player
                    // started" and "logged in" markers.
                    result = new LoginResultWithUni();
                    result.UniCurrentLoginInfo = loginInfo;
                    result.UniLoginErrorCode = loginErrorCode;
                    result.UniStartPlayerResult = startPlayerResult;
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                // If the exception came after a successful login, log out so the platform session
                // is not left open; the result stays null.
                if (loginErrorCode == 0)
                {
                    LogProvider.LogDebug("宇视平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出宇视的平台登录...");
                    var lret = UniViewSDK.IMOS_Logout(ref loginInfo.stUserLoginIDInfo);
                    LogProvider.LogDebug($"宇视平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出宇视的平台登录...{(lret == 0 ? "成功" : "失败")}!");
                    loginErrorCode = 1;
                }
            }
            return result;
        }

        


        #region 处理录像文件查询

        /// <summary>
        /// Pages through IMOS_RecordRetrieval 30 rows at a time and converts each native record to
        /// RecordFileInfo. Example: 75 total rows are read as pages starting at 0, 30 and 60, and
        /// the loop stops once startRow reaches 75.
        /// </summary>
        private static List<RecordFileInfo> OnQueryRecordForUni(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
        {
            var result = new List<RecordFileInfo>();
            try
            {
                // Any non-zero init code, including the 1 set by UnInitializeUni, means the SDK is
                // not usable, so an empty list is returned.
                if (LoginResultWithUni.UniInitErrorCode != 0)
                {
                    LogProvider.LogDebug($"向宇视平台查询摄像机:{cameraCode}从{startTime:yyyy-MM-dd HH:mm:ss}至{endTime:yyyy-MM-dd HH:mm:ss}的远程回远视频失败! 失败原因是:系统未登录到宇视视频平台! 错误代码为:{LoginResultWithUni.UniInitErrorCode}");
                    return result;
                }

                QUERY_PAGE_INFO_S queryPageInfo = new QUERY_PAGE_INFO_S();

                // The fixed-size byte arrays match the native layout: 32 bytes for each time
                // string and for the reserve field. The camera code comes from GetCameraCodeForUni
                // as 48 bytes.
                REC_QUERY_INFO_S queryInfo = new REC_QUERY_INFO_S
                {
                    szReserve = new byte[32],
                    stQueryTimeSlice = new TIME_SLICE_S()
                    {
                        szBeginTime = new byte[32],
                        szEndTime = new byte[32]
                    }
                };
                queryInfo.szCamCode = GetCameraCodeForUni(cameraCode);

                var startTimeString = startTime.ToString("yyyy-MM-dd HH:mm:ss");
                // Writes the "yyyy-MM-dd HH:mm:ss" text, 19 bytes, into the zero-filled 32-byte
                // field; the remaining zeros act as terminators.
                Encoding.Default.GetBytes(startTimeString, 0, Encoding.Default.GetByteCount(startTimeString), queryInfo.stQueryTimeSlice.szBeginTime, 0);
                var endTimeString = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                Encoding.Default.GetBytes(endTimeString, 0, Encoding.Default.GetByteCount(endTimeString), queryInfo.stQueryTimeSlice.szEndTime, 0);

                // One native buffer for a page of up to 30 records and one for the page summary,
                // both reused for every page.
                var recordFileInfos = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * 30);

                var resultPageInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RSP_PAGE_INFO_S)));

                uint startRow = 0;

                uint totalRow = 0;
                do
                {

                    queryPageInfo.ulPageFirstRowNumber = startRow;
                    queryPageInfo.ulPageRowNum = 30;

                    // The session's login ID is copied out, passed by ref, then written back after
                    // the call. Every Uni call in this class follows this read-call-store pattern.
                    var tmpLoginID = GetCurrentUserLoginIDWithUni(category);
                    var ret = UniViewSDK.IMOS_RecordRetrieval(ref tmpLoginID, ref queryInfo, ref queryPageInfo, resultPageInfo, recordFileInfos);
                    SetCurrentUserLoginIDWithUni(category, tmpLoginID);

                    if (ret != 0)
                    {

                        LogProvider.LogDebug($"向宇视平台查询摄像机:{cameraCode}从{startTime:yyyy-MM-dd HH:mm:ss}至{endTime:yyyy-MM-dd HH:mm:ss}的远程回远视频失败! 失败原因是:系统未登录到宇视视频平台! 错误代码为:{ret}");

                        // A failed page ends paging; records from earlier pages stay in the
                        // result.
                        break;
                    }

                    RSP_PAGE_INFO_S rspPageInfo = (RSP_PAGE_INFO_S)Marshal.PtrToStructure(resultPageInfo, typeof(RSP_PAGE_INFO_S));

                    // ulTotalRowNum is the total across all pages; ulRowNum is the number of
                    // records on this page.
                    totalRow = rspPageInfo.ulTotalRowNum;
                    for (var j = 0; j < rspPageInfo.ulRowNum; j++)
                    {
                        // Records lie back to back, so record j starts at base + j ×
                        // sizeof(RECORD_FILE_INFO_S).
                        var recordPtr = new IntPtr(recordFileInfos.ToInt64() + Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * j);
                        var record = (RECORD_FILE_INFO_S)Marshal.PtrToStructure(recordPtr, typeof(RECORD_FILE_INFO_S));
                        result.Add(new RecordFileInfo()
                        {
                            Name = Encoding.Default.GetString(record.szFileName).Trim('\0'),
                            BeginTime = DateTime.Parse(Encoding.Default.GetString(record.szStartTime)),
                            EndTime = DateTime.Parse(Encoding.Default.GetString(record.szEndTime)),
                            FileSize = (int)record.ulSize
                        });
                    }
                    // Advances by the rows actually returned; the loop continues while fewer than
                    // ulTotalRowNum rows have been read.
                    startRow += rspPageInfo.ulRowNum;
                } while (totalRow > startRow);
                Marshal.FreeHGlobal(recordFileInfos);
                Marshal.FreeHGlobal(resultPageInfo);
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }
        /// <summary>
        /// Asks the Hik SDK for all record types in the window and parses the XML it writes into a
        /// 200 KB buffer. Only a return value of -1 counts as failure.
        /// </summary>
        private static List<RecordFileInfo> OnQueryRecordForHik(string cameraCode, DateTime startTime, DateTime endTime)
        {
            var result = new List<RecordFileInfo>();

            LogProvider.LogError(@"正在验证系统是否成功登录到海康视频平台...");

            // Only HikLoginHandle == 0 counts as logged in; otherwise an empty list is returned.
            if (HikLoginHandle != 0)
            {
                LogProvider.LogError(@"正在验证系统是否成功登录到海康视频平台...尚未登录到海康平台!");
                return result;
            }

            // The SDK takes the window as epoch seconds computed by GetTotalSeconds.
            long startTimeSecond = GetTotalSeconds(startTime);
            long endTimeSecond = GetTotalSeconds(endTime);

            int bufferLenth = 204800; //200k
            byte[] recordInfoByteBuffer = new byte[bufferLenth];
            recordInfoByteBuffer.Initialize();

            int recordInfoResult = HikVisionSDK.HikPt_QueryRecord(cameraCode, startTimeSecond, endTimeSecond, recordInfoByteBuffer, bufferLenth, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
            LogProvider.LogDebug(@"正在查询录像...完成。返回值： " + recordInfoResult);
            if (recordInfoResult != -1)
            {
                // Trailing NULs of the unused buffer are trimmed before parsing. The XML is also
                // kept in the static szResultXml.
                szResultXml = Encoding.Default.GetString(recordInfoByteBuffer).Trim('\0');

                // There is no try block here, so malformed XML throws out through QueryRecord.
                result = ConvertToEntity(szResultXml);


            }
            else
            {
                LogHikError("查询录像失败!");
            }
            return result;
        }
        /// <summary>
        /// Runs the same query as OnQueryRecordForHik but without the login check. It returns the
        /// raw XML, or empty on -1, and DownloadMedia builds its segment list from it.
        /// </summary>
        private static string QueryVidioRecordsXml(string cameraCode, DateTime startTime, DateTime endTime)
        {
            string result;

            long startTimeSecond = GetTotalSeconds(startTime);
            long endTimeSecond = GetTotalSeconds(endTime);

            int bufferLenth = 204800; //200k
            byte[] recordInfoByteBuffer = new byte[bufferLenth];
            recordInfoByteBuffer.Initialize();
            int recordInfoResult = HikVisionSDK.HikPt_QueryRecord(cameraCode, startTimeSecond, endTimeSecond, recordInfoByteBuffer, bufferLenth, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
            if (recordInfoResult == -1)
            {
                result = string.Empty;
            }
            else
            {
                result = Encoding.Default.GetString(recordInfoByteBuffer).Trim('\0');
                LogProvider.LogDebug(result);
            }
            return result;
        }
        #endregion

        #region 处理宇视视频平台登录信息
        /// <summary>
        /// get current login for uni
        /// when multi camera control is playing 
        /// </summary>
        /// <returns></returns>
        private static LoginResultWithUni GetCurrentLoginInfoWithUni(CameraCatetory category)
        {
            // Returns null both for an unknown category and for one whose login failed;
            // StartLiveWithUni checks for this before using the session.
            LoginResultWithUni result = null;
            if (UniLoginInfo.ContainsKey(category))
            {
                result = UniLoginInfo[category];
            }
            return result;
        }
        /// <summary>
        /// set current login info for uni
        /// </summary>
        /// <returns></returns>
        private static void SetCurrentLoginInfoWithUni(CameraCatetory category, LoginResultWithUni loginInfo)
        {
            // Only replaces an existing entry; an unknown category is ignored rather than added.
            if (UniLoginInfo.ContainsKey(category))
            {
                UniLoginInfo[category] = loginInfo;
            }
        }
        /// <summary>
        /// get current login for uni
        /// when multi camera control is playing 
        /// </summary>
        /// <returns></returns>
        private static USER_LOGIN_ID_INFO_S GetCurrentUserLoginIDWithUni(CameraCatetory category)
        {
            // Falls back to a default login ID when the category is missing or its login failed,
            // so SDK calls still receive a value.
            var result = new USER_LOGIN_ID_INFO_S();
            if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
            {
                result = UniLoginInfo[category].UniCurrentLoginInfo.stUserLoginIDInfo;
            }
            return result;
        }
        /// <summary>
        /// set current user login id for uni
        /// </summary>
        /// <returns></returns>
        private static void SetCurrentUserLoginIDWithUni(CameraCatetory category, USER_LOGIN_ID_INFO_S usrLoginID)
        {
            // Ignored for a missing or failed category. The login info is read, its ID replaced,
            // and the whole value stored back, so the change lands in the shared entry.
            if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
            {
                var userInfo = UniLoginInfo[category].UniCurrentLoginInfo;
                userInfo.stUserLoginIDInfo = usrLoginID;
                UniLoginInfo[category].UniCurrentLoginInfo = userInfo;
            }
        }
        #endregion

        /// <summary>
        /// Parses the Hik query XML. Each QueryResult/SegmentList/RecordSegment element needs
        /// BeginTime, EndTime, PlayURL and MediaDataLen children; a missing one makes
        /// SelectSingleNode return null, and reading InnerText then throws. PlayURL becomes the
        /// record name.
        /// </summary>
        private static List<RecordFileInfo> ConvertToEntity(string szResultXml)
        {
            var result = new List<RecordFileInfo>();

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(szResultXml);

            var segmentList = xmlDoc.SelectNodes("QueryResult/SegmentList/RecordSegment");
            foreach (XmlNode xmlNode in segmentList)
            {
                var record = new RecordFileInfo();
                record.BeginTime = ConvertToDateTime(xmlNode.SelectSingleNode("BeginTime").InnerText);
                record.EndTime = ConvertToDateTime(xmlNode.SelectSingleNode("EndTime").InnerText);
                record.Name = xmlNode.SelectSingleNode("PlayURL").InnerText;
                record.FileSize = long.Parse(xmlNode.SelectSingleNode("MediaDataLen").InnerText);
                result.Add(record);
            }

            return result;
        }

        /// <summary>
        /// Turns the SDK's "yyyy-MM-ddTHH:mm:ss" text into "yyyy-MM-dd HH:mm:ss" before
        /// DateTime.Parse. Every 'T' is replaced, which leaves numeric timestamps intact.
        /// </summary>
        private static DateTime ConvertToDateTime(string datetimeFormatString)
        {
            datetimeFormatString = datetimeFormatString.Replace("T", " ");
            return DateTime.Parse(datetimeFormatString);
        }

        /// <summary>
        /// Encodes the code with the default code page into a zero-filled 48-byte field. A code
        /// longer than 48 bytes makes CopyTo throw, and null is returned; StartLiveWithUni and
        /// GetScreenShot check for null.
        /// </summary>
        private static byte[] GetCameraCodeForUni(string cameraCode)
        {
            byte[] paramNvrcode = new byte[48];
            try
            {
                paramNvrcode.Initialize();
                var cameraCodeBuffer = Encoding.Default.GetBytes(cameraCode);
                cameraCodeBuffer.CopyTo(paramNvrcode, 0);
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                paramNvrcode = null;
            }
            return paramNvrcode;
        }

        /// <summary>
        /// Converts a local time to seconds since the Unix epoch. The epoch is treated as UTC and
        /// shifted to local time; in UTC+8 it becomes 08:00 local, so 08:00:10 local on that day
        /// gives 10. The current zone offset is applied to the epoch, not to the given time.
        /// </summary>
        private static long GetTotalSeconds(DateTime time)
        {
            DateTime baseTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            var result = (long)(time - baseTime).TotalSeconds;
            return result;
        }

        /// <summary>
        /// Reads the SDK's last error code and turns it into text with
        /// HikVisionSDK.GetErrorMessage, then logs it and raises OnErrorMessage. It must run right
        /// after the failing Hik call so the last error still belongs to that call.
        /// </summary>
        private static void LogHikError(string methodMessage)
        {
            int bufferLength = 512;
            byte[] errorDescription = new byte[bufferLength];
            int errorNumber = HikVisionSDK.HikPt_GetLastError(errorDescription, errorDescription.Length);
            string logInfo = string.Format("{0}；错误编码:{1}，错误描述:{2}", methodMessage, errorNumber, HikVisionSDK.GetErrorMessage(errorNumber));
            LogProvider.LogError(logInfo);

            FireEventForErrorMessage(logInfo);

        }

        /// <summary>
        /// Raises the static OnErrorMessage only when it has subscribers.
        /// </summary>
        private static void FireEventForErrorMessage(string errorMessage)
        {
            OnErrorMessage?.Invoke(errorMessage);
        }
        #endregion

        #region 移动文件到指定文件夹
        /// <summary>
        /// Renames the newest .jpg in the folder to "Hik&lt;ticks&gt;.jpg" in the same folder and
        /// returns the new path. It returns empty when no file is found or the move fails. The
        /// "Hik" prefix means ClearFiles deletes this file at the next Hik snapshot.
        /// </summary>
        private string RepairFile(string shotPicturePath)
        {
            var result = string.Empty;
            try
            {
                var picturePath = GetNewestFile(shotPicturePath, "*.jpg");
                if (!string.IsNullOrWhiteSpace(picturePath))
                {
                    var dirPath = Path.GetDirectoryName(picturePath);
                    var newFilePath = Path.Combine(dirPath, "Hik" + DateTime.Now.Ticks.ToString() + ".jpg");
                    File.Move(picturePath, newFilePath);
                    result = newFilePath;
                }
                else
                {
                    LogProvider.LogError($"未在：[{shotPicturePath}] 中找到任何符合条件的图片!");
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns the path of the file whose later of creation and last-write time is newest, or
        /// empty for an empty or unreadable folder. Example: A (created 10:00, written 10:05) beats
        /// B (created and written 10:03) because 10:05 &gt; 10:03. On ties, the first file listed
        /// wins.
        /// </summary>
        private string GetNewestFile(string dirPath, string filter)
        {
            var result = string.Empty;
            try
            {
                DirectoryInfo d = new DirectoryInfo(dirPath);
                FileInfo[] Files = d.GetFiles(filter);
                FileInfo tmpFile = null;    //文件变量   
                foreach (FileInfo fi in Files)
                {
                    // The first file seeds the comparison; comparing it with itself never replaces
                    // it.
                    if (tmpFile == null)
                    {
                        tmpFile = fi;
                    }
                    DateTime tmpDate = (tmpFile.CreationTime > tmpFile.LastWriteTime) ? tmpFile.CreationTime : tmpFile.LastWriteTime;
                    DateTime fiDate = (fi.CreationTime > fi.LastWriteTime) ? fi.CreationTime : fi.LastWriteTime;
                    if (fiDate > tmpDate)
                    {
                        tmpFile = fi;
                    }
                }
                if (tmpFile != null)
                {
                    result = tmpFile.FullName;
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Deletes every file in saveDir whose name starts with "Hik", which includes snapshots
        /// renamed by RepairFile; other files are kept. Any I/O error stops the loop and is only
        /// logged.
        /// </summary>
        private void ClearFiles(string saveDir)
        {
            try
            {
                var files = Directory.GetFiles(saveDir);
                foreach (var file in files)
                {
                    var shortName = Path.GetFileNameWithoutExtension(file);
                    if (shortName.StartsWith("Hik"))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
        }

        #endregion

        #region 实时预览

        #region 旧接口为开启摄像机的实时预览
        /// <summary>
        /// Starts the live view for a camera. The category, code and stream type are stored on the
        /// instance first because the start helpers read them from there. GG_HIK_VISION is mapped
        /// to GG_UNI_VIEW before it is stored, so live views use the Uni session of that category.
        /// </summary>
        public ResultMessage StartLive(string cameraCode, CameraCatetory category, string streamType = "0")
        {
            ResultMessage result = new ResultMessage()
            {
                IsSuccess = false, ErrorMessage = "系统中出现未知错误"
            };

            try
            {
                if (category == CameraCatetory.GG_HIK_VISION)
                    category = CameraCatetory.GG_UNI_VIEW;
                this.CameraCode = cameraCode;
                this.currentCameraCatetory = category;

                this.StreamType = streamType;
                // A null or empty stream type becomes "2", while the parameter's default value is
                // "0".
                if (string.IsNullOrEmpty(streamType))
                    this.StreamType = "2";
                LogProvider.LogDebug($"码流设置为：{this.StreamType}");

                if (CheckIsHikCamera(category))
                {
                    result = StartLiveWithHik();
                }
                else
                {
                    result = StartLiveWithUni();
                }
                return result;
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = ex.Message
                };
                return result;
            }
            finally
            {
                // The finally block reads the result assigned in try or catch. Only a successful
                // start marks the pane as playing and adds it to GlobalCameraControls.
                if (result.IsSuccess)
                {
                    IsLiveVedioPlaying = true;
                    RegeistCameraControlToGlobalCache(this);
                }
            }
        }

        #endregion

        #region 停止所有实时预览
        /// <summary>
        /// Stops the live view through the SDK that started it. The outer finally always runs, even
        /// when the pane was not playing or an exception was caught. It clears IsLiveVedioPlaying,
        /// removes the pane from GlobalCameraControls and empties CameraCode, which is what lets
        /// StopAllLive finish.
        /// </summary>
        public ResultMessage StopLive(bool isKeepingScreen = false)
        {
            try
            {
                ResultMessage result;
                try
                {
                    if (!this.IsLiveVedioPlaying)
                    {
                        LogProvider.LogDebug($"当前摄像机{this.CameraCode}没有启动实时视频播放. 您停止实时视频的操作被系统终止.");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "实时视频未启动"
                        };
                        return result;
                    }

                    if (CheckIsHikCamera(currentCameraCatetory))
                    {
                        result = StopLiveForHik();
                        LogProvider.LogDebug($"海康摄像头：{this.CameraCode}，停止实时预览：{(result.IsSuccess ? "成功" : "失败")}");
                    }
                    else
                    {
                        result = StopLiveForUni();
                        LogProvider.LogDebug($"宇视摄像头：{this.CameraCode}，停止实时预览：{(result.IsSuccess ? "成功" : "失败")}");
                    }


                    return result;
                }
                catch (Exception ex)
                {
                    LogProvider.LogError(ex.ToString());
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = ex.Message
                    };
                    return result;
                }
            }
            finally
            {
                // Unless the caller wants the last frame kept, pending window messages are
                // processed and the control is repainted so the stopped video is cleared.
                if (!isKeepingScreen)
                {
                    //Delete do not used screen
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Refresh();
                }
                IsLiveVedioPlaying = false;
                this.UnRegeistCameraControlToGlobalCache(this);
                this.CameraCode = string.Empty;
            }
        }
        #endregion

        #region 外部调用方法of Download 实时预览

        /// <summary>
        /// Downloads recordings in the time window to filePath. Hik: query the record XML, clip
        /// segments to the window, hand them to HikPt_DownloadCenter, then watch the growing file
        /// on a background thread. Uni: only the first matching record is downloaded. A Uni query
        /// with no records, or any exception, returns the initial failure result.
        /// </summary>
        public ResultMessage DownloadMedia(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime, string filePath)
        {
            var result = new ResultMessage()
            {
                IsSuccess = false, ErrorMessage = "海康录像下载失败"
            };
            try
            {
                if (CheckIsHikCamera(category))
                {
                    this.fileNameForDownLoadWithHik = filePath;

                    string recordXml = QueryVidioRecordsXml(cameraCode, startTime, endTime);
                    if (string.IsNullOrWhiteSpace(recordXml))
                    {

                        return result;
                    }

                    long fileSize = 0;
                    // Segments are parsed so GetSegmentsXml can clip them; fileSize receives the
                    // clipped total, which serves as the 100% mark for progress.
                    var recordSegList = ConvertToRecordSegment(recordXml);

                    var downloadXmlString = GetSegmentsXml(recordSegList, startTime, endTime, cameraCode, filePath, out fileSize);

                    DOWNLOAD_PARAM downloadParam;
                    downloadParam.sCamIndex = cameraCode;
                    // The timestamps use the same "yyyy-MM-ddTHH:mm:ss.fff" form as the segment
                    // XML.
                    downloadParam.sTmFrom = $"{startTime:yyyy-MM-ddTHH:mm:ss.fff}";
                    downloadParam.sTmTo = $"{endTime:yyyy-MM-ddTHH:mm:ss.fff}";
                    downloadParam.sSegUrl = downloadXmlString;

                    // Captured before the call so the monitor ignores .mp4 files created earlier.
                    var startDownloadTime = DateTime.Now;
                    var downloadResult = HikVisionSDK.HikPt_DownloadCenter(ref downloadParam);

                    if (downloadResult != 0)
                    {
                        result.IsSuccess = false; result.ErrorMessage = "海康录像下载失败";

                        return result;
                    }
                    else
                    {
                        // Built from the camera index and the window's start time in
                        // yyyyMMddHHmmss form; combined with filePath, it gives the path the
                        // monitor searches and the FileName returned.
                        var tmpFileName = downloadParam.sCamIndex + "_"
                        + startTime.ToString("yyyyMMddHHmmss") + "-"
                        + startTime.ToString("yyyyMMddHHmmss");

                        var fileInfo = new HikFileInfoForDownload();
                        fileInfo.FilePath = Path.GetFullPath(Path.Combine(filePath, tmpFileName));
                        fileInfo.IncludeInFileName = cameraCode;
                        fileInfo.FileSize = fileSize;
                        fileInfo.TimeForDownloadStart = startDownloadTime;
                        // A background thread, so an unfinished download does not keep the process
                        // alive. Progress arrives through OnDownloadPos on that thread, not the UI
                        // thread.
                        var monitorThread = new Thread(OnMonitorProcessForDownload);
                        monitorThread.IsBackground = true;
                        monitorThread.Start(fileInfo);

                        result.IsSuccess = true;
                        result.ErrorMessage = string.Empty;
                        result.FileName = fileInfo.FilePath;

                    }
                }
                else
                {
                    LogProvider.LogDebug($"正在查询宇视频视频: {cameraCode}; 开始时间：{startTime}-->{endTime}");
                    // For Uni, records are queried as native structs because the download needs
                    // their file name bytes.
                    var recordInfos = OnQueryRecordWithStructListForUni(category, cameraCode, startTime, endTime);
                    LogProvider.LogDebug($"正在查询宇视频视频: {cameraCode}; 开始时间：{startTime}-->{endTime}.. 查询到视频数量:{recordInfos.Count}");
                    if (recordInfos.Count > 0)
                    {
                        LogProvider.LogDebug($"开始下载视频文件: {recordInfos[0].szFileName}");
                        return OnStartDownLoadForUni(recordInfos[0], category, cameraCode, startTime, endTime, filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }


        /// <summary>
        /// Progress loop for a Hik download: find the file, then poll its size and report size
        /// divided by expected size. It ends when the size reaches the expected total or has not
        /// grown for 20 seconds, then reports 1.0 either way. Example: 250,000 of 1,000,000 bytes
        /// reports 0.25.
        /// </summary>
        private void OnMonitorProcessForDownload(object obj)
        {
            try
            {
                var fileInfo = obj as HikFileInfoForDownload;

                var filefullPath = GetFileFullName(fileInfo.FilePath, fileInfo.IncludeInFileName, fileInfo.TimeForDownloadStart);
                // No file appeared within GetFileFullName's 20-second wait, so no progress is
                // reported at all.
                if (string.IsNullOrWhiteSpace(filefullPath))
                    return;

                long curSize = 0;
                var lastChangeDatetime = DateTime.Now;
                // lastChangeDatetime moves forward on every growth, so the 20-second limit counts
                // idle time only.
                while (curSize < fileInfo.FileSize && lastChangeDatetime > DateTime.Now.AddSeconds(-20))
                {
                    var tmpInfo = new System.IO.FileInfo(filefullPath);
                    var tmpSize = tmpInfo.Length;
                    if (tmpSize > curSize)
                    {
                        lastChangeDatetime = DateTime.Now;
                        curSize = tmpSize;

                        this.OnDownloadPos?.Invoke(filefullPath, 1.0 * curSize / fileInfo.FileSize);

                    }
                    else
                    {
                        // When the file grew, the loop polls again at once; it only sleeps a
                        // second while the size is unchanged.
                        Thread.Sleep(1000);
                    }
                }

                this.OnDownloadPos?.Invoke(filefullPath, 1.0);

            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }

        }
        /// <summary>
        /// Polls once a second for up to 20 seconds. In each subdirectory of filePath whose path
        /// contains includeContent, it returns the first .mp4 whose name contains it and whose
        /// creation time is not before startTime; it returns null on timeout. A missing filePath
        /// makes GetDirectories throw, and the caller logs the exception.
        /// </summary>
        private string GetFileFullName(string filePath, string includeContent, DateTime startTime)
        {
            var endTime = DateTime.Now.AddSeconds(20);

            while (DateTime.Now < endTime)
            {
                Thread.Sleep(1000);
                var dirs = Directory.GetDirectories(filePath);
                for (var i = 0; i < dirs.Length; i++)
                {
                    var dir = dirs[i];
                    if (!dir.Contains(includeContent))
                        continue;

                    var filePaths = Directory.GetFiles(dir, "*.mp4");
                    for (var j = 0; j < filePaths.Length; j++)
                    {
                        var temFile = filePaths[j];
                        var shortName = Path.GetFileNameWithoutExtension(temFile);
                        if (!shortName.Contains(includeContent))
                            continue;

                        var tmpInfo = new FileInfo(temFile);
                        if (tmpInfo.CreationTime < startTime)
                            continue;

                        return temFile;
                    }

                }
            }

            return null;
        }
        /// <summary>
        /// Parses the Hik query XML into RecordSegment values that hold every field needed to
        /// rebuild a download request. On a parse error it logs and returns the segments read so
        /// far.
        /// </summary>
        private List<RecordSegment> ConvertToRecordSegment(string szResultXmlForSearch)
        {
            var result = new List<RecordSegment>();

            try
            {

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(szResultXmlForSearch);

                var segmentList = xmlDoc.SelectNodes("/QueryResult/SegmentList/RecordSegment");
                foreach (XmlNode xmlNode in segmentList)
                {
                    var record = new RecordSegment();
                    record.BeginTime = ConvertToDateTime(xmlNode.SelectSingleNode("BeginTime").InnerText);
                    record.EndTime = ConvertToDateTime(xmlNode.SelectSingleNode("EndTime").InnerText);
                    record.RecordType = Convert.ToInt32(xmlNode.SelectSingleNode("RecordType").InnerText);
                    record.MediaDataLen = Convert.ToInt64(xmlNode.SelectSingleNode("MediaDataLen").InnerText);
                    record.IsLocked = Convert.ToInt32(xmlNode.SelectSingleNode("IsLocked").InnerText);
                    record.PlayURL = xmlNode.SelectSingleNode("PlayURL").InnerText;
                    result.Add(record);
                }
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds the SegmentList XML that HikPt_DownloadCenter receives. Segments reaching outside
        /// the search window have their begin and end cut to the window, and their MediaDataLen
        /// scaled by the share of duration kept; fileSize totals the scaled lengths. DownloadMedia
        /// passes the camera code as strFileName, which goes into SaveFileName.
        /// </summary>
        private string GetSegmentsXml(List<RecordSegment> pQueryResult, DateTime searchBegin, DateTime searchEnd, string strFileName, string strFilePath, out long fileSize)
        {
            fileSize = 0;
            var xmlDoc = new XmlDocument();
            XmlNode segmentListXml = xmlDoc.CreateElement("SegmentList");
            foreach (var segInfo in pQueryResult)
            {
                XmlNode seg = xmlDoc.CreateElement("RecordSegment");
                long lens = segInfo.MediaDataLen;

                var beginResult = segInfo.BeginTime.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                var endResult = segInfo.EndTime.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                var beginTime2 = segInfo.BeginTime;
                var endTime2 = segInfo.EndTime;

                // Example: a 600-second, 1000-byte segment that starts 5 minutes before
                // searchBegin keeps 300 of 600 seconds, so lens becomes 500 and the begin moves to
                // searchBegin.
                if (segInfo.BeginTime < searchBegin)
                {
                    beginResult = searchBegin.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                    var et = segInfo.EndTime;

                    lens = valid_medialens(lens, et - beginTime2, et - searchBegin);
                    beginTime2 = searchBegin;
                }
                // Continuing the example: with searchEnd 3 minutes after the new begin, the
                // remaining 300 seconds shrink to 180, so 500 becomes 300. beginTime2 already
                // holds the clipped begin, so the two scalings combine correctly.
                if (segInfo.EndTime > searchEnd)
                {
                    endResult = searchEnd.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                    lens = valid_medialens(lens, endTime2 - beginTime2, searchEnd - beginTime2);
                }
                seg.AppendChild(CreateXmlNode(xmlDoc, "BeginTime", beginResult));
                seg.AppendChild(CreateXmlNode(xmlDoc, "EndTime", endResult));
                seg.AppendChild(CreateXmlNode(xmlDoc, "RecordType", segInfo.RecordType.ToString()));
                seg.AppendChild(CreateXmlNode(xmlDoc, "MediaDataLen", lens.ToString()));
                seg.AppendChild(CreateXmlNode(xmlDoc, "IsLocked", segInfo.IsLocked.ToString()));
                seg.AppendChild(CreateXmlNode(xmlDoc, "PlayURL", segInfo.PlayURL));
                seg.AppendChild(CreateXmlNode(xmlDoc, "SaveFilePath", strFilePath));
                seg.AppendChild(CreateXmlNode(xmlDoc, "SaveFileName", strFileName));
                segmentListXml.AppendChild(seg);
                fileSize += lens;
            }
            xmlDoc.AppendChild(segmentListXml);
            return xmlDoc.OuterXml;
        }


        /// <summary>
        /// Scales a byte count by newRange/oldRange in seconds, truncating toward zero. A
        /// zero-length oldRange gives a non-finite ratio.
        /// </summary>
        private long valid_medialens(long lens, TimeSpan oldRange, TimeSpan newRange)
        {
            return (long)(lens * (newRange.TotalSeconds / oldRange.TotalSeconds));
        }

        /// <summary>
        /// Sets InnerText rather than InnerXml, so values such as PlayURL are escaped instead of
        /// parsed as markup.
        /// </summary>
        private XmlNode CreateXmlNode(XmlDocument xmlDoc, string elementName, string innerXml)
        {
            XmlElement element = xmlDoc.CreateElement(elementName);
            element.InnerText = innerXml;
            return element;
        }


        #region Download For UNI
        /// <summary>
        /// Uni download of one record: resolve its URL, open a download channel (UDP, normal speed,
        /// TS file named from fileName), set the decoder tag, start, then poll progress on a
        /// background task. Each SDK call updates the shared login ID, and the first non-zero code
        /// stops the sequence with a failure result.
        /// </summary>
        private ResultMessage OnStartDownLoadForUni(RECORD_FILE_INFO_S fileInfo, CameraCatetory category, string cameraCode, DateTime beginTime, DateTime endTime, string fileName)
        {
            var result = new ResultMessage();

            try
            {
                var tmpLoginID = GetCurrentUserLoginIDWithUni(category);

                // Begin and end are written as UTF-8 "yyyy-MM-dd HH:mm:ss" text into 32-byte
                // zero-filled fields.
                var paramStartTime = new byte[32];
                var beginTimeString = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
                Encoding.UTF8.GetBytes(beginTimeString).CopyTo(paramStartTime, 0);
                var paramEndTime = new byte[32];
                var endTimeString = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                Encoding.UTF8.GetBytes(endTimeString).CopyTo(paramEndTime, 0);

                TIME_SLICE_S stTimeSlice = new TIME_SLICE_S()
                {
                    szBeginTime = paramStartTime,
                    szEndTime = paramEndTime
                };

                GET_URL_INFO_S stPlayback = new GET_URL_INFO_S()
                {
                    szCamCode = GetCameraCodeForUni(cameraCode),
                    szFileName = fileInfo.szFileName,
                    stRecTimeSlice = stTimeSlice,
                    szClientIp = tmpLoginID.szUserIpAddress
                };



                // Receives the download handle from IMOS_OpenDownload; the decoder-tag and start
                // calls pass it back.
                byte[] szDownloadId = new byte[48];
                URL_INFO_S urlInfo2 = new URL_INFO_S();

                var ulRet = UniViewSDK.IMOS_GetRecordFileURL(ref tmpLoginID, ref stPlayback, ref urlInfo2);

                SetCurrentUserLoginIDWithUni(category, tmpLoginID);

                if (ulRet != 0)
                {
                    LogProvider.LogDebug("宇视平台获取文件URL失败! 错误代码: " + ulRet);
                    result.IsSuccess = false;
                    result.ErrorMessage = "宇视平台获取文件URL失败";
                    return result;
                }

                //open download channel
                ulRet = UniViewSDK.IMOS_OpenDownload(ref tmpLoginID, urlInfo2.szURL, urlInfo2.stVodSeverIP.szServerIp, urlInfo2.stVodSeverIP.usServerPort, XP_PROTOCOL_E.XP_PROTOCOL_UDP, XP_DOWN_MEDIA_SPEED_E.XP_DOWN_MEDIA_SPEED_ONE, Encoding.Default.GetBytes(fileName), XP_MEDIA_FILE_FORMAT_E.XP_MEDIA_FILE_TS, szDownloadId);

                SetCurrentUserLoginIDWithUni(category, tmpLoginID);
                if (ulRet != 0)
                {
                    LogProvider.LogDebug("宇视平台打开下载通道失败! 错误代码: " + ulRet);
                    result.IsSuccess = false;
                    result.ErrorMessage = "宇视平台打开下载通道失败";
                    return result;
                }

                ulRet = UniViewSDK.IMOS_SetDecoderTag(ref tmpLoginID, szDownloadId, urlInfo2.szDecoderTag);

                SetCurrentUserLoginIDWithUni(category, tmpLoginID);
                if (ulRet != 0)
                {
                    LogProvider.LogDebug("宇视平台设置解码失败! 错误代码: " + ulRet);
                    result.IsSuccess = false;
                    result.ErrorMessage = "宇视平台设置解码失败";
                    return result;
                }

                //START the downloadfile
                ulRet = UniViewSDK.IMOS_StartDownload(ref tmpLoginID, szDownloadId);

                SetCurrentUserLoginIDWithUni(category, tmpLoginID);
                if (ulRet != 0)
                {
                    LogProvider.LogDebug("从宇视平台下载失败! 错误代码: " + ulRet);
                    result.IsSuccess = false;
                    result.ErrorMessage = "从宇视平台下载失败";
                    return result;
                }

                // The polling calls take the handle as a string decoded from the same bytes.
                string downloadId = System.Text.Encoding.UTF8.GetString(szDownloadId);

                // Polls once a second. Progress is (reported time − begin) / (end − begin); for
                // example, begin 10:00, end 10:10 and reported 10:04 give 0.4. It is reported
                // under the file name plus ".ts". Polling stops when the reported time reaches
                // endTime or the call fails, and 1 is raised at the end unless an error occurred.
                Task.Factory.StartNew(() =>
                 {
                     byte[] szDownloadTime = new byte[32];
                     var lastActiveDateTime = DateTime.MinValue;
                     var hasError = false;
                     var lastPercent = 0.0;
                     while (lastActiveDateTime < endTime)
                     {
                         Thread.Sleep(1000);
                         ulRet = UniViewSDK.IMOS_GetDownloadTime(ref tmpLoginID, downloadId, szDownloadTime);
                         SetCurrentUserLoginIDWithUni(category, tmpLoginID);
                         if (ulRet == 0)
                         {
                             var dateString = Encoding.UTF8.GetString(szDownloadTime);
                             if (!string.IsNullOrWhiteSpace(dateString))
                             {
                                 lastActiveDateTime = Convert.ToDateTime(dateString);
                                 var tmpSpan = lastActiveDateTime - beginTime;
                                 var tmpSpan2 = endTime - beginTime;
                                 lastPercent = tmpSpan.TotalSeconds / tmpSpan2.TotalSeconds;

                                 this.OnDownloadPos?.Invoke(fileName + ".ts", lastPercent);
                             }
                         }
                         else
                         {
                             // The code treats 1883 as completion; only other codes set hasError,
                             // and polling ends either way.
                             if (ulRet != 1883)//表示下载已经完成，跳出循环即可
                             {
                                 hasError = true;
                                 LogProvider.LogError("下载宇视摄像机的视频失败. 错误编码: " + ulRet);
                             }
                             break;
                         }
                     }
                     if (!hasError)
                     {
                         this.OnDownloadPos?.Invoke(fileName + ".ts", 1);
                     }
                 });


                // Success only means the download started; completion arrives later through
                // OnDownloadPos.
                result.IsSuccess = true;
                result.FileName = fileName + ".ts";
                result.ErrorMessage = string.Empty;



            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessage = "宇视平台下载失败：" + ex.Message;

            }
            return result;
        }
        #endregion


        #region StartLive For Uni Or Hik
        /// <summary>
        /// Acquires a Uni channel, binds it to this control's window handle and starts the monitor
        /// for the camera. Any failure after the channel is acquired frees it and nulls
        /// UniCurrentChannelCodeBytesForLive, so the next start begins without a held channel.
        /// </summary>
        private ResultMessage StartLiveWithUni()
        {
            ResultMessage result;

            // StartLive sets IsLiveVedioPlaying only after success, so a running view must be
            // stopped before another start.
            if (this.IsLiveVedioPlaying)
            {
                LogProvider.LogDebug($"系统检测到当前播放窗口正在播放摄像机{this.CameraCode}的实时视频,你的操作被系统终止. 请先停止实时视频!");
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "需要先停止视频播放"
                };
                return result;
            }

            LogProvider.LogDebug($"启动实时视频:{this.CameraCode}播放程序...");
            var loginInfo = GetCurrentLoginInfoWithUni(currentCameraCatetory);

            // A missing or failed session for the pane's category ends the start here, before any
            // SDK call.
            if (loginInfo == null || loginInfo.UniLoginErrorCode != 0)
            {
                LogProvider.LogDebug("尚未成功登录到宇视平台");
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "尚未成功登录到宇视平台"
                };
                return result;
            }

            this.UniCurrentChannelCodeBytesForLive = GetChannelCodeForUni();
            // GetChannelCodeForUni returns null on failure; in that case no channel is held and
            // nothing needs freeing.
            if (this.UniCurrentChannelCodeBytesForLive == null)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "获取视频通道失败"
                };
                return result;
            }
            var cameraCodeByte = GetCameraCodeForUni(CameraCode);
            if (cameraCodeByte == null)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = $"宇视摄像头编号[{CameraCode}]转码失败!"
                };
                OnFreeChannelCodeForUni();
                return result;
            }

            LogProvider.LogDebug($"正在绑定摄像头{this.CameraCode}的播放控件...");
            var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
            // The video is rendered into this control's own window handle.
            var bindResult = UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, this.Handle);
            SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
            if (bindResult != 0)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = $"设置摄像头{this.CameraCode}播放控件失败!"
                };
                OnFreeChannelCodeForUni();
                return result;
            }

            LogProvider.LogDebug($"开始播放摄像头{this.CameraCode}的实时视频...");

            uint iStreamType = 0;
            if (uniStreamType.ContainsKey(StreamType)) iStreamType = uniStreamType[StreamType];
            var playResult = UniViewSDK.IMOS_StartMonitor(ref tmpLoginID, cameraCodeByte, this.UniCurrentChannelCodeBytesForLive, iStreamType, 0);
            SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
            if (playResult != 0)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = $"播放[{CameraCode}]的实时视频失败! 错误代码:{playResult}"
                };
                OnFreeChannelCodeForUni();
                return result;
            }
            LogProvider.LogDebug($"宇视摄像头:{this.CameraCode}的实时预览成功!");
            result = new ResultMessage()
            {
                IsSuccess = true, ErrorMessage = string.Empty
            };
            return result;
        }

        /// <summary>
        /// Starts the Hik preview into this control's window, with the stream mapped from
        /// StreamType (e.g. "1" → 0, unknown → -1). The returned session is kept in
        /// previewResponseForHik for stopping and snapshots.
        /// </summary>
        private ResultMessage StartLiveWithHik()
        {
            ResultMessage result = new ResultMessage();
            int stream = -1;
            if (hikStreamType.ContainsKey(StreamType)) stream = hikStreamType[StreamType];
            this.previewResponseForHik = HikVisionSDK.HikPt_StartPreview(this.CameraCode, this.Handle, null, IntPtr.Zero, stream);
            if (this.previewResponseForHik == -1)
            {
                LogHikError($"海康摄像头：{this.CameraCode}的实时预览失败!");
                result.IsSuccess = false; result.ErrorMessage = "实时预览失败!";
                return result;

            }
            LogProvider.LogDebug($"海康摄像头:{this.CameraCode}的实时预览成功!");
            result.IsSuccess = true; result.ErrorMessage = string.Empty;
            return result;
        }

        /// <summary>
        /// Asks the SDK for a free channel code, which it writes as an ANSI string into a buffer
        /// the size of 64 PLAY_WND_INFO_S entries. The code is returned as UTF-8 bytes, or null on
        /// any failure.
        /// </summary>
        private byte[] GetChannelCodeForUni()
        {
            byte[] result = null;
            try
            {
                LogProvider.LogDebug("系统正在获取视频通道信息...");
                IntPtr channelCodePtr = Marshal.AllocHGlobal(64 * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
                var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                uint ret = UniViewSDK.IMOS_GetChannelCode(ref tmpLoginID, channelCodePtr);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (ret == 0)
                {
                    string channelCode = Marshal.PtrToStringAnsi(channelCodePtr);
                    result = Encoding.UTF8.GetBytes(channelCode);
                    LogProvider.LogDebug("系统正在获取视频通道信息...成功!");
                }
                else
                {
                    LogProvider.LogError($"系统正在获取视频通道信息...失败! 错误编码:{ret}");
                }
                Marshal.FreeHGlobal(channelCodePtr);
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                result = null;
            }
            return result;
        }
        #endregion

        #region StopLive For Uni Or Hik
        /// <summary>
        /// Reverses StartLiveWithUni: stop play, stop monitor, free the channel. The session for
        /// the category must exist; a null session throws, and StopLive catches the exception. A
        /// failed stop step frees the channel and nulls it before returning.
        /// </summary>
        private ResultMessage StopLiveForUni()
        {
            ResultMessage result;

            LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(currentCameraCatetory);

            LogProvider.LogDebug($"启动停止实时视频:{this.CameraCode}播放程序...");
            if (loginInfo.UniLoginErrorCode != 0)
            {
                LogProvider.LogDebug("尚未成功登录到宇视平台");
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "尚未成功登录到宇视平台"
                };
                return result;
            }

            LogProvider.LogDebug($"正在关闭视频{this.CameraCode}播放器, 通道编号:{BitConverter.ToString(this.UniCurrentChannelCodeBytesForLive)}...");

            var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
            var closed = UniViewSDK.IMOS_StopPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive);
            SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
            if (closed != 0)
            {
                LogProvider.LogDebug($"正在关闭视频{this.CameraCode}播放器...失败! 错误代码:{closed}");
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "关闭视频流通道失败"
                };
                OnFreeChannelCodeForUni();
                return result;
            }

            LogProvider.LogDebug($"正在停止视频{this.CameraCode}播放...");
            var playResult = UniViewSDK.IMOS_StopMonitor(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, 0);
            SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
            if (playResult != 0)
            {
                LogProvider.LogDebug($"正在停止视频{this.CameraCode}播放...失败! 错误代码:{playResult}");
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = "关闭视频流通道失败"
                };
                OnFreeChannelCodeForUni();
                return result;
            }

            LogProvider.LogDebug($"正在关闭摄像头{this.CameraCode}的视频通道...");
            // The free result is not checked; success is reported once play and monitor have
            // stopped.
            UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive);
            SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);

            LogProvider.LogDebug($"启动停止实时视频:{this.CameraCode}播放程序...成功!");
            result = new ResultMessage()
            {
                IsSuccess = true, ErrorMessage = string.Empty
            };
            return result;

        }
        /// <summary>
        /// Stops the preview session returned by HikPt_StartPreview; a return of 0 means success.
        /// </summary>
        private ResultMessage StopLiveForHik()
        {
            ResultMessage result = new ResultMessage();
            int error = HikVisionSDK.HikPt_StopPreview(this.previewResponseForHik);
            if (error == 0)
            {
                result.IsSuccess = true; result.ErrorMessage = string.Empty;
                return result;
            }
            else
            {
                LogHikError("停止实时预览失败!");
                result.IsSuccess = false; result.ErrorMessage = "预览失败!";
                return result;
            }
        }
        #endregion
        #endregion
        #endregion

        #region 视频回放

        /// <summary>
        /// Starts playback of recordings between startTime and endTime. A pane already playing is
        /// refused; otherwise StopVod first clears leftovers unless isKeepingScreen is set. Hik
        /// passes the query XML to HikPt_StartPlayBack. Uni plays only the first record found: URL,
        /// channel, VOD stream, window, decode callback, play, freeing the channel if window
        /// binding or play fails.
        /// </summary>
        public ResultMessage StartVod(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime, bool isKeepingScreen = false)
        {
            ResultMessage result = new ResultMessage();
            result.IsSuccess = false;
            try
            {
                if (this.IsVodPlaying)
                {
                    result.ErrorMessage = "当前窗口正在回放视频: " + cameraCode;
                    return result;
                }
                if (!isKeepingScreen)
                {
                    // StopVod also empties CameraCode and stops the timer, so the code is set
                    // again right after.
                    StopVod(isKeepingScreen);
                }
                this.CameraCode = cameraCode;
                this.currentCameraCatetory = category;

                if (CheckIsHikCamera(currentCameraCatetory))
                {
                    // Only HikLoginHandle 0 counts as logged in.
                    if (HikLoginHandle != 0)
                    {
                        result.ErrorMessage = "当前系统未登录到海康平台";
                        result.IsSuccess = false;
                        return result;
                    }
                    long startTimeSecond = GetTotalSeconds(startTime);
                    long endTimeSecond = GetTotalSeconds(endTime);
                    // The query XML is passed directly to HikPt_StartPlayBack as its segment
                    // source; it is an empty string when the query failed.
                    szResultXml = QueryResultXmlForHikVideo(this.CameraCode, startTime, endTime);
                    this.playBackLInstanceForHik = HikVisionSDK.HikPt_StartPlayBack(this.Handle, szResultXml, startTimeSecond, endTimeSecond, null, IntPtr.Zero);
                    if (this.playBackLInstanceForHik < 0)
                    {
                        LogHikError("回放录像失败!");
                        result.IsSuccess = false;
                        result.ErrorMessage = "回放录像失败";
                        return result;
                    }
                    this.IsVodPlaying = true;
                    result.IsSuccess = true;
                    result.ErrorMessage = $"[{startTime:yyyy-MM-dd HH:mm:ss}] -- [{endTime:yyyy-MM-dd HH:mm:ss}]";
                    return result;
                }

                // Set early here and cleared again on every Uni failure path below.
                this.IsVodPlaying = true;
                var loginResult = GetCurrentLoginInfoWithUni(currentCameraCatetory);
                // GetCurrentLoginInfoWithUni returns null for a missing or failed session. Reading
                // from null throws, and the catch returns the exception message.
                var tmpLoginID = loginResult.UniCurrentLoginInfo.stUserLoginIDInfo;
                // A player start code other than 0 means the session cannot play video.
                if (loginResult.UniStartPlayerResult != 0)
                {
                    result.ErrorMessage = "当前系统未登录到宇视平台";
                    this.IsVodPlaying = false;
                    return result;
                }

                // Releases a channel left over from an earlier playback before a new one is taken.
                if (this.UniCurrentChannelCodeBytesForVod != null)
                {
                    UniViewSDK.IMOS_StopPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    this.UniCurrentChannelCodeBytesForVod = null;
                }

                this.recordInfosForUni = OnQueryRecordWithStructListForUni(currentCameraCatetory, cameraCode, startTime, endTime);
                if (this.recordInfosForUni == null || this.recordInfosForUni.Count < 1)
                {
                    result.ErrorMessage = "未查询到摄像机在选中时间段内的任务录像";
                    this.IsVodPlaying = false;
                    return result;
                }

                var recordInfo = this.recordInfosForUni[0];
                GET_URL_INFO_S urlQueryInfo = new GET_URL_INFO_S();
                urlQueryInfo.szCamCode = GetCameraCodeForUni(cameraCode);
                urlQueryInfo.szClientIp = tmpLoginID.szUserIpAddress;
                urlQueryInfo.szFileName = recordInfo.szFileName;
                urlQueryInfo.stRecTimeSlice = new TIME_SLICE_S();
                urlQueryInfo.stRecTimeSlice.szBeginTime = new byte[32];
                urlQueryInfo.stRecTimeSlice.szEndTime = new byte[32];
                // The record's own time range, not the requested window, is copied into the URL
                // request.
                Array.Copy(recordInfo.szStartTime, urlQueryInfo.stRecTimeSlice.szBeginTime, recordInfo.szStartTime.Length);
                Array.Copy(recordInfo.szEndTime, urlQueryInfo.stRecTimeSlice.szEndTime, recordInfo.szEndTime.Length);

                LogProvider.LogDebug("正在查询摄像机回放视频的URL信息...");
                URL_INFO_S urlInfo = new URL_INFO_S();
                uint urlResult = UniViewSDK.IMOS_GetRecordFileURL(ref tmpLoginID, ref urlQueryInfo, ref urlInfo);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (urlResult != 0)
                {
                    LogProvider.LogError("正在查询摄像机回放视频的URL信息...失败! 错误编码:" + urlResult);
                    result.ErrorMessage = "查询摄像机回放视频的URL信息失败";
                    this.IsVodPlaying = false;
                    return result;
                }
                LogProvider.LogDebug("正在查询摄像机回放视频的URL信息...成功!");

                LogProvider.LogDebug("正在打开宇视摄像机回放视频流...");
                this.UniCurrentChannelCodeBytesForVod = GetChannelCodeForUni();
                // The VOD stream uses TCP, while the Uni download uses UDP.
                uint openResult = UniViewSDK.IMOS_OpenVodStream(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, urlInfo.szURL, urlInfo.stVodSeverIP.szServerIp, urlInfo.stVodSeverIP.usServerPort, (uint)XP_PROTOCOL_E.XP_PROTOCOL_TCP);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (openResult != 0)
                {
                    LogProvider.LogError("正在打开宇视摄像机回放视频流...失败! 错误编码:" + openResult);
                    result.ErrorMessage = "打开宇视摄像机回放视频流失败";
                    this.IsVodPlaying = false;
                    return result;
                }
                LogProvider.LogDebug("正在打开宇视摄像机回放视频流...成功!");

                LogProvider.LogError("正在设置宇视摄像机回放视频的播放器...");
                uint bindResult = UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, this.Handle);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (bindResult != 0)
                {
                    OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForVod);
                    this.UniCurrentChannelCodeBytesForVod = null;
                    LogProvider.LogError("正在设置宇视摄像机回放视频的播放器...失败!");
                    result.ErrorMessage = "设置宇视频摄像机播放器失败";
                    this.IsVodPlaying = false;
                    return result;
                }
                LogProvider.LogDebug("正在设置宇视摄像机回放视频的播放器...成功!");

                // The delegate is stored in a field before its function pointer is taken;
                // OnDecodeVideoForUni itself has an empty body.
                this.uniDecodeVideoCallback = new UniViewSDK.StreamCallbackPf(OnDecodeVideoForUni);
                IntPtr decodeCallbackPtr = Marshal.GetFunctionPointerForDelegate(this.uniDecodeVideoCallback);
                UniViewSDK.IMOS_SetDecodeVideoDataCB(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, decodeCallbackPtr, true, 0);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);

                LogProvider.LogDebug("正在回放宇视摄像机视频...");
                uint playResult = UniViewSDK.IMOS_StartPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (playResult != 0)
                {
                    OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForVod);
                    this.UniCurrentChannelCodeBytesForVod = null;
                    LogProvider.LogError("正在回放宇视摄像机视频...失败");
                    result.ErrorMessage = "回放宇视频摄像机视频失败";
                    this.IsVodPlaying = false;
                    return result;
                }

                // The played range is the record's own range, parsed from its time bytes. The
                // one-second timer reports progress between these two times.
                this.UniReplayBeginTime = DateTime.Parse(Encoding.UTF8.GetString(recordInfo.szStartTime));
                this.UniReplayEndTime = DateTime.Parse(Encoding.UTF8.GetString(recordInfo.szEndTime));
                this.timerPlayback.Start();
                LogProvider.LogDebug("正在回放宇视摄像机视频...成功");
                this.IsVodPlaying = true;
                result.IsSuccess = true;
                result.ErrorMessage = $"[{this.UniReplayBeginTime:yyyy-MM-dd HH:mm:ss}] -- [{this.UniReplayEndTime:yyyy-MM-dd HH:mm:ss}]";
                return result;
            }
            catch (Exception ex)
            {
                this.IsVodPlaying = false;
                LogProvider.LogError(ex.ToString());
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = ex.Message
                };
                return result;
            }
            finally
            {
                // Repaints unless the caller keeps the current frame.
                if (!isKeepingScreen)
                {
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Callback for decoded frames registered in StartVod; its body is empty.
        /// </summary>
        private void OnDecodeVideoForUni(ref USER_LOGIN_ID_INFO_S stUserLoginInfo, byte[] pcChannelCode, XP_PICTURE_DATA_S pstParseVideoData, int lUserParam, int lReserved)
        {
        }

        /// <summary>
        /// Changes playback speed. Hik converts the enum to a signed rate with GetSpeedParamForHik.
        /// Uni builds the member name "XP_PLAY_STATUS" plus the PlaySpeed name, e.g. _2_FORWARD →
        /// XP_PLAY_STATUS_2_FORWARD, so both enums must keep matching names. A name with no match
        /// throws from Enum.Parse and comes back as a failure.
        /// </summary>
        public ResultMessage PlayOnSpeed(PlaySpeed playSpeed)
        {
            ResultMessage result;
            try
            {
                if (CheckIsHikCamera(currentCameraCatetory))
                {
                    long speed = GetSpeedParamForHik(playSpeed);
                    int controlResult = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikPlayBackSpeed, speed);
                    if (controlResult != 0)
                    {
                        LogHikError("海康摄像头快进快退失败");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "海康摄像头快进快退失败"
                        };
                        return result;
                    }
                }
                else
                {
                    var playStatus = (XP_PLAY_STATUS_E)Enum.Parse(typeof(XP_PLAY_STATUS_E), "XP_PLAY_STATUS" + playSpeed);
                    var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                    uint speedResult = UniViewSDK.IMOS_SetPlaySpeed(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, (uint)playStatus);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    if (speedResult != 0)
                    {
                        LogProvider.LogDebug("宇视摄像头快进快退失败, 错误代码: " + speedResult);
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "宇视摄像头快进快退失败"
                        };
                        return result;
                    }
                }
                result = new ResultMessage()
                {
                    IsSuccess = true, ErrorMessage = string.Empty
                };
                return result;
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = ex.Message
                };
                return result;
            }
        }

        /// <summary>
        /// Pauses the running playback: Hik sends HikPlayBackPause with a zero argument, and Uni
        /// pauses the playback channel.
        /// </summary>
        public ResultMessage PauseVod()
        {
            ResultMessage result = new ResultMessage();
            try
            {
                if (!this.IsVodPlaying)
                {
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = "回放视频未播放"
                    };
                    return result;
                }
                if (CheckIsHikCamera(currentCameraCatetory))
                {
                    int pauseResult = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikPlayBackPause, 0);
                    if (pauseResult != 0)
                    {
                        LogHikError("暂停录像回放失败!");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "暂停录像回放失败!"
                        };
                        return result;
                    }
                }
                else
                {
                    var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                    uint pauseResult = UniViewSDK.IMOS_PausePlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    if (pauseResult != 0)
                    {
                        LogProvider.LogDebug("暂停回放宇视频视频失败, 错误代码:" + pauseResult);
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "暂停回放视频失败"
                        };
                        return result;
                    }
                }
                result = new ResultMessage()
                {
                    IsSuccess = true, ErrorMessage = string.Empty
                };
                return result;
            }
            catch (Exception ex)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = ex.Message
                };
                return result;
            }
        }

        /// <summary>
        /// Counterpart of PauseVod, using HikPlayBackResume or IMOS_ResumePlay.
        /// </summary>
        public ResultMessage ResumePlay()
        {
            ResultMessage result = new ResultMessage();
            try
            {
                if (!this.IsVodPlaying)
                {
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = "回放视频未播放"
                    };
                    return result;
                }
                if (CheckIsHikCamera(currentCameraCatetory))
                {
                    int resumeResult = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikPlayBackResume, 0);
                    if (resumeResult != 0)
                    {
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "恢复宇视回放视频失败"
                        };
                        return result;
                    }
                }
                else
                {
                    var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                    uint resumeResult = UniViewSDK.IMOS_ResumePlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    if (resumeResult != 0)
                    {
                        LogProvider.LogDebug("正在恢复宇视回放视频...失败! 错误代码: " + resumeResult);
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "恢复宇视回放视频失败"
                        };
                        return result;
                    }
                }
                result = new ResultMessage()
                {
                    IsSuccess = true, ErrorMessage = string.Empty
                };
                return result;
            }
            catch (Exception ex)
            {
                result = new ResultMessage()
                {
                    IsSuccess = false, ErrorMessage = ex.Message
                };
                return result;
            }
        }

        /// <summary>
        /// Stops playback for the pane's current category. Hik needs a started playback instance.
        /// Uni stops play, frees the channel, unbinds the window, stops the progress timer and
        /// nulls the channel. The finally always clears IsVodPlaying and CameraCode, and repaints
        /// unless isKeepingScreen is set.
        /// </summary>
        public ResultMessage StopVod(bool isKeepingScreen = false)
        {
            try
            {
                ResultMessage result;
                try
                {
                    if (CheckIsHikCamera(currentCameraCatetory))
                    {
                        LogProvider.LogDebug("正在停止海康回放视频...");
                        if (this.playBackLInstanceForHik != -1)
                        {
                            int stopResult = HikVisionSDK.HikPt_StopPlayBack(this.playBackLInstanceForHik);
                            if (stopResult == 0)
                            {
                                result = new ResultMessage()
                                {
                                    IsSuccess = true, ErrorMessage = string.Empty
                                };
                            }
                            else
                            {
                                LogHikError("停止海康回放录像失败!");
                                result = new ResultMessage()
                                {
                                    IsSuccess = false, ErrorMessage = "停止海康回放录像失败!"
                                };
                            }
                        }
                        else
                        {
                            result = new ResultMessage()
                            {
                                IsSuccess = false, ErrorMessage = "海康录像未开始回放"
                            };
                        }
                        return result;
                    }

                    // Null means StopVod already ran or StartVod never acquired a channel.
                    if (this.UniCurrentChannelCodeBytesForVod == null)
                    {
                        LogProvider.LogDebug("系统已释放与宇视视频服务器之间的通讯通道，不能继续停止回放视频!");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "系统已释放与宇视视频服务器之间的通讯通道，不能继续停止回放视频!"
                        };
                        return result;
                    }

                    LogProvider.LogDebug($"正在关闭宇视回放视频{this.CameraCode}播放器, 通道编号:{BitConverter.ToString(this.UniCurrentChannelCodeBytesForVod)}...");
                    var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                    uint closed = UniViewSDK.IMOS_StopPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    if (closed != 0)
                    {
                        LogProvider.LogDebug($"正在关闭宇视回放视频{this.CameraCode}播放器...失败! 错误代码:{closed}");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "关闭视频流通道失败"
                        };
                        return result;
                    }

                    LogProvider.LogDebug($"正在关闭摄像头{this.CameraCode}的回放视频通道...");
                    UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                    // Passing IntPtr.Zero detaches the control's window from the channel.
                    UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, IntPtr.Zero);
                    SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);

                    LogProvider.LogDebug($"启动停止回放视频:{this.CameraCode}播放程序...成功!");
                    result = new ResultMessage()
                    {
                        IsSuccess = true, ErrorMessage = string.Empty
                    };
                    // Stopping the timer ends the progress reports from timerPlayback_Tick.
                    this.timerPlayback.Stop();
                    this.UniCurrentChannelCodeBytesForVod = null;
                    return result;
                }
                catch (Exception ex)
                {
                    LogProvider.LogError(ex.ToString());
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = ex.Message
                    };
                    return result;
                }
            }
            finally
            {
                this.IsVodPlaying = false;
                this.CameraCode = string.Empty;
                if (!isKeepingScreen)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Uses the same paging as OnQueryRecordForUni, 30 rows per page up to ulTotalRowNum, but
        /// returns raw RECORD_FILE_INFO_S structs and skips the init check. A failed page ends the
        /// loop and keeps the records from earlier pages.
        /// </summary>
        private List<RECORD_FILE_INFO_S> OnQueryRecordWithStructListForUni(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
        {
            var result = new List<RECORD_FILE_INFO_S>();
            try
            {
                uint startRow = 0;
                QUERY_PAGE_INFO_S queryPageInfo = new QUERY_PAGE_INFO_S();

                REC_QUERY_INFO_S queryInfo = new REC_QUERY_INFO_S
                {
                    szReserve = new byte[32],
                    stQueryTimeSlice = new TIME_SLICE_S()
                    {
                        szBeginTime = new byte[32],
                        szEndTime = new byte[32]
                    }
                };
                queryInfo.szCamCode = GetCameraCodeForUni(cameraCode);

                var startTimeString = startTime.ToString("yyyy-MM-dd HH:mm:ss");
                Encoding.Default.GetBytes(startTimeString, 0, Encoding.Default.GetByteCount(startTimeString), queryInfo.stQueryTimeSlice.szBeginTime, 0);
                var endTimeString = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                Encoding.Default.GetBytes(endTimeString, 0, Encoding.Default.GetByteCount(endTimeString), queryInfo.stQueryTimeSlice.szEndTime, 0);

                var recordFileInfos = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * 30);
                var resultPageInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RSP_PAGE_INFO_S)));

                uint totalRow = 0;
                do
                {
                    queryPageInfo.ulPageFirstRowNumber = startRow;
                    queryPageInfo.ulPageRowNum = 30;

                    var tmpLoginID = GetCurrentUserLoginIDWithUni(category);
                    var ret = UniViewSDK.IMOS_RecordRetrieval(ref tmpLoginID, ref queryInfo, ref queryPageInfo, resultPageInfo, recordFileInfos);
                    SetCurrentUserLoginIDWithUni(category, tmpLoginID);

                    if (ret != 0)
                    {
                        break;
                    }

                    RSP_PAGE_INFO_S rspPageInfo = (RSP_PAGE_INFO_S)Marshal.PtrToStructure(resultPageInfo, typeof(RSP_PAGE_INFO_S));

                    totalRow = rspPageInfo.ulTotalRowNum;
                    for (var j = 0; j < rspPageInfo.ulRowNum; j++)
                    {
                        var recordPtr = new IntPtr(recordFileInfos.ToInt64() + Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * j);
                        var record = (RECORD_FILE_INFO_S)Marshal.PtrToStructure(recordPtr, typeof(RECORD_FILE_INFO_S));
                        result.Add(record);
                    }
                    startRow += rspPageInfo.ulRowNum;
                } while (totalRow > startRow);
                Marshal.FreeHGlobal(recordFileInfos);
                Marshal.FreeHGlobal(resultPageInfo);
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the raw Hik query XML for playback, or empty when the SDK returns -1. Unlike
        /// OnQueryRecordForHik, it does not check the login and leaves storing into szResultXml to
        /// the caller.
        /// </summary>
        private string QueryResultXmlForHikVideo(string cameraCode, DateTime beginTime, DateTime endTime)
        {
            var result = string.Empty;
            int bufferLenth = 204800; //200k
            byte[] recordInfoByteBuffer = new byte[bufferLenth];
            recordInfoByteBuffer.Initialize();
            long startTimeSecond = GetTotalSeconds(beginTime);
            long endTimeSecond = GetTotalSeconds(endTime);
            int recordInfoResult = HikVisionSDK.HikPt_QueryRecord(cameraCode, startTimeSecond, endTimeSecond, recordInfoByteBuffer, bufferLenth, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
            LogProvider.LogDebug(@"正在查询录像...完成。返回值： " + recordInfoResult);
            if (recordInfoResult != -1)
            {
                result = Encoding.Default.GetString(recordInfoByteBuffer).Trim('\0');
            }
            return result;
        }

        #endregion

        #region 辅助截图方法和事件
        /// <summary>
        /// Takes a snapshot of what the pane shows. Hik: delete old "Hik" files in RewindVideoPath,
        /// snapshot the live or playback session into it, then rename the newest .jpg with
        /// RepairFile and return that path. Uni: only the live channel can be snapped. The method
        /// fails when CameraCode is empty, which is the case after any stop.
        /// </summary>
        public ResultMessage GetScreenShot()
        {
            ResultMessage result = new ResultMessage();
            try
            {
                LogProvider.LogDebug($"启动对实时视频:{this.CameraCode}的截图程序...");
                if (string.IsNullOrEmpty(this.CameraCode))
                {
                    LogProvider.LogDebug("当前视频播放窗口中没有发现可用的摄像机编号");
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = "没有发现可用的摄像机"
                    };
                    return result;
                }

                if (CheckIsHikCamera(currentCameraCatetory))
                {
                    this.shotPicturePath = string.Empty;
                    LogProvider.LogDebug("系统检测到当前摄像机属性海康， 正在注册下载进度回调函数...");
                    var snapShotCallback = new pSnapShotCallback(OnSnapShotCallback);
                    var saveFolder = ConfigProvider.RewindVideoPath;
                    // Clearing first also deletes the file returned by the previous Hik snapshot,
                    // so callers must copy it before taking another.
                    ClearFiles(saveFolder);
                    HikSnapParam snapParam = new HikSnapParam();
                    snapParam.nPicType = 0;
                    snapParam.nSnapType = 0;
                    snapParam.szSaveFolder = saveFolder;

                    if (this.IsLiveVedioPlaying)
                    {
                        LogProvider.LogDebug("当前正在海康实时视频预览模式下截图...");
                        int snapResult = HikVisionSDK.HikPt_PreviewSnapShot(this.previewResponseForHik, ref snapParam, snapShotCallback, IntPtr.Zero);
                        LogProvider.LogDebug($"当前正在海康实时视频预览模式下截图...  海康实时视频截图接口的返回值为：{snapResult}");
                        if (snapResult != 0)
                        {
                            LogHikError("海康摄像头实时视频截图失败!");
                            byte[] szErrMsg = new byte[512];
                            szErrMsg.Initialize();
                            int errorCode = HikVisionSDK.HikPt_GetLastError(szErrMsg, szErrMsg.Length);
                            var errorMessage = Encoding.Default.GetString(szErrMsg).Trim('\0');
                            LogProvider.LogError($"调用HikPt_GetLastError接口获取错误编码：[{errorCode}]， 内部错误信息: [{errorMessage}]");
                            result = new ResultMessage()
                            {
                                IsSuccess = false, ErrorMessage = "海康摄像头实时视频截图失败"
                            };
                            return result;
                        }
                        // The save folder replaces whatever path the callback stored; RepairFile
                        // then looks for the newest .jpg there.
                        this.shotPicturePath = snapParam.szSaveFolder;
                    }
                    else if (this.IsVodPlaying)
                    {
                        LogProvider.LogDebug("当前正在海康回放视频模式下截图...");
                        int snapResult = HikVisionSDK.HikPt_PlaybackSnapShot(this.playBackLInstanceForHik, ref snapParam, snapShotCallback, IntPtr.Zero);
                        LogProvider.LogDebug($"当前正在海康回放视频模式下截图...截图接口的返回值是: {snapResult}");
                        if (snapResult != 0)
                        {
                            LogHikError("海康摄像头回放视频截图失败!");
                            byte[] szErrMsg = new byte[512];
                            szErrMsg.Initialize();
                            int errorCode = HikVisionSDK.HikPt_GetLastError(szErrMsg, szErrMsg.Length);
                            var errorMessage = Encoding.Default.GetString(szErrMsg).Trim('\0');
                            LogProvider.LogError($"调用HikPt_GetLastError接口获取错误编码：[{errorCode}]， 内部错误信息: [{errorMessage}]");
                            result = new ResultMessage()
                            {
                                IsSuccess = false, ErrorMessage = "海康摄像头回放视频截图失败"
                            };
                            return result;
                        }
                        this.shotPicturePath = snapParam.szSaveFolder;
                    }
                    else
                    {
                        LogHikError("未发现当前正在播放的视频!");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "没有正在播放的视频"
                        };
                        return result;
                    }

                    // Empty here when the configured RewindVideoPath is empty.
                    if (string.IsNullOrWhiteSpace(this.shotPicturePath))
                    {
                        result = new ResultMessage()
                        {
                            IsSuccess = false, ErrorMessage = "海康摄像头回放视频截图超时"
                        };
                        return result;
                    }

                    LogProvider.LogDebug($"海康摄像头截图成功! 图片存储路径为：{this.shotPicturePath}");
                    var picturePath = RepairFile(this.shotPicturePath);
                    if (string.IsNullOrWhiteSpace(picturePath))
                    {
                        LogProvider.LogError($"移动海康视频的截图临时文件:[{this.shotPicturePath}] 失败!");
                        result = new ResultMessage()
                        {
                            IsSuccess = false, FileName = string.Empty, ErrorMessage = $"移动海康视频的截图临时文件:[{this.shotPicturePath}] 失败!"
                        };
                        return result;
                    }
                    result = new ResultMessage()
                    {
                        IsSuccess = true, FileName = picturePath, ErrorMessage = string.Empty
                    };
                    return result;
                }

                var loginInfo = GetCurrentLoginInfoWithUni(currentCameraCatetory);
                if (loginInfo.UniLoginErrorCode != 0)
                {
                    LogProvider.LogDebug("尚未成功登录到宇视平台");
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = "尚未成功登录到宇视平台"
                    };
                    return result;
                }
                if (this.UniCurrentChannelCodeBytesForLive == null)
                {
                    LogProvider.LogDebug("没有找到摄像机的视频通道");
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = "没有找到摄像机的视频通道"
                    };
                    return result;
                }
                var cameraCodeByte = GetCameraCodeForUni(this.CameraCode);
                if (cameraCodeByte == null)
                {
                    LogProvider.LogDebug($"摄像头编号:{this.CameraCode}转码失败!");
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = $"摄像头编号:{this.CameraCode}转码失败!"
                    };
                    return result;
                }

                // The path has no extension; the returned FileName assumes the SDK saves it as
                // this path plus ".jpg". The "Uni" prefix means ClearFiles does not delete these
                // files.
                var snapPath = Path.Combine(ConfigProvider.RewindVideoPath, "Uni" + DateTime.Now.Ticks.ToString());
                var tmpLoginID = GetCurrentUserLoginIDWithUni(currentCameraCatetory);
                uint snatchResult = UniViewSDK.IMOS_SnatchOnceEx(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, Encoding.Default.GetBytes(snapPath), 1);
                SetCurrentUserLoginIDWithUni(currentCameraCatetory, tmpLoginID);
                if (snatchResult == 0)
                {
                    LogProvider.LogDebug($"摄像机:{this.CameraCode}截图成功,已存储到:{snapPath}");
                    result = new ResultMessage()
                    {
                        FileName = snapPath + ".jpg", IsSuccess = true, ErrorMessage = string.Empty
                    };
                }
                else
                {
                    LogProvider.LogDebug($"摄像机:{this.CameraCode}截图失败! 错误编码:{snatchResult}");
                    result = new ResultMessage()
                    {
                        IsSuccess = false, ErrorMessage = $"摄像机:{this.CameraCode}截图失败! 错误编码:{snatchResult}"
                    };
                }
                return result;
            }
            catch (Exception ex)
            {
                // On an exception, the result created at the start is returned unchanged.
                LogProvider.LogError(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Called by the Hik SDK with the saved picture path; it only stores the path.
        /// </summary>
        private void OnSnapShotCallback(Int32 lSession, Int32 nErr, string picPath, IntPtr pUser)
        {
            this.shotPicturePath = picPath;
        }
        #endregion

        #region 视频快进/快退辅助方法
        /// <summary>
        /// Maps PlaySpeed to the signed Hik rate: the magnitude is the multiplier and the sign the
        /// direction, e.g. _8_BACKWARD → -8. Half and quarter speeds map to ±1, and any other value
        /// to 1.
        /// </summary>
        private long GetSpeedParamForHik(PlaySpeed playSpeed)
        {
            switch (playSpeed)
            {
                case PlaySpeed._1_BACKWARD: return -1;
                case PlaySpeed._1_FORWARD: return 1;
                case PlaySpeed._16_BACKWARD: return -16;
                case PlaySpeed._16_FORWARD: return 16;
                case PlaySpeed._2_BACKWARD: return -2;
                case PlaySpeed._2_FORWARD: return 2;
                case PlaySpeed._4_BACKWARD: return -4;
                case PlaySpeed._4_FORWARD: return 4;
                case PlaySpeed._8_BACKWARD: return -8;
                case PlaySpeed._8_FORWARD: return 8;
                case PlaySpeed._HALF_BACKWARD: return -1;
                case PlaySpeed._HALF_FORWARD: return 1;
                case PlaySpeed._QUARTER_BACKWARD: return -1;
                case PlaySpeed._QUARTER_FORWARD: return 1;
                default: return 1;
            }
        }
        #endregion

        #region 释放客户端占用宇视SDK资源
        /// <summary>
        /// Frees the live channel and forgets it, so the failure paths of StartLiveWithUni leave
        /// UniCurrentChannelCodeBytesForLive null.
        /// </summary>
        private void OnFreeChannelCodeForUni()
        {
            OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForLive);
            this.UniCurrentChannelCodeBytesForLive = null;
        }

        /// <summary>
        /// Frees a channel using the session of the pane's category and writes the session back
        /// after the by-ref call. The session must exist; a null one throws.
        /// </summary>
        private void OnFreeChannelCodeForUni(byte[] channelCodeBytes)
        {
            var loginResult = GetCurrentLoginInfoWithUni(currentCameraCatetory);
            var loginInfo = loginResult.UniCurrentLoginInfo;
            UniViewSDK.IMOS_FreeChannelCode(ref loginInfo.stUserLoginIDInfo, channelCodeBytes);
            loginResult.UniCurrentLoginInfo = loginInfo;
            SetCurrentLoginInfoWithUni(currentCameraCatetory, loginResult);
        }

        #endregion

        #region 登录注销摄像机上下文操作方法
        /// <summary>
        /// Adds this pane unless a pane with the same CameraCode is already listed. The lock
        /// serializes this method and its counterpart on the shared list.
        /// </summary>
        private void RegeistCameraControlToGlobalCache(HikCameraControl cameraControl)
        {
            lock (GlobalCameraControls)
            {
                if (!GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode))
                {
                    GlobalCameraControls.Add(this);
                }
            }
        }
        /// <summary>
        /// Remove uses the overridden Equals, so it removes the first listed pane with the same
        /// CameraCode. For StopAllLive, that is the pane itself at index 0.
        /// </summary>
        private void UnRegeistCameraControlToGlobalCache(HikCameraControl cameraControl)
        {
            lock (GlobalCameraControls)
            {
                if (GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode))
                {
                    GlobalCameraControls.Remove(cameraControl);
                }
            }
        }

        #endregion

        #region 回放视频自动跟踪时间方法 and 事件

        /// <summary>
        /// Runs every 1000 ms while a Uni playback timer is active and reports the played time as a
        /// percentage (0–100) of the record's span. Example: begin 10:00:00, end 10:10:00 and
        /// played 10:02:30 give 150/600×100 = 25. The Hik test here uses the camera code prefix,
        /// not the category.
        /// </summary>
        private void timerPlayback_Tick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(CameraCode))
            {
                return;
            }
            if (!CheckIsHikCamera(CameraCode))
            {
                // 64-byte buffer for the played-time string, freed at the end of each tick.
                IntPtr ptr = Marshal.AllocHGlobal(64);
                LoginResultWithUni loginResult = GetCurrentLoginInfoWithUni(currentCameraCatetory);
                var userInfo = loginResult.UniCurrentLoginInfo;
                uint nResult = UniViewSDK.IMOS_GetPlayedTime(ref userInfo.stUserLoginIDInfo, UniCurrentChannelCodeBytesForVod, ptr);
                loginResult.UniCurrentLoginInfo = userInfo;
                SetCurrentLoginInfoWithUni(currentCameraCatetory, loginResult);
                if (nResult == 0)
                {
                    string recordPlayTime = Marshal.PtrToStringAnsi(ptr);
                    if (!string.IsNullOrEmpty(recordPlayTime.TrimEnd('\0')))
                    {
                        var current = Convert.ToDateTime(recordPlayTime);
                        var spanCurrent = current - this.UniReplayBeginTime;
                        var spanVideo = this.UniReplayEndTime - this.UniReplayBeginTime;
                        var currentPercent = spanCurrent.TotalSeconds / spanVideo.TotalSeconds * 100;
                        this.CallOnVodPlayPos(currentPercent);
                    }
                }
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Playback position in percent (0–100), unlike OnDownloadPos, which reports a fraction
        /// from 0 to 1.
        /// </summary>
        public event Action<double> OnVodPlayPos;
        private void CallOnVodPlayPos(double percent)
        {
            // Skips raising the event once the control has no window handle.
            if (this.IsHandleCreated && OnVodPlayPos != null)
            {
                OnVodPlayPos(percent);
            }
        }
        #endregion

        #region 下载文件进度回调方法和事件

        /// <summary>
        /// Download progress as file path and fraction (0–1), raised from a background thread for
        /// both SDKs, so handlers that touch the UI must marshal the call themselves.
        /// </summary>
        public event Action<string, double> OnDownloadPos;

        #endregion

        #region 右键菜单的单击事件设置为课程启用事件
        /// <summary>
        /// Raised for mouse clicks on the control, always on the UI thread.
        /// </summary>
        public event Action<HikCameraControl, MouseEventArgs> OnMouseClicked;
        private void pictureBoxPlayer_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.IsHandleCreated && OnMouseClicked != null)
            {
                // Invoke marshals the handler to the thread that owns the window when the click is
                // delivered on another thread.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { OnMouseClicked(this, e); }));
                }
                else
                    OnMouseClicked(this, e);
            }
        }
        #endregion

        #region 重写方法

        /// <summary>
        /// Two panes are equal when their CameraCode matches, so two idle panes (both codes empty)
        /// count as equal. List.Remove in UnRegeistCameraControlToGlobalCache relies on this.
        /// </summary>
        public override bool Equals(object obj)
        {

            var camera = obj as HikCameraControl;
            if (camera == null)
            {
                return false;
            }
            if (camera.CameraCode != this.CameraCode)
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// The hash comes from the base object, not from CameraCode.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region 窗体设计器编写的代码,忽略不看
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One-second timer driving timerPlayback_Tick; StartVod starts it on the Uni path and
        /// StopVod stops it.
        /// </summary>
        private System.Windows.Forms.Timer timerPlayback;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The timer was created with this container, so disposing the container also disposes
            // the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the 1000 ms timer to timerPlayback_Tick and the control's MouseClick to
        /// pictureBoxPlayer_MouseClick. The black background is what shows when no video is
        /// rendered.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerPlayback = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerPlayback
            // 
            this.timerPlayback.Interval = 1000;
            this.timerPlayback.Tick += new System.EventHandler(this.timerPlayback_Tick);
            // 
            // CameraControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;            
            this.Name = "CameraControl";
            this.Size = new System.Drawing.Size(402, 280);            
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPlayer_MouseClick);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
