/*
 * Wraps the native UniViewSDK calls in static helpers that share one process-wide session state.
 * Login initialises the SDK, logs into two configured servers and starts a player for each. It
 * stores each result under its CameraCatetory in UniLoginInfo. The stored user login ID is what
 * StartMonitor, StopMonitor, GetChannelCodeForUni and the rate getters take by ref. Live controls
 * register in GlobalCameraControls so StopAllLive can stop them together. LoginOut undoes Login in
 * reverse order: it stops live video, stops each player, logs out of each server and cleans up the
 * SDK, and each step is gated by status codes recorded at login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanraBex.GG.PlayerControl
{
    public class UniManage
    {
        /// <summary>
        /// Keys are added only by Login, one per server, and the value is null when that server's
        /// login failed; entries are never removed.
        /// </summary>
        static Dictionary<CameraCatetory, LoginResultWithUni> UniLoginInfo = new Dictionary<CameraCatetory, LoginResultWithUni>();

        /// <summary>
        /// Registry of live camera controls that StopAllLive drains; register and unregister take
        /// its lock.
        /// </summary>
        static List<ICamera> GlobalCameraControls = new List<ICamera>();

        /// <summary>
        /// Returns null both for a category Login never stored and for one whose login failed.
        /// </summary>
        internal static LoginResultWithUni GetCurrentLoginInfoWithUni(CameraCatetory category)
        {
            LoginResultWithUni result = null;
            if (UniLoginInfo.ContainsKey(category))
            {
                result = UniLoginInfo[category];
            }
            return result;
        }

        /// <summary>
        /// Only replaces an existing entry, so before Login has run this does nothing.
        /// </summary>
        internal static void SetCurrentLoginInfoWithUni(CameraCatetory category,LoginResultWithUni loginInfo)
        {
            if (UniLoginInfo.ContainsKey(category))
            {
                UniLoginInfo[category] = loginInfo;
            }
        }

        /// <summary>
        /// Falls back to a freshly constructed ID value when the category is absent or its login
        /// failed, so callers get no null here.
        /// </summary>
        internal static USER_LOGIN_ID_INFO_S GetCurrentUserLoginIDWithUni(CameraCatetory category)
        {
            var result = new USER_LOGIN_ID_INFO_S();
            if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
            {
                result = UniLoginInfo[category].UniCurrentLoginInfo.stUserLoginIDInfo;
            }
            return result;
        }

        internal static void SetCurrentUserLoginIDWithUni(CameraCatetory category, USER_LOGIN_ID_INFO_S usrLoginID)
        {
            if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
            {
                // Copy, change and write back, so the new ID reaches the stored entry whether or
                // not the property hands out a copy.
                var tempLoginInfo = UniLoginInfo[category].UniCurrentLoginInfo;
                tempLoginInfo.stUserLoginIDInfo = usrLoginID;
                UniLoginInfo[category].UniCurrentLoginInfo = tempLoginInfo;
            }
        }

        /// <summary>
        /// Deduplicates by CameraCode: a second control with the same code is ignored, and the
        /// first one stays cached.
        /// </summary>
        internal static void RegeistCameraControlToGlobalCache(ICamera cameraControl)
        {
            lock (GlobalCameraControls) {
                if (!GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode)) {
                    GlobalCameraControls.Add(cameraControl);
                }
            }
        }

        /// <summary>
        /// Acts only when some cached control has the same CameraCode; the removal itself goes
        /// through List.Remove on the given instance.
        /// </summary>
        internal static void UnRegeistCameraControlToGlobalCache(ICamera cameraControl)
        {
            lock (GlobalCameraControls)
            {
                if (GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode))
                {
                    GlobalCameraControls.Remove(cameraControl);
                }
            }
        }

        /// <summary>
        /// 停止所有的现在视频.
        /// </summary>
        /// <param name="isKeepingScreen">在停止视频后,视频窗口是否保留上一帧.</param>
        public static void StopAllLive(bool isKeepingScreen = false)
        {
            // The loop ends only if each StopLive call takes its control out of
            // GlobalCameraControls, as UnRegeistCameraControlToGlobalCache does; a control that
            // stays in the list would be stopped again on every pass.
            while (GlobalCameraControls.Count > 0) {
                GlobalCameraControls[0].StopLive(isKeepingScreen);
            }
        }

        /// <summary>
        /// 登录宇视播放平台.
        /// </summary>
        /// <returns>登陆结果</returns>
        public static bool Login()
        {
            bool loginResult = false;
            try
            {
                uint uniInitResult = 0;
                // The init code is kept on LoginResultWithUni so ClearSDKResource can later skip
                // IMOS_CleanUp when initialisation failed.
                loginResult = Initiate((uint)ConfigProvider.UniRemoteServerPort, out uniInitResult);
                LoginResultWithUni.UniInitErrorCode = uniInitResult;
                if (!loginResult) return false;
                //region 宇视登录
                var loginResultWithUniForUniView =LoginUni(ConfigProvider.UniRemoteServerLoginName, ConfigProvider.UniRemoteServerPassword, ConfigProvider.UniRemoteServerIP);
                // The result is stored even when it is null, so the key exists and
                // SetCurrentLoginInfoWithUni can later replace it.
                UniLoginInfo[CameraCatetory.GG_UNI_VIEW] = loginResultWithUniForUniView;
                var loginResultWithUniForDuanUniView = LoginUni(ConfigProvider.UniRemoteServerLoginName1, ConfigProvider.UniRemoteServerPassword1, ConfigProvider.UniRemoteServerIP1);
                UniLoginInfo[CameraCatetory.DUAN_UNI_VIEW] = loginResultWithUniForDuanUniView;
                // Overall success needs only one of the two servers; for example, if the first
                // login returns null and the second succeeds, Login still returns true.
                loginResult = loginResultWithUniForUniView != null || loginResultWithUniForDuanUniView != null;
                //endregion 宇视登录
            }
            catch (Exception x)
            {
                LogProvider.LogError(x.ToString());
            }
            LogProvider.LogDebug("宇视视频平台登录" + (loginResult ? "成功" : "失败") + "!");
            return loginResult;
        }

        private static LoginResultWithUni LoginUni(string loginName,string password,string remoteIP)
        {
            try
            {
                LOGIN_INFO_S loginInfo;
                // On failure loginInfo holds a default value and no player is started, so the
                // caller sees null rather than a half-filled result.
                bool LoginResult = LoginMonitor(loginName, password, remoteIP, out loginInfo);
                if (!LoginResult)
                {
                    LogProvider.LogError(loginName + "帐号登录" + remoteIP + "失败！");
                    return null;
                }
                // A failed player start does not fail the login: the result is still returned, and
                // its UniStartPlayerResult is set to 1 so teardown skips StopPlayer.
                bool startResult = StartPlayer(ref loginInfo.stUserLoginIDInfo);
                // The flags use 0 for "still active, must be undone" and 1 for "nothing to undo".
                // UniLoginErrorCode is always 0 here because only successful logins reach this
                // point.
                return new LoginResultWithUni()
                {
                    UniCurrentLoginInfo = loginInfo,
                    UniLoginErrorCode = (uint)(LoginResult ? 0 : 1),
                    UniStartPlayerResult = (uint)(startResult ? 0 : 1),
                };
            }
            catch (Exception x)
            {
                LogProvider.LogError(x.ToString());
            }
            return null;
        }

        /// <summary>
        /// 停止所有视频与退出登录.
        /// </summary>
        public static void LoginOut()
        {
            try
            {
                // Live video is stopped before the SDK resources are cleared, so no control is
                // still playing on a channel whose player or session is being torn down.
                StopAllLive();
                ClearSDKResource();
            }
            catch (Exception x) {
                LogProvider.LogError(x.ToString());
            }
        }

        /// <summary>
        /// Teardown order per server is player first and then logout, and IMOS_CleanUp runs only
        /// after every server is done. After a successful step its flag is flipped to 1, so a
        /// repeated call skips that step.
        /// </summary>
        private static void ClearSDKResource() {
            //region 退出宇视
            //停止播放器的成功与否,影响到是否把播放通道回收,是否退出登录.
            //退出登录的成功与否,影响到是否退出宇视SDK.
            var uniLoginInfoKeys = UniLoginInfo.Keys.ToList();
            foreach (var cameraType in uniLoginInfoKeys) {
                var loginResult = UniLoginInfo[cameraType];
                if (loginResult != null && loginResult.UniStartPlayerResult == 0)
                {
                    var uniLoginInfo = loginResult.UniCurrentLoginInfo;
                    // The SDK gets a local copy by ref, and the copy is written back so any change
                    // the call makes lands in the stored entry.
                    var stopResult = StopPlayer(ref uniLoginInfo.stUserLoginIDInfo);
                    if (stopResult) loginResult.UniStartPlayerResult = 1;
                    loginResult.UniCurrentLoginInfo = uniLoginInfo;
                    LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道..." + (stopResult ? "成功" : "失败") + "!");
                }

                if (loginResult != null && loginResult.UniLoginErrorCode == 0) {//只有当登录成功的情况下才退出
                    var uniLoginInfo = loginResult.UniCurrentLoginInfo;
                    uint uniErrorCode;
                    var loginOutResult = LogoutPlat(ref uniLoginInfo, out uniErrorCode);
                    if (loginOutResult) loginResult.UniLoginErrorCode = 1;
                    loginResult.UniCurrentLoginInfo = uniLoginInfo;
                    LogProvider.LogDebug("正在退出宇视的平台登录..." + (loginOutResult ? "成功" : "失败") + "!");
                }
            }

            if (LoginResultWithUni.UniInitErrorCode == 0) {//只有当初始化成功的情况下才退出.
                // This check reads the code from Initiate, so cleanup is skipped when the SDK
                // never initialised, even if both server logins were attempted.
                var SDKCleanUpResult = UniViewSDK.IMOS_CleanUp(IntPtr.Zero);
                LogProvider.LogDebug("释放所有宇视SDK的资源..." + (SDKCleanUpResult == 0 ? "成功" : "失败") + "!");
            }
            //endregion 退出宇视
        }

        /// <summary>
        /// 初始化宇视SDK.
        /// </summary>
        /// <param name="port">端口号.</param>
        /// <param name="ulRet"></param>
        /// <returns></returns>
        public static bool Initiate(uint port, out uint ulRet)
        {
            // Returns true only for code 0. The raw code goes out through ulRet, so callers can
            // record why initialisation failed.
            ulRet = UniViewSDK.IMOS_Initiate("N/A", port, 1, 1);
            if (ulRet != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 登录宇视平台
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="remoteIP"></param>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public static bool LoginMonitor(string loginName, string password, string remoteIP, out LOGIN_INFO_S loginInfo)
        {
            loginInfo = new LOGIN_INFO_S();
            uint ulRet = 0;

            // Unmanaged scratch buffer for the encrypted password; it is freed on both the failure
            // path and the success path.
            IntPtr ptrShortPSW = Marshal.AllocHGlobal(128);
            // The length passed is the .NET character count of the password.
            ulRet = UniViewSDK.IMOS_Encrypt(password, (uint)password.Length, ptrShortPSW);
            if (ulRet != 0)
            {
                Marshal.FreeHGlobal(ptrShortPSW);
                return false;
            }
            // The encrypted form is read back as a zero-terminated ANSI string and passed to
            // IMOS_LoginEx instead of the plain password.
            string szShortPswd = Marshal.PtrToStringAnsi(ptrShortPSW);
            Marshal.FreeHGlobal(ptrShortPSW);

            // Sized to one LOGIN_INFO_S so IMOS_LoginEx can fill it; it is copied into a managed
            // value before the buffer is freed.
            IntPtr ptrLoginInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LOGIN_INFO_S)));
            ulRet = UniViewSDK.IMOS_LoginEx(loginName, szShortPswd, remoteIP, "N/A", ptrLoginInfo);
            if (ulRet != 0)
            {
                Marshal.FreeHGlobal(ptrLoginInfo);
                return false;
            }
            else
            {
                loginInfo = (LOGIN_INFO_S)Marshal.PtrToStructure(ptrLoginInfo, typeof(LOGIN_INFO_S));
                Marshal.FreeHGlobal(ptrLoginInfo);
                return true;
            }
        }

        /// <summary>
        /// 启动宇视平台的控制器.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <returns></returns>
        public static bool StartPlayer(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo)
        {
            const uint ulAlarmPlayBackWndNum = 64;
            // Room for 64 PLAY_WND_INFO_S entries to match the count passed to the SDK. The buffer
            // is freed right after the call without being read, so only the return code reaches
            // the caller.
            IntPtr ptrPlayWndInfo = Marshal.AllocHGlobal((int)ulAlarmPlayBackWndNum * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
            uint ulRet = UniViewSDK.IMOS_StartPlayer(ref stUserLoginIDInfo, ulAlarmPlayBackWndNum, ptrPlayWndInfo);
            Marshal.FreeHGlobal(ptrPlayWndInfo);
            return ulRet == 0;
        }

        /// <summary>
        /// 退出宇视平台的控制器.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <returns>是否成功.</returns>
        public static bool StopPlayer(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo)
        {
            uint ulRet = UniViewSDK.IMOS_StopPlayer(ref stUserLoginIDInfo);
            return ulRet == 0;
        }

        /// <summary>
        ///  退出宇视平台登陆
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="ulRet"></param>
        /// <returns></returns>
        public static bool LogoutPlat(ref LOGIN_INFO_S loginInfo, out uint ulRet)
        {
            ulRet = UniViewSDK.IMOS_Logout(ref loginInfo.stUserLoginIDInfo);
            return ulRet == 0;
        }

        /// <summary>
        /// 开启视频直播.
        /// </summary>
        /// <param name="stUserLoginIDInfo"></param>
        /// <param name="bytCameraCode"></param>
        /// <param name="channel"></param>
        /// <param name="streamType"></param>
        /// <param name="ptrHwnd"></param>
        /// <returns></returns>
        public static uint StartMonitor(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytCameraCode, byte[] channel, uint streamType, IntPtr ptrHwnd)
        {
            //当释放替换新的IMOS_SetPlayWnd时,需手动停止之前的播放.
            uint ulRetOfSetPlayWnd = 0;

            // The window must be bound to the channel before monitoring starts. If binding fails,
            // its code is returned and IMOS_StartMonitor is never called.
            ulRetOfSetPlayWnd = UniViewSDK.IMOS_SetPlayWnd(ref stUserLoginIDInfo, channel, ptrHwnd);
            if (ulRetOfSetPlayWnd != 0)
            {
                return ulRetOfSetPlayWnd;
            }

            uint ulRet = 0;

            // Returns the SDK code unchanged, where 0 means success; streamType is passed through
            // as given.
            ulRet = UniViewSDK.IMOS_StartMonitor(ref stUserLoginIDInfo, bytCameraCode, channel, streamType, 0);
            return ulRet;
        }

        /// <summary>
        /// 停止视频直播.并回收宇视分配的通道,重新分配给SDK.
        /// </summary>
        /// <param name="stUserLoginIDInfo"></param>
        /// <param name="bytChannelCode"></param>
        /// <returns></returns>
        public static uint StopMonitor(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytChannelCode)
        {
            uint uiRet = 0;
            // Each step runs only if the previous one returned 0, and the first non-zero code is
            // returned. For example, if StopPlay succeeds and StopMonitor returns 5, the caller
            // gets 5 and the channel is not freed.
            uiRet = UniViewSDK.IMOS_StopPlay(ref stUserLoginIDInfo, bytChannelCode);
            if (uiRet != 0)
            {
                return uiRet;
            }
            uiRet = UniViewSDK.IMOS_StopMonitor(ref stUserLoginIDInfo, bytChannelCode, 0);
            if (uiRet != 0)
            {
                return uiRet;
            }
            //RED-76236:优化实时监视界面操作-视频断线需增加释放通道号的操作
            //连续播放摄像头30秒以上时，摄像头会自动断开，需要重新SetPlayerWnd
            //context:没有这部分代码：分配通道总数量不会影响；但是双击分屏时会报错
            UniViewSDK.IMOS_FreeChannelCode(ref stUserLoginIDInfo, bytChannelCode);
            return uiRet;
        }

        /// <summary>
        /// 获取宇视SDK为USER_LOGIN_ID_INFO_S分配的视频通道号.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录信息.</param>
        /// <returns></returns>
        public static byte[] GetChannelCodeForUni(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo)
        {
            byte[] bytChannelCode = null;

            // The buffer gets the same 64-entry PLAY_WND_INFO_S size as StartPlayer's buffer, and
            // only the leading zero-terminated string is read from it.
            IntPtr ptrChannelCode = Marshal.AllocHGlobal(64 * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
            uint ulRet = UniViewSDK.IMOS_GetChannelCode(ref stUserLoginIDInfo, ptrChannelCode);
            if (ulRet == 0)
            {
                var channelCode = Marshal.PtrToStringAnsi(ptrChannelCode);
                // The ANSI text is re-encoded as UTF-8 bytes without a trailing zero. Null is
                // returned when the SDK call fails, and callers must check for it before
                // StartMonitor.
                bytChannelCode = Encoding.UTF8.GetBytes(channelCode);
            }
            Marshal.FreeHGlobal(ptrChannelCode);
            return bytChannelCode;
        }

        /// <summary>
        /// 获取视频丢包率.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <param name="bytChannelCode">摄像头的通道号.</param>
        /// <param name="receivedCount">返回接收量.</param>
        /// <param name="lostedCouned">返回丢包量.</param>
        /// <returns></returns>
        public static uint GetLostPacketRate(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytChannelCode, ref uint receivedCount, ref uint lostedCouned)
        {
            // This and the three getters below pass the SDK code straight back (0 on success) and
            // fill the ref counters in place, so the caller's variables hold the result.
            return UniViewSDK.IMOS_GetLostPacketRate(ref stUserLoginIDInfo, bytChannelCode, ref receivedCount, ref lostedCouned);
        }

        /// <summary>
        /// 获取视频丢失的帧率.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <param name="bytChannelCode">摄像头的通道号.</param>
        /// <param name="ulRevFrameRate">接受帧率.</param>
        /// <param name="ulLostFrameRate">视频丢失的帧率.</param>
        /// <returns></returns>
        public static uint GetLostFrameRate(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytChannelCode, ref uint ulRevFrameRate, ref uint ulLostFrameRate)
        {
            return UniViewSDK.IMOS_GetLostFrameRate(ref stUserLoginIDInfo, bytChannelCode, ref ulRevFrameRate, ref ulLostFrameRate);
        }

        /// <summary>
        /// 获取视频帧率.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <param name="bytChannelCode">摄像头的通道号.</param>
        /// <param name="ulFrameRate">帧率.</param>
        /// <returns></returns>
        public static uint GetFrameRate(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytChannelCode, ref uint ulFrameRate)
        {
            return UniViewSDK.IMOS_GetFrameRate(ref stUserLoginIDInfo, bytChannelCode, ref ulFrameRate);
        }

        /// <summary>
        /// 获取视频码率.
        /// </summary>
        /// <param name="stUserLoginIDInfo">登录的信息.</param>
        /// <param name="bytChannelCode">摄像头的通道号.</param>
        /// <param name="ulBitRate">码率.</param>
        /// <returns></returns>
        public static uint GetBitRate(ref USER_LOGIN_ID_INFO_S stUserLoginIDInfo, byte[] bytChannelCode, ref uint ulBitRate)
        {
            return UniViewSDK.IMOS_GetBitRate(ref stUserLoginIDInfo, bytChannelCode, ref ulBitRate);
        }
    }
}
