/*
 * Provides a WinForms panel that drives two video SDKs, HikVisionSDK and UniViewSDK, for live
 * preview, recorded playback, speed control, snapshots, record queries and downloads. The static
 * Login and LoginOut methods set up each platform once per process. SDK init and login codes live
 * in static fields, and the Uni login results sit in the static UniLoginInfo dictionary keyed by
 * CameraCatetory; every Uni call copies the user-login ID out of that dictionary and writes it
 * back after the call. Each public operation picks the Hik or Uni branch from the instance's
 * currentCameraCatetory (or its category argument), calls private helpers, and returns a
 * ResultMessage instead of throwing. Controls that start live video join the static
 * GlobalCameraControls list so StopAllLive and Uni logout can stop them; playback progress comes
 * from a one-second timer, and download progress comes from background threads through events.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using LanraBex.GG.PlayerControl.HikVision;

namespace LanraBex.GG.PlayerControl
{
	/// <summary>
	/// Implements ICamera as a UserControl whose window handle (this.Handle) is passed to the SDKs
	/// as the render target, so video is drawn into this control. Each instance tracks one camera
	/// at a time: CameraCode, currentCameraCatetory, the live and playback channel codes, and the
	/// Hik preview and playback IDs. The stop methods clear CameraCode, and the empty code is what
	/// the playback timer and the global live list treat as idle.
	/// </summary>
	public class CameraControl : UserControl, ICamera
	{
		//码流类型：海康实时预览时使用的码流参数
		private readonly Dictionary<string, int> hikStreamType = new Dictionary<string, int>() { { "0", -1 }, { "1", 0 }, { "2", 1 } };
		//码流类型：宇视实时预览时使用的码流参数
		private readonly Dictionary<string, uint> uniStreamType = new Dictionary<string, uint>() { { "0", 0}, { "1", 1}, { "2", 2} };
		//截图的存储路径
		private string shotPicturePath = string.Empty;
		//海康平台初始化状态
		private static int HikInitHandle = -1;
		//海康平台登录句柄
		private static int HikLoginHandle = -1;
		//宇视平台返回的所有回放视频信息，保存本类变量的目的是为了在回放宇视频视频时的比例调整
		private List<RECORD_FILE_INFO_S> recordInfosForUni = null;
		//实时视频跟踪类
		private static List<CameraControl> GlobalCameraControls = new List<CameraControl>();
		//查询录像的返回结果xml
		private static string szResultXml = string.Empty;
		//海康回放录像的实例ID
		private int playBackLInstanceForHik = -1;
		//海康处于实时预览状态时的预览ID
		private int previewResponseForHik = -1;
		//下载时海康视频文件的保存路径
		private string fileNameForDownLoadWithHik = string.Empty;
		//宇视回放视频的解码回调, 由本实例持有, 以免SDK回调时已被回收
		private UniViewSDK.StreamCallbackPf uniDecodeVideoCallback;
		//宇视视频厂商的登录信息(文件下载/正常的播放/幕图)
		private static Dictionary<CameraCatetory, LoginResultWithUni> UniLoginInfo = new Dictionary<CameraCatetory, LoginResultWithUni>();
		//执行程序的多应用平台登录
		public static bool Login(string platform = "")
		{
			//海康登录
			if (String.IsNullOrEmpty(platform) || platform.Contains("hik"))
			{
				// An empty platform string selects both platforms; otherwise a substring test
				// decides, so "hik,uni" also selects both. The result goes into the static
				// HikLoginFlag and stays there until the next Login call for this platform.
				HikLoginFlag = InitializeHik();
				if (HikLoginFlag == false)
				{
					LogProvider.LogDebug("海康视频平台登录失败!", null);
				}
			}
			//宇视登录
			if (String.IsNullOrEmpty(platform) || platform.Contains("uni"))
			{
				// InitializeUni reports success when at least one of its two Uni logins completed.
				UniLoginFlag = InitializeUni();
				if (UniLoginFlag == false)
				{
					LogProvider.LogDebug("宇视视频平台登录失败!",null);
				}
			}
			// Returns true if either flag is set. When only one platform was requested, the other
			// flag keeps its value from an earlier call, so it can still make this true.
			return HikLoginFlag || UniLoginFlag;
		}
		/// <summary>
		/// 登出到两个视频厂商的平台
		/// </summary>
		public static void LoginOut(string platform = "")
		{
			// Uses the same substring selection as Login. The Uni logout also stops every
			// registered live control first, whatever platform that control is using.
			if (String.IsNullOrEmpty(platform) || platform.Contains("hik"))
			{
				UnInitializeHik();
			}
			if (String.IsNullOrEmpty(platform) || platform.Contains("uni"))
			{
				UnInitializeUni();
			}
		}
		//检测摄像机是否属于海康系列
		public static bool CheckIsHikCamera(string cameraCode)
		{
			// Classifies by first letter: a code beginning with "C" or "H" is treated as Uni and
			// anything else as Hik. For example, "H0012" gives false and "3301" gives true. An
			// empty string gives true, and a null code throws.
			return cameraCode.StartsWith("C") == false && cameraCode.StartsWith("H") == false;
		}
		//检测摄像机是否属于海康系列
		public static bool CheckIsHikCamera(CameraCatetory category)
		{
			// Only GG_HIK_VISION counts as Hik; both GG_UNI_VIEW and DUAN_UNI_VIEW take the Uni
			// path.
			return category == CameraCatetory.GG_HIK_VISION;
		}
		//停止所有正在播放的实时视频
		public static void StopAllLive(bool isKeepingScreen = false)
		{
			// Each StopLive removes an entry from GlobalCameraControls in its finally block, even
			// when the stop itself fails, so index 0 advances until the list is empty. Removal
			// matches by CameraCode through the Equals override.
			while (GlobalCameraControls.Count > 0)
			{
				GlobalCameraControls[0].StopLive(isKeepingScreen);
			}
		}
		//初始化实例
		public CameraControl()
		{
			// Only creates the playback timer and sets the black background; no SDK work happens
			// here. The play methods succeed only after the static Login call has set up the
			// platform.
			InitializeComponent();
		}
		//初始化实例, 并在窗口左侧显示编号
		public CameraControl(int num)
		{
			InitializeComponent();
			// The number label is docked to the left edge and drawn in white on the black
			// background.
			Label numLabel = new Label() { Text = num.ToString(), Dock = DockStyle.Left, ForeColor = Color.White };
			this.Controls.Add(numLabel);
		}
		//初始化宇视平台
		private static bool InitializeUni()
		{
			try
			{
				LogProvider.LogDebug("正在初始化宇视平台SDK...",null);
				// The IMOS_Initiate result is kept in the static
				// LoginResultWithUni.UniInitErrorCode, where 0 means initialized. UnInitializeUni
				// and OnQueryRecordForUni test this same value.
				LoginResultWithUni.UniInitErrorCode = UniViewSDK.IMOS_Initiate("N/A", (uint)ConfigProvider.UniRemoteServerPort, 1, 1);
				if (LoginResultWithUni.UniInitErrorCode != 0)
				{
					LogProvider.LogDebug(string.Format("正在初始化宇视平台SDK...失败! 错误编码: {0}", LoginResultWithUni.UniInitErrorCode),null);
					return false;
				}
				else
				{
					LogProvider.LogDebug("正在初始化宇视平台SDK...成功!",null);
					LogProvider.LogDebug(string.Format("正在准备登录：IP:[{0}], Port:[{1}], LoginName:[{2}], Password:[{3}]", ConfigProvider.UniRemoteServerIP, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName, "******"), null);
					// Two independent logins are made with two configuration sets: the first is
					// stored under GG_UNI_VIEW and the second under DUAN_UNI_VIEW. A failed login
					// stores null for its key, so GetCurrentLoginInfoWithUni later returns null
					// for that category.
					LoginResultWithUni loginInfo = LoginRemotePlatformWithUni(ConfigProvider.UniRemoteServerIP, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName, ConfigProvider.UniRemoteServerPassword);
					UniLoginInfo[CameraCatetory.GG_UNI_VIEW] = loginInfo;
					LogProvider.LogDebug(string.Format("正在准备登录：IP:[{0}], Port:[{1}], LoginName:[{2}], Password:[{3}]", ConfigProvider.UniRemoteServerIP1, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName1, "******"), null);
					loginInfo = LoginRemotePlatformWithUni(ConfigProvider.UniRemoteServerIP1, ConfigProvider.UniRemoteServerPort, ConfigProvider.UniRemoteServerLoginName1, ConfigProvider.UniRemoteServerPassword1);
					UniLoginInfo[CameraCatetory.DUAN_UNI_VIEW] = loginInfo;
					// The platform counts as logged in if either account got through; each Uni
					// operation checks the entry for its own category.
					return UniLoginInfo[CameraCatetory.GG_UNI_VIEW] != null || UniLoginInfo[CameraCatetory.DUAN_UNI_VIEW] != null;
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(), null);
				return false;
			}
		}
		//退出宇视平台
		private static void UnInitializeUni()
		{
			try
			{
				// Live controls are stopped first, while the login entries their channels were
				// taken from are still active. Thread.Sleep(1) only yields between stops.
				while (GlobalCameraControls.Count > 0)
				{
					GlobalCameraControls[0].StopLive();
					Thread.Sleep(1);
				}
				// ToList takes a snapshot of the keys before the loop; the entries themselves are
				// changed in place, not replaced.
				foreach (var category in UniLoginInfo.Keys.ToList())
				{
					LoginResultWithUni loginInfo = UniLoginInfo[category];
					// UniStartPlayerResult 0 means IMOS_StartPlayer succeeded at login. After a
					// successful stop it is set to 1, so a repeated LoginOut skips this step.
					if (loginInfo != null && loginInfo.UniStartPlayerResult == 0)
					{
						LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...",null);
						// LOGIN_INFO_S is a value type, so it is copied out, its login ID is
						// passed by ref, and the copy is stored back on the entry.
						LOGIN_INFO_S tmpLoginInfo = loginInfo.UniCurrentLoginInfo;
						uint ret = UniViewSDK.IMOS_StopPlayer(ref tmpLoginInfo.stUserLoginIDInfo);
						loginInfo.UniCurrentLoginInfo = tmpLoginInfo;
						if (ret == 0)
						{
							loginInfo.UniStartPlayerResult = 1;
							LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...成功!",null);
						}
						else
						{
							LogProvider.LogDebug("正在停止宇视的播放器,并回收为SDK分配的通道...失败! 错误代码:" + ret.ToString(),null);
						}
					}
					// UniLoginErrorCode 0 marks an active login. It is set to 1 afterwards
					// whatever IMOS_Logout returned, so a second LoginOut does not log out again.
					if (loginInfo != null && loginInfo.UniLoginErrorCode == 0)
					{
						LogProvider.LogDebug("正在退出宇视的平台登录...",null);
						USER_LOGIN_ID_INFO_S usrLoginID = loginInfo.UniCurrentLoginInfo.stUserLoginIDInfo;
						uint ret = UniViewSDK.IMOS_Logout(ref usrLoginID);
						LogProvider.LogDebug(String.Format("正在退出宇视的平台登录...{0}!", ret == 0 ? "成功" : "失败"),null);
						loginInfo.UniLoginErrorCode = 1;
					}
				}
				// Cleanup runs only after a successful IMOS_Initiate. It then sets the code to 1,
				// which also makes OnQueryRecordForUni refuse queries.
				if (LoginResultWithUni.UniInitErrorCode == 0)
				{
					uint ret = UniViewSDK.IMOS_CleanUp(IntPtr.Zero);
					if (ret != 0)
					{
						LogProvider.LogError(string.Format("宇视视频在初始化时出现故障, 系统已进行异常处理. 但监控到,IMOS_Initiate 方法对应的资源回收方法:IMOS_CleanUp执行不成功."),null);
					}
					else
					{
						LogProvider.LogDebug("成功释放所有宇视SDK的资源...!",null);
					}
					LoginResultWithUni.UniInitErrorCode = 1;
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
		}
		//初始化海康平台
		private static bool InitializeHik()
		{
            // HikPt_Init and HikPt_Login both return 0 on success, and the static fields hold
            // those return codes. StartVod and OnQueryRecordForHik treat HikLoginHandle == 0 as
            // the logged-in state.
            try
            {
                LogProvider.LogDebug("正在初始化海康SDK...", null);
                HikInitHandle = HikVisionSDK.HikPt_Init();
                if (HikInitHandle != 0)
                {
                    LogHikError("正在初始化海康SDK...失败!");
                    return false;
                }
                LogProvider.LogDebug("正在初始化海康SDK...成功!", null);
                LogProvider.LogDebug(String.Format("正在登录到海康视频平台...[平台IP:{0};平台端口:{1}; 平台账号:{2}; 平台密码:{3}]", ConfigProvider.HikRemoteServerIP, ConfigProvider.HikRemoteServerPort, ConfigProvider.HikRemoteServerLoginName, "******"), null);
                HikLoginInfo loginInfo = new HikLoginInfo();
                loginInfo.szUserName = ConfigProvider.HikRemoteServerLoginName;
                loginInfo.szPassword = ConfigProvider.HikRemoteServerPassword;
                loginInfo.szServerUrl = ConfigProvider.HikRemoteServerIP;
                loginInfo.uServerPort = (uint)ConfigProvider.HikRemoteServerPort;
                HikLoginHandle = HikVisionSDK.HikPt_Login(ref loginInfo);
                if (HikLoginHandle != 0)
                {
                    var szErrorBuffer = new byte[512];
                    szErrorBuffer.Initialize();
                    int nErrorBufferMaxLength = HikVisionSDK.HikPt_GetLastError(szErrorBuffer, szErrorBuffer.Length);
                    // LogHikError reads the SDK's last error, logs it and raises the static
                    // OnErrorMessage event.
                    LogHikError(String.Format("用户:[{0}]登录海康中心平台[{1}:{2}]失败！", loginInfo.szUserName, loginInfo.szServerUrl, loginInfo.uServerPort));
                }
                // Returns true only when login returned 0. A failed login after a successful init
                // leaves HikInitHandle at 0, so UnInitializeHik will still call HikPt_Uninit.
                return HikLoginHandle == 0;
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString(), null);
                // The rollback runs in reverse order: it logs out if the login had succeeded, then
                // uninitializes if the init had succeeded. Each static is reset to -1 so later
                // checks see the platform as down.
                if (HikLoginHandle == 0)
                {
                    LogProvider.LogDebug("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出海康的平台登录...", null);
                    int ret = HikVisionSDK.HikPt_Logout();
                    LogProvider.LogDebug(String.Format("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出海康的平台登录...{0}!", ret == 0 ? "成功" : "失败"), null);
                    HikLoginHandle = -1;
                }
                if (HikInitHandle == 0)
                {
                    LogProvider.LogDebug("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在回收海康平台初始化资源...", null);
                    int ret = HikVisionSDK.HikPt_Uninit();
                    LogProvider.LogDebug(String.Format("海康平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在回收海康平台初始化资源...{0}!", ret == 0 ? "成功" : "失败"), null);
                    HikInitHandle = -1;
                }
                return false;
            }
		}
        //获取宇视实时预览所需的通道编号
        public byte[] GetChannel()
        {
            // Returns the live channel code set by StartLiveWithUni. It is null before a Uni live
            // start and after OnFreeChannelCodeForUni.
            return UniCurrentChannelCodeBytesForLive;
        }
		//退出海康平台
		private static void UnInitializeHik()
		{
			try
			{
				// HikInitHandle is 0 after a successful init and -1 otherwise, including after
				// this method. HikPt_Uninit therefore runs once per successful init, and the log
				// counts any non-negative return as success.
				if (HikInitHandle >= 0)
				{
					int ret = HikVisionSDK.HikPt_Uninit();
					LogProvider.LogDebug(String.Format("正在回收海康平台初始化资源...{0}!", ret >= 0 ? "成功" : "失败"),null);
					HikInitHandle = -1;
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
		}
		//登录到宇视平台, 并申请播放通道
		private static LoginResultWithUni LoginRemotePlatformWithUni(string remoteIP, int remotePort, string loginName, string password)
		{
			// Returns null on every failure path. A filled LoginResultWithUni comes back only when
			// encryption, login and IMOS_StartPlayer all returned 0. loginRet and startPlayerRet
			// start at 1 so the catch block can tell whether the login had happened.
			LoginResultWithUni loginResult = null;
			uint loginRet = 1;
			LOGIN_INFO_S loginInfo = default(LOGIN_INFO_S);
			uint startPlayerRet = 1;
			try
			{
				LogProvider.LogDebug("正在加密宇视平台SDK的登录密码...", null);
				// The SDK writes the encrypted password into a 128-byte unmanaged buffer, which is
				// read back as an ANSI string. The buffer is freed on both the failure and the
				// success path.
				IntPtr pEncryptedPassword = Marshal.AllocHGlobal(128);
				uint encryptRet = UniViewSDK.IMOS_Encrypt(password, (uint)password.Length, pEncryptedPassword);
				if (encryptRet != 0)
				{
					LogProvider.LogDebug(string.Format("正在加密宇视平台SDK的登录密码...失败! 错误编码:{0}", encryptRet), null);
					Marshal.FreeHGlobal(pEncryptedPassword);
					FireEventForErrorMessage("正在初始化宇视SDK...失败!");
					return loginResult;
				}
				LogProvider.LogDebug("正在加密宇视平台SDK的登录密码...成功!", null);
				LogProvider.LogDebug("正在返序列化平台登录密码...", null);
				string encryptedPassword = Marshal.PtrToStringAnsi(pEncryptedPassword);
				Marshal.FreeHGlobal(pEncryptedPassword);
				LogProvider.LogDebug("正在返序列化平台登录密码...成功!", null);
				LogProvider.LogDebug(string.Format("正在登录到宇视平台...[平台IP:{0}; 平台端口:{1}; 平台账号:{2}; 平台密码:{3}]", remoteIP, remotePort, loginName, "******"), null);
				// IMOS_LoginEx fills an unmanaged LOGIN_INFO_S, which is copied into the managed
				// struct with PtrToStructure and then freed.
				IntPtr pLoginInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LOGIN_INFO_S)));
				loginRet = UniViewSDK.IMOS_LoginEx(loginName, encryptedPassword, remoteIP, "N/A", pLoginInfo);
				if (loginRet != 0)
				{
					LogProvider.LogDebug(string.Format("正在登录到宇视平台...失败! 错误编码:{0}", loginRet), null);
					Marshal.FreeHGlobal(pLoginInfo);
					FireEventForErrorMessage(string.Format("用户:[{0}]登录宇视平台[{1}:{2}]失败！错误码为：[{3}]", loginName, remoteIP, remotePort, loginRet));
					return loginResult;
				}
				LogProvider.LogDebug("正在登录到宇视平台...成功!", null);
				LogProvider.LogDebug("正在反序列化宇视登录账号信息...", null);
				loginInfo = (LOGIN_INFO_S)Marshal.PtrToStructure(pLoginInfo, typeof(LOGIN_INFO_S));
				Marshal.FreeHGlobal(pLoginInfo);
				LogProvider.LogDebug("正在反序列化宇视登录账号信息...成功! 初始化宇视平台成功!", null);
				LogProvider.LogDebug("正在向宇视平台申请通道数...", null);
				// IMOS_StartPlayer is asked for 64 play windows, and the window info array is
				// freed right after the call. On failure, the login just made is logged out before
				// null is returned.
				IntPtr pWndInfo = Marshal.AllocHGlobal(64 * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
				startPlayerRet = UniViewSDK.IMOS_StartPlayer(ref loginInfo.stUserLoginIDInfo, 64, pWndInfo);
				Marshal.FreeHGlobal(pWndInfo);
				if (startPlayerRet != 0)
				{
					LogProvider.LogDebug("正在向宇视平台申请通道数...失败! 错误编码:" + startPlayerRet.ToString(), null);
					UniViewSDK.IMOS_Logout(ref loginInfo.stUserLoginIDInfo);
					return loginResult;
				}
				LogProvider.LogDebug("正在向宇视平台申请通道数...成功!", null);
				// Both codes stored here are 0; UnInitializeUni later sets them to 1 as it stops
				// the player and logs out.
				loginResult = new LoginResultWithUni();
				loginResult.UniCurrentLoginInfo = loginInfo;
				loginResult.UniLoginErrorCode = loginRet;
				loginResult.UniStartPlayerResult = startPlayerRet;
				return loginResult;
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(), null);
				// If the exception came after a successful login, that session is logged out
				// before null is returned.
				if (loginRet == 0)
				{
					LogProvider.LogDebug("宇视平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出宇视的平台登录...", null);
					USER_LOGIN_ID_INFO_S usrLoginID = loginInfo.stUserLoginIDInfo;
					uint ret = UniViewSDK.IMOS_Logout(ref usrLoginID);
					LogProvider.LogDebug(string.Format("宇视平台初始化时出现导故障,系统已成功处理,并正在回滚: 正在退出宇视的平台登录...{0}!", ret == 0 ? "成功" : "失败"), null);
					loginRet = 1;
				}
				return loginResult;
			}
		}

		//事件：在视频播放控件发生错误时触发
		public static event Action<string> OnErrorMessage;
		//触发OnErrorMessage
		private static void FireEventForErrorMessage(string errorMessage)
		{
			// The event is static, so one handler receives errors from every CameraControl
			// instance and from the static login code.
			if (OnErrorMessage != null)
			{
				OnErrorMessage(errorMessage);
			}
		}
		//开始实时预览,启动前务必设置相应参数
		public ResultMessage StartLive(string cameraCode, CameraCatetory category, string streamType = "0")
		{
			// Starts from a failure result, so the finally block registers the control only when a
			// branch reported success.
			ResultMessage resultMessage = new ResultMessage()
			{
				IsSuccess = false,
				ErrorMessage = "系统中出现未知错误"
			};
			try
			{
                // A GG_HIK_VISION request is rewritten to GG_UNI_VIEW before anything is stored.
                // As a result, CheckIsHikCamera(category) below is false, and live preview goes
                // through StartLiveWithUni with the GG_UNI_VIEW login.
                if (category == CameraCatetory.GG_HIK_VISION) category = CameraCatetory.GG_UNI_VIEW;
				CameraCode = cameraCode;
				this.currentCameraCatetory = category;
				StreamType = streamType;
                // An empty or null stream type becomes "2". Any other value not in the stream-type
                // tables falls back to each branch's default: 0 for Uni and -1 for Hik.
                if (String.IsNullOrEmpty(streamType)) StreamType = "2";
				LogProvider.LogDebug(String.Format("码流设置为：{0}",this.StreamType),null);
				if (CheckIsHikCamera(category))
				{
					resultMessage = StartLiveWithHik();
				}
				else
				{
					resultMessage = StartLiveWithUni();
				}
				return resultMessage;
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
				resultMessage = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = ex.Message
				};
				return resultMessage;
			}
			finally
			{
				// Registration happens in finally and only after success, so IsLiveVedioPlaying
				// and the global list change together. A failed start leaves both as they were.
				if (resultMessage.IsSuccess)
				{
					IsLiveVedioPlaying = true;
					RegeistCameraControlToGlobalCache(this);
				}
			}
		}
		//启动宇视摄像头的实时预览
		private ResultMessage StartLiveWithUni()
		{
			// A control already showing live video has to be stopped first; the flag is set only
			// by StartLive's finally block.
			if (IsLiveVedioPlaying)
			{
				LogProvider.LogDebug(String.Format("系统检测到当前播放窗口正在播放摄像机{0}的实时视频,你的操作被系统终止. 请先停止实时视频!", this.CameraCode), null);
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "需要先停止视频播放"
				};
			}
			LogProvider.LogDebug(String.Format("启动实时视频:{0}播放程序...", this.CameraCode), null);
			LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
			// UniLoginErrorCode 0 marks a good login. A null entry means the login for this
			// category failed at startup or LoginOut was never preceded by Login.
			if (loginInfo == null || loginInfo.UniLoginErrorCode != 0)
			{
				LogProvider.LogDebug("尚未成功登录到宇视平台", null);
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "尚未成功登录到宇视平台"
				};
			}
			// A channel is taken from the SDK for each live start. Every failure after this point
			// releases it through OnFreeChannelCodeForUni, which also sets the property to null.
			UniCurrentChannelCodeBytesForLive = this.GetChannelCodeForUni();
			if (UniCurrentChannelCodeBytesForLive == null)
			{
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "获取视频通道失败"
				};
			}
			byte[] cameraCodeBytes = GetCameraCodeForUni(CameraCode);
			if (cameraCodeBytes == null)
			{
				string message = string.Format("宇视摄像头编号[{0}]转码失败!", CameraCode);

				ResultMessage message1 = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = message
				};
				OnFreeChannelCodeForUni();
				return message1;
			}
			LogProvider.LogDebug(String.Format("正在绑定摄像头{0}的播放控件...", this.CameraCode), null);
			// The login ID is copied out, passed by ref and written back after each SDK call, so
			// the shared UniLoginInfo entry holds whatever the SDK left in it.
			USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
			// Binds the channel to this control's window handle so the stream renders into the
			// control.
			uint bindChannelResult = UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, this.Handle);
			SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
			if (bindChannelResult != 0)
			{
				ResultMessage message = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = String.Format("设置摄像头{0}播放控件失败!", this.CameraCode)
				};
				OnFreeChannelCodeForUni();
				return message;
			}
			LogProvider.LogDebug(String.Format("开始播放摄像头{0}的实时视频...", this.CameraCode), null);
			// The stream type maps through uniStreamType: "0"→0, "1"→1 and "2"→2, and an unknown
			// string keeps 0. IMOS_StartMonitor then plays cameraCodeBytes on the bound channel.
			uint streamType = 0;
			if (this.uniStreamType.ContainsKey(StreamType)) streamType = this.uniStreamType[StreamType];
			uint retValueOfStartPlay = UniViewSDK.IMOS_StartMonitor(ref tmpLoginID, cameraCodeBytes, this.UniCurrentChannelCodeBytesForLive, streamType, 0);
			SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
			if (retValueOfStartPlay != 0)
			{
				ResultMessage message = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = String.Format("播放[{0}]的实时视频失败! 错误代码:{1}", this.CameraCode, retValueOfStartPlay)
				};
				OnFreeChannelCodeForUni();
				return message;
			}
			else
			{
				LogProvider.LogDebug(String.Format("宇视摄像头:{0}的实时预览成功!", this.CameraCode), null);
				return new ResultMessage()
				{
					IsSuccess = true,
					ErrorMessage = string.Empty
				};
			}
		}
		//启动海康摄像头的实时预览
		private ResultMessage StartLiveWithHik()
		{
			ResultMessage resultMessage = new ResultMessage();
			// hikStreamType maps "0"→-1, "1"→0 and "2"→1, and an unknown string also gives -1. For
			// example, "2" is sent as 1.
			int type = -1;
			if (hikStreamType.ContainsKey(StreamType)) type = hikStreamType[StreamType];
			// HikPt_StartPreview returns -1 on failure and otherwise a preview ID. That ID is kept
			// in previewResponseForHik for StopLiveForHik and for live snapshots.
			previewResponseForHik = HikVisionSDK.HikPt_StartPreview(this.CameraCode, this.Handle, null, IntPtr.Zero, type);
			if (previewResponseForHik == -1)
			{
				LogHikError(String.Format("海康摄像头：{0}的实时预览失败!", this.CameraCode));
				resultMessage.IsSuccess = false;
				resultMessage.ErrorMessage = "实时预览失败!";
				return resultMessage;
			}
			LogProvider.LogDebug(String.Format("海康摄像头:{0}的实时预览成功!", this.CameraCode), null);
			resultMessage.IsSuccess = true;
			resultMessage.ErrorMessage = string.Empty;
			return resultMessage;
		}

		//是否正在播放实时视频
		public bool IsLiveVedioPlaying
		{
			get;
			set;
		}
		/// <summary>
		/// 停止实时视频
		/// </summary>
		/// <returns>返回一个ResultMessage对象用于描述该操作的具体结果</returns>
		public ResultMessage StopLive(bool isKeepingScreen = false)
		{
			// Returns a failure without any SDK call when no live video is flagged. The finally
			// block still runs in that case and unregisters the control.
			try
			{
				if (!IsLiveVedioPlaying)
				{
					LogProvider.LogDebug(string.Format("当前摄像机{0}没有启动实时视频播放. 您停止实时视频的操作被系统终止.", this.CameraCode), null);
					return new ResultMessage()
					{
						IsSuccess = false,
						ErrorMessage = "实时视频未启动"
					};
				}
				ResultMessage resultMessage;
				// The branch follows currentCameraCatetory as last stored by StartLive or
				// StartVod.
				if (CheckIsHikCamera(this.currentCameraCatetory))
				{
					resultMessage = StopLiveForHik();
					LogProvider.LogDebug(String.Format("海康摄像头：{0}，停止实时预览：{1}", this.CameraCode, resultMessage.IsSuccess ? "成功" : "失败"),null);
				}
				else
				{
					resultMessage = StopLiveForUni();
					LogProvider.LogDebug(String.Format("宇视摄像头：{0}，停止实时预览：{1}", this.CameraCode, resultMessage.IsSuccess ? "成功" : "失败"),null);
				}
				return resultMessage;
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = ex.Message
				};
			}
			finally
			{
				// DoEvents, a 10 ms sleep and Refresh repaint the control after the stream stops.
				// Passing isKeepingScreen true skips the repaint.
				if (!isKeepingScreen)
				{
					Application.DoEvents();
					Thread.Sleep(10);
					this.Refresh();
				}
				IsLiveVedioPlaying = false;
				// Unregistering must happen before CameraCode is cleared, because the global list
				// matches controls by CameraCode.
				UnRegeistCameraControlToGlobalCache(this);
				CameraCode = string.Empty;
			}
		}
		//停止宇视摄像头的实时预览
		private ResultMessage StopLiveForUni()
		{
			// A missing login entry makes loginInfo null, so the next line throws; StopLive's
			// catch turns that into a failure result.
			LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
			LogProvider.LogDebug(String.Format("启动停止实时视频:{0}播放程序...", this.CameraCode), null);
			if (loginInfo.UniLoginErrorCode != 0)
			{
				LogProvider.LogDebug("尚未成功登录到宇视平台", null);
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "尚未成功登录到宇视平台"
				};
			}
			LogProvider.LogDebug(String.Format("正在关闭视频{0}播放器, 通道编号:{1}...", this.CameraCode, BitConverter.ToString(this.UniCurrentChannelCodeBytesForLive)), null);
			USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
			// The shutdown order is IMOS_StopPlay, then IMOS_StopMonitor, then
			// IMOS_FreeChannelCode. If either of the first two fails, the channel is still freed
			// through OnFreeChannelCodeForUni, which also clears the live channel property.
			uint closeStreamResult = UniViewSDK.IMOS_StopPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive);
			SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
			if (closeStreamResult != 0)
			{
				LogProvider.LogDebug(String.Format("正在关闭视频{0}播放器...失败! 错误代码:{1}", this.CameraCode, closeStreamResult), null);
				OnFreeChannelCodeForUni();
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "关闭视频流通道失败"
				};
			}
			LogProvider.LogDebug(String.Format("正在停止视频{0}播放...", this.CameraCode), null);
			uint stopMonitorResult = UniViewSDK.IMOS_StopMonitor(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, 0);
			SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
			if (stopMonitorResult != 0)
			{
				LogProvider.LogDebug(String.Format("正在停止视频{0}播放...失败! 错误代码:{1}", this.CameraCode, stopMonitorResult), null);
				OnFreeChannelCodeForUni();
				return new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = "关闭视频流通道失败"
				};
			}
			LogProvider.LogDebug(string.Format("正在关闭摄像头{0}的视频通道...", this.CameraCode), null);
			// On this success path the property still holds the freed code bytes until the next
			// live start replaces them.
			UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive);
			SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
			LogProvider.LogDebug(String.Format("启动停止实时视频:{0}播放程序...成功!", this.CameraCode), null);
			return new ResultMessage()
			{
				IsSuccess = true,
				ErrorMessage = string.Empty
			};
		}
		//停止海康摄像头的实时预览
		private ResultMessage StopLiveForHik()
		{
			ResultMessage resultMessage = new ResultMessage();
			// Uses the preview ID from StartLiveWithHik; a return of 0 means stopped.
			int ret = HikVisionSDK.HikPt_StopPreview(this.previewResponseForHik);
			if (ret == 0)
			{
				resultMessage.IsSuccess = true;
				resultMessage.ErrorMessage = string.Empty;
				return resultMessage;
			}
			LogHikError("停止实时预览失败!");
			resultMessage.IsSuccess = false;
			resultMessage.ErrorMessage = "预览失败!";
			return resultMessage;
		}
		//GUID：摄像机编号
		public string CameraCode
		{
			get;
			set;
		}
		//码流号:0-自动，1－主码流，2－子码流
		public string StreamType { get; set; }
		//当前摄像机的类别
		public CameraCatetory currentCameraCatetory
		{
			get;
			set;
		}
		//获取宇视视频平台的登录信息
		private static LoginResultWithUni GetCurrentLoginInfoWithUni(CameraCatetory category)
		{
			// Returns null when the category has no entry, that is, when Uni Login never ran or
			// the category is not one of the two stored keys.
			LoginResultWithUni loginInfo = null;
			if (UniLoginInfo.ContainsKey(category))
			{
				loginInfo = UniLoginInfo[category];
			}
			return loginInfo;
		}
		//设置宇视视频平台的登录信息
		private static void SetCurrentLoginInfoWithUni(CameraCatetory category, LoginResultWithUni loginInfo)
		{
			// Only replaces an existing entry; an unknown category is ignored without error.
			if (UniLoginInfo.ContainsKey(category))
			{
				UniLoginInfo[category] = loginInfo;
			}
		}
		//获取当前宇视平台登录者的ID
		private static USER_LOGIN_ID_INFO_S GetCurrentUserLoginIDWithUni(CameraCatetory category)
		{
			// Falls back to a default USER_LOGIN_ID_INFO_S when there is no login entry, so
			// callers always get a struct to pass by ref.
			USER_LOGIN_ID_INFO_S retUserLoginIDInfo = new USER_LOGIN_ID_INFO_S();
			if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
			{
				retUserLoginIDInfo = UniLoginInfo[category].UniCurrentLoginInfo.stUserLoginIDInfo;
			}
			return retUserLoginIDInfo;
		}
		//设置当前宇视平台登录者的ID
		private static void SetCurrentUserLoginIDWithUni(CameraCatetory category, USER_LOGIN_ID_INFO_S usrLoginID)
		{
			if (UniLoginInfo.ContainsKey(category) && UniLoginInfo[category] != null)
			{
				// LOGIN_INFO_S is a value type, so the ID is written into a copy and the whole
				// copy is stored back on the shared entry.
				LOGIN_INFO_S tmpLoginInfo = UniLoginInfo[category].UniCurrentLoginInfo;
				tmpLoginInfo.stUserLoginIDInfo = usrLoginID;
				UniLoginInfo[category].UniCurrentLoginInfo = tmpLoginInfo;
			}
		}

		//宇视实时视频的通道编码, 只有在调用了IMOS_StartPlayer并成功返回时才会使用该值
		public byte[] UniCurrentChannelCodeBytesForLive
		{
			get;
			set;
		}
		//宇视回放视频的通道编码, 只有在调用了IMOS_StartPlayer并成功返回时才会使用该值
		public byte[] UniCurrentChannelCodeBytesForVod
		{
			get;
			set;
		}
		//宇视回放视频的开始时间
		public DateTime UniReplayBeginTime
		{
			get;
			set;
		}
		//宇视回放视频的结束时间
		public DateTime UniReplayEndTime
		{
			get;
			set;
		}

		/// <summary>
		/// 截图功能
		/// </summary>
		/// <returns></returns>
		public ResultMessage GetScreenShot()
		{
			// Each branch replaces the result object. On an exception, the last assigned result is
			// returned after logging; before any branch runs, that is a fresh ResultMessage.
			ResultMessage resultMessage = new ResultMessage();
			try
			{
				LogProvider.LogDebug(String.Format("启动对实时视频:{0}的截图程序...", this.CameraCode), null);
				if (string.IsNullOrEmpty(this.CameraCode))
				{
					LogProvider.LogDebug("当前视频播放窗口中没有发现可用的摄像机编号", null);
					resultMessage = new ResultMessage()
					{
						IsSuccess = false,
						ErrorMessage = "没有发现可用的摄像机"
					};
				}
				else
				{
					if (CheckIsHikCamera(this.currentCameraCatetory))
					{
						// shotPicturePath is cleared before the snapshot, so an empty value
						// afterwards is reported as a timeout.
						this.shotPicturePath = string.Empty;
						LogProvider.LogDebug("系统检测到当前摄像机属性海康， 正在注册下载进度回调函数...", null);
						pSnapShotCallback callBack = new pSnapShotCallback(this.OnSnapShotCallback);
						string savedDir = ConfigProvider.RewindVideoPath;
						// Files in the snapshot folder whose names start with "Hik" are deleted
						// first. RepairFile gives earlier snapshots exactly that name pattern.
						ClearFiles(savedDir);
						HikSnapParam snapParam = default(HikSnapParam);
						snapParam.nPicType = 0;
						snapParam.nSnapType = 0;
						snapParam.szSaveFolder = savedDir;
						// Live preview takes priority over playback. The preview ID is used when
						// live video is flagged, otherwise the playback instance is used, and with
						// neither active the snapshot is refused.
						if (this.IsLiveVedioPlaying)
						{
							LogProvider.LogDebug("当前正在海康实时视频预览模式下截图...", null);
							int ret = HikVisionSDK.HikPt_PreviewSnapShot(this.previewResponseForHik, ref snapParam, callBack, IntPtr.Zero);
							LogProvider.LogDebug(string.Format("当前正在海康实时视频预览模式下截图...  海康实时视频截图接口的返回值为：{0}", ret), null);
							if (ret != 0)
							{
								LogHikError("海康摄像头实时视频截图失败!");
								byte[] szErrorBuffer = new byte[512];
								szErrorBuffer.Initialize();
								int nErrorBufferMaxLength = HikVisionSDK.HikPt_GetLastError(szErrorBuffer, szErrorBuffer.Length);
								string szLastError = Encoding.Default.GetString(szErrorBuffer).Trim('\0');
								LogProvider.LogError(string.Format("调用HikPt_GetLastError接口获取错误编码：[{0}]， 内部错误信息: [{1}]", nErrorBufferMaxLength, szLastError), null);
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									ErrorMessage = "海康摄像头实时视频截图失败"
								};
								return resultMessage;
							}
							// The value now in snapParam.szSaveFolder overwrites whatever
							// OnSnapShotCallback stored, so the file search below looks through
							// that folder.
							this.shotPicturePath = snapParam.szSaveFolder;
						}
						else
						{
							if (!this.IsVodPlaying)
							{
								LogHikError("未发现当前正在播放的视频!");
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									ErrorMessage = "没有正在播放的视频"
								};
								return resultMessage;
							}
							LogProvider.LogDebug("当前正在海康回放视频模式下截图...", null);
							int ret = HikVisionSDK.HikPt_PlaybackSnapShot(this.playBackLInstanceForHik, ref snapParam, callBack, IntPtr.Zero);
							LogProvider.LogDebug(string.Format("当前正在海康回放视频模式下截图...截图接口的返回值是: {0}", ret), null);
							if (ret != 0)
							{
								LogHikError("海康摄像头回放视频截图失败!");
								byte[] szErrorBuffer = new byte[512];
								szErrorBuffer.Initialize();
								int nErrorBufferMaxLength = HikVisionSDK.HikPt_GetLastError(szErrorBuffer, szErrorBuffer.Length);
								string szLastError = Encoding.Default.GetString(szErrorBuffer).Trim('\0');
								LogProvider.LogError(string.Format("调用HikPt_GetLastError接口获取错误编码：[{0}]， 内部错误信息: [{1}]", nErrorBufferMaxLength, szLastError), null);
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									ErrorMessage = "海康摄像头回放视频截图失败"
								};
								return resultMessage;
							}
							this.shotPicturePath = snapParam.szSaveFolder;
						}
						if (string.IsNullOrWhiteSpace(this.shotPicturePath))
						{
							resultMessage = new ResultMessage()
							{
								IsSuccess = false,
								ErrorMessage = "海康摄像头回放视频截图超时"
							};
						}
						else
						{
							LogProvider.LogDebug(string.Format("海康摄像头截图成功! 图片存储路径为：{0}", this.shotPicturePath), null);
							// RepairFile picks the newest .jpg in the folder and renames it to
							// "Hik" plus the current ticks. That new name is returned to the
							// caller and is the pattern ClearFiles deletes on the next Hik
							// snapshot.
							string fileNewFullName = RepairFile(this.shotPicturePath);
							if (string.IsNullOrWhiteSpace(fileNewFullName))
							{
								LogProvider.LogError(string.Format("移动海康视频的截图临时文件:[{0}] 失败!", this.shotPicturePath), null);
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									FileName = string.Empty,
									ErrorMessage = string.Format("移动海康视频的截图临时文件:[{0}] 失败!", this.shotPicturePath)
								};
							}
							else
							{
								resultMessage = new ResultMessage()
								{
									IsSuccess = true,
									FileName = fileNewFullName,
									ErrorMessage = string.Empty
								};
							}
						}
					}
					else
					{
						this.shotPicturePath = string.Empty;
						// A null login entry for the category throws on the next line and is
						// caught by the outer catch.
						LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
						if (loginInfo.UniLoginErrorCode != 0)
						{
							LogProvider.LogDebug("尚未成功登录到宇视平台", null);
							resultMessage = new ResultMessage()
							{
								IsSuccess = false,
								ErrorMessage = "尚未成功登录到宇视平台"
							};
						}
						else
						{
							// Uni snapshots read only from the live channel, so a control showing
							// Uni playback with no live video returns this error.
							if (this.UniCurrentChannelCodeBytesForLive == null)
							{
								LogProvider.LogDebug("没有找到摄像机的视频通道", null);
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									ErrorMessage = "没有找到摄像机的视频通道"
								};
							}
							else
							{
								byte[] cameraCodeBytes = GetCameraCodeForUni(this.CameraCode);
								if (cameraCodeBytes == null)
								{
									LogProvider.LogDebug(String.Format("摄像头编号:{0}转码失败!", this.CameraCode), null);
									resultMessage = new ResultMessage()
									{
										IsSuccess = false,
										ErrorMessage = String.Format("摄像头编号:{0}转码失败!", this.CameraCode)
									};
								}
								else
								{
									// The target is RewindVideoPath plus "Uni" and the current
									// ticks, passed as bytes in the default ANSI code page. The
									// success result reports that path with ".jpg" appended.
									string saveDirectory = Path.Combine(ConfigProvider.RewindVideoPath, "Uni" + DateTime.Now.Ticks.ToString());
									USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
									uint ret = UniViewSDK.IMOS_SnatchOnceEx(ref tmpLoginID, this.UniCurrentChannelCodeBytesForLive, Encoding.Default.GetBytes(saveDirectory), 1);
									SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
									if (ret == 0)
									{
										LogProvider.LogDebug(String.Format("摄像机:{0}截图成功,已存储到:{1}", this.CameraCode, saveDirectory), null);
										resultMessage = new ResultMessage()
										{
											FileName = saveDirectory + ".jpg",
											IsSuccess = true,
											ErrorMessage = string.Empty
										};
									}
									else
									{
										LogProvider.LogDebug(String.Format("摄像机:{0}截图失败! 错误编码:{1}", this.CameraCode, ret), null);
										resultMessage = new ResultMessage()
										{
											IsSuccess = false,
											ErrorMessage = String.Format("摄像机:{0}截图失败! 错误编码:{1}", this.CameraCode, ret)
										};
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return resultMessage;
		}
		//清空目录下的文件内容
		private void ClearFiles(string saveDir)
		{
			try
			{
				// Only the top level of the folder is scanned. A missing folder throws and is only
				// logged, so the snapshot still goes ahead.
				string[] files = Directory.GetFiles(saveDir);
				foreach (string file in files)
				{
					string fileName = Path.GetFileNameWithoutExtension(file);
					if (fileName.StartsWith("Hik"))
					{
						File.Delete(file);
					}
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
		}
		//转换由海康视频平台的保存的格式,以增加兼容性
		private string RepairFile(string shotPicturePath)
		{
			string filePathCopy = string.Empty;
			try
			{
				// Returns an empty string when the folder has no .jpg or the move fails;
				// GetScreenShot reports that as a failure.
				string srcFilePath = this.GetNewestFile(shotPicturePath, "*.jpg");
				if (!string.IsNullOrWhiteSpace(srcFilePath))
				{
					string filePathGet = Path.GetDirectoryName(srcFilePath);
					// The renamed file stays in the same folder, and the tick value gives
					// snapshots taken at different instants different names.
					string filePath = Path.Combine(filePathGet, "Hik" + DateTime.Now.Ticks.ToString() + ".jpg");
					File.Move(srcFilePath, filePath);
					filePathCopy = filePath;
				}
				else
				{
					LogProvider.LogError(string.Format("未在：[{0}] 中找到任何符合条件的图片!", shotPicturePath), null);
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return filePathCopy;
		}
		//获取某一个目录下最新的文件路径名
		private string GetNewestFile(string dirPath, string filter)
		{
			string newestFile = string.Empty;
			try
			{
				// Each file's time is the later of its creation and last-write times. Only a
				// strictly later time replaces the current pick, so on ties the first file
				// enumerated wins. An empty or missing folder returns an empty string.
				DirectoryInfo directory = new DirectoryInfo(dirPath);
				FileInfo[] files = directory.GetFiles(filter);
				FileInfo firstFile = null;
				foreach (FileInfo file in files)
				{
					if (firstFile == null)
					{
						firstFile = file;
					}
					DateTime firstFileTime = (firstFile.CreationTime > firstFile.LastWriteTime) ? firstFile.CreationTime : firstFile.LastWriteTime;
					DateTime currentFileTime = (file.CreationTime > file.LastWriteTime) ? file.CreationTime : file.LastWriteTime;
					if (currentFileTime > firstFileTime)
					{
						firstFile = file;
					}
				}
				if (firstFile != null)
				{
					newestFile = firstFile.FullName;
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return newestFile;
		}
		//事件：截取海康视频时产生的事件通知
		private void OnSnapShotCallback(int lSession, int nErr, string picPath, IntPtr pUser)
		{
			// The Hik SDK calls this with the picture path, and GetScreenShot reads
			// shotPicturePath after the snapshot call returns.
			this.shotPicturePath = picPath;
		}

		//回放时的播放进度
		public event Action<double> OnVodPlayPos;

		//回放视频时的状态
		public bool IsVodPlaying
		{
			get;
			private set;
		}
		///<summary>
		///开始回放多应用平台上的视频
		///<para>category:摄像机所属的平台</para>
		///<para>startTime:查询开始时间</para>
		///<para>endTime:查询结束时间</para>
		///</summary> 
		public ResultMessage StartVod(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime, bool isKeepingScreen = false)
		{
			// Failure is the default: every early return leaves IsSuccess false and only sets
			// ErrorMessage.
			ResultMessage resultMessage = new ResultMessage();
			resultMessage.IsSuccess = false;
			try
			{
				// A control already in playback refuses a new one until StopVod has run.
				if (this.IsVodPlaying)
				{
					resultMessage.ErrorMessage = "当前窗口正在回放视频: " + cameraCode;
					return resultMessage;
				}
				// When isKeepingScreen is false, StopVod runs first. Its finally block clears
				// IsVodPlaying and CameraCode, which are set again below.
				if (!isKeepingScreen)
				{
					StopVod(isKeepingScreen);
				}
				CameraCode = cameraCode;
				this.currentCameraCatetory = category;
				if (CheckIsHikCamera(this.currentCameraCatetory))
				{
					// HikLoginHandle 0 is the logged-in state set by InitializeHik.
					if (HikLoginHandle != 0)
					{
						resultMessage.ErrorMessage = "当前系统未登录到海康平台";
						resultMessage.IsSuccess = false;
						return resultMessage;
					}
					// Times are sent as seconds since the Unix epoch, computed from local time by
					// GetTotalSeconds.
					long beginTime = GetTotalSeconds(startTime);
					long finishedTime = GetTotalSeconds(endTime);
					// The record XML is kept in the static szResultXml and handed to
					// HikPt_StartPlayBack for the queried range in this window. A negative return
					// means failure.
					szResultXml = QueryResultXmlForHikVideo(CameraCode, startTime, endTime);
					playBackLInstanceForHik = HikVisionSDK.HikPt_StartPlayBack(this.Handle, szResultXml, beginTime, finishedTime, null, IntPtr.Zero);
					if (playBackLInstanceForHik < 0)
					{
						LogHikError("回放录像失败!");
						resultMessage.IsSuccess = false;
						resultMessage.ErrorMessage = "回放录像失败";
						return resultMessage;
					}
					this.IsVodPlaying = true;
					resultMessage.IsSuccess = true;
					// On success, ErrorMessage carries the played range as text in the form
					// "[yyyy-MM-dd HH:mm:ss] -- [yyyy-MM-dd HH:mm:ss]", not an error.
					resultMessage.ErrorMessage = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] -- [{1:yyyy-MM-dd HH:mm:ss}]", startTime, endTime);
					return resultMessage;
				}
				else
				{
					// IsVodPlaying is set before the Uni steps and reset to false on each failure
					// return and in the catch.
					IsVodPlaying = true;
					// A null login entry throws on the next line and is handled by the catch.
					// UniStartPlayerResult 0 means IMOS_StartPlayer succeeded at login.
					LoginResultWithUni tmpLoginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
					USER_LOGIN_ID_INFO_S tmpLoginId = tmpLoginInfo.UniCurrentLoginInfo.stUserLoginIDInfo;
					if (tmpLoginInfo.UniStartPlayerResult != 0)
					{
						resultMessage.ErrorMessage = "当前系统未登录到宇视平台";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					// A channel left from an earlier Uni playback is stopped and freed before a
					// new one is taken.
					if (this.UniCurrentChannelCodeBytesForVod != null)
					{
						UniViewSDK.IMOS_StopPlay(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod);
						UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod);
						SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
						this.UniCurrentChannelCodeBytesForVod = null;
					}
					// Only the first record file found is played, even when the range spans
					// several; recordInfosForUni keeps the whole list.
					this.recordInfosForUni = OnQueryRecordWithStructListForUni(this.currentCameraCatetory, cameraCode, startTime, endTime);
					if (this.recordInfosForUni == null || this.recordInfosForUni.Count < 1)
					{
						resultMessage.ErrorMessage = "未查询到摄像机在选中时间段内的任务录像";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					RECORD_FILE_INFO_S recordFileinfo = this.recordInfosForUni[0];
					GET_URL_INFO_S urlInfo = new GET_URL_INFO_S
					{
						szCamCode = GetCameraCodeForUni(cameraCode),
						szClientIp = tmpLoginId.szUserIpAddress,
						szFileName = recordFileinfo.szFileName,
						stRecTimeSlice = new TIME_SLICE_S
						{
							szBeginTime = new byte[32],
							szEndTime = new byte[32]
						}
					};
					// The start and end bytes of that first record are copied into the 32-byte
					// buffers of the URL request.
					Array.Copy(recordFileinfo.szStartTime, urlInfo.stRecTimeSlice.szBeginTime, recordFileinfo.szStartTime.Length);
					Array.Copy(recordFileinfo.szEndTime, urlInfo.stRecTimeSlice.szEndTime, recordFileinfo.szEndTime.Length);
					LogProvider.LogDebug("正在查询摄像机回放视频的URL信息...", null);
					URL_INFO_S urlResult = default(URL_INFO_S);
					uint ret = UniViewSDK.IMOS_GetRecordFileURL(ref tmpLoginId, ref urlInfo, ref urlResult);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
					if (ret != 0)
					{
						LogProvider.LogError("正在查询摄像机回放视频的URL信息...失败! 错误编码:" + ret.ToString(), null);
						resultMessage.ErrorMessage = "查询摄像机回放视频的URL信息失败";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					LogProvider.LogDebug("正在查询摄像机回放视频的URL信息...成功!", null);
					LogProvider.LogDebug("正在打开宇视摄像机回放视频流...", null);
					// A fresh channel code is requested here. If IMOS_OpenVodStream fails, the
					// code stays in UniCurrentChannelCodeBytesForVod, and the next StartVod stops
					// and frees it.
					this.UniCurrentChannelCodeBytesForVod = this.GetChannelCodeForUni();
					// Playback streams over TCP from the VOD server address and port returned with
					// the URL.
					ret = UniViewSDK.IMOS_OpenVodStream(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod, urlResult.szURL, urlResult.stVodSeverIP.szServerIp, urlResult.stVodSeverIP.usServerPort, (uint)XP_PROTOCOL_E.XP_PROTOCOL_TCP);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
					if (ret != 0)
					{
						LogProvider.LogError("正在打开宇视摄像机回放视频流...失败! 错误编码:" + ret.ToString(), null);
						resultMessage.ErrorMessage = "打开宇视摄像机回放视频流失败";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					LogProvider.LogDebug("正在打开宇视摄像机回放视频流...成功!", null);
					LogProvider.LogError("正在设置宇视摄像机回放视频的播放器...", null);
					uint ret2 = UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod, this.Handle);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
					if (ret2 != 0)
					{
						OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForVod);
						this.UniCurrentChannelCodeBytesForVod = null;
						LogProvider.LogError("正在设置宇视摄像机回放视频的播放器...失败!", null);
						resultMessage.ErrorMessage = "设置宇视频摄像机播放器失败";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					LogProvider.LogDebug("正在设置宇视摄像机回放视频的播放器...成功!", null);
					// The callback body is empty, so decoded frames are not processed in managed
					// code.
					this.uniDecodeVideoCallback = new UniViewSDK.StreamCallbackPf(this.OnDecodeVideoForUni);
					IntPtr callBackPointer = Marshal.GetFunctionPointerForDelegate(this.uniDecodeVideoCallback);
					UniViewSDK.IMOS_SetDecodeVideoDataCB(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod, callBackPointer,true, 0);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
					LogProvider.LogDebug("正在回放宇视摄像机视频...", null);
					ret = UniViewSDK.IMOS_StartPlay(ref tmpLoginId, this.UniCurrentChannelCodeBytesForVod);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginId);
					if (ret != 0)
					{
						OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForVod);
						this.UniCurrentChannelCodeBytesForVod = null;
						LogProvider.LogError("正在回放宇视摄像机视频...失败", null);
						resultMessage.ErrorMessage = "回放宇视频摄像机视频失败";
						this.IsVodPlaying = false;
						return resultMessage;
					}
					// The begin and end times come from the first record's byte arrays decoded as
					// UTF-8. timerPlayback_Tick uses them to turn the played time into a
					// percentage.
					this.UniReplayBeginTime = DateTime.Parse(Encoding.UTF8.GetString(recordFileinfo.szStartTime));
					this.UniReplayEndTime = DateTime.Parse(Encoding.UTF8.GetString(recordFileinfo.szEndTime));
					this.timerPlayback.Start();
					LogProvider.LogDebug("正在回放宇视摄像机视频...成功", null);
					this.IsVodPlaying = true;
					resultMessage.IsSuccess = true;
					resultMessage.ErrorMessage = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] -- [{1:yyyy-MM-dd HH:mm:ss}]", this.UniReplayBeginTime, this.UniReplayEndTime);
					return resultMessage;
				}
			}
			catch (Exception ex)
			{
				this.IsVodPlaying = false;
				LogProvider.LogError(ex.ToString(),null);
				resultMessage = new ResultMessage();
				resultMessage.IsSuccess = false;
				resultMessage.ErrorMessage = ex.Message;
				return resultMessage;
			}
			finally
			{
				// The control is refreshed after every outcome, success included, unless
				// isKeepingScreen is true.
				if (!isKeepingScreen) this.Refresh();
			}
		}
		//宇视回放视频的解码回调函数
		private void OnDecodeVideoForUni(ref USER_LOGIN_ID_INFO_S stUserLoginInfo, byte[] pcChannelCode, XP_PICTURE_DATA_S pstParseVideoData, int lUserParam, int lReserved)
		{
		}
		//回放时的快进快退功能
		public ResultMessage PlayOnSpeed(PlaySpeed playSpeed)
		{
			ResultMessage message;
			try
			{
				if (CheckIsHikCamera(this.currentCameraCatetory))
				{
					// Hik speeds are signed multipliers sent with the HikPlayBackSpeed command on
					// the current playback instance.
					long lSpSize = GetSpeedParamForHik(playSpeed);
					int nResult = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikCameraControl.HikPlayBackSpeed, lSpSize);
					if (nResult != 0)
					{
						LogHikError("海康摄像头快进快退失败");
						message = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "海康摄像头快进快退失败"
						};
						return message;
					}
				}
				else
				{
					// The Uni status is looked up by name: "XP_PLAY_STATUS" plus the PlaySpeed
					// name, so _2_FORWARD gives XP_PLAY_STATUS_2_FORWARD. A name missing from
					// XP_PLAY_STATUS_E makes Enum.Parse throw, and the catch returns a failure.
					XP_PLAY_STATUS_E playStatus = (XP_PLAY_STATUS_E)Enum.Parse(typeof(XP_PLAY_STATUS_E), "XP_PLAY_STATUS" + playSpeed);
					USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
					uint ret = UniViewSDK.IMOS_SetPlaySpeed(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, (uint)playStatus);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					if (ret != 0)
					{
						LogProvider.LogDebug("宇视摄像头快进快退失败, 错误代码: " + ret, null);
						message = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "宇视摄像头快进快退失败"
						};
						return message;
					}
				}
				message = new ResultMessage()
				{
					IsSuccess = true,
					ErrorMessage = string.Empty
				};
				return message;
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
				message = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = ex.Message
				};
				return message;
			}
		}
		//将回放速度转换成海康回放控制所需的速度参数
		private long GetSpeedParamForHik(PlaySpeed playSpeed)
		{
			// Maps a speed to a multiplier whose sign gives direction; for example, _8_BACKWARD
			// gives -8. Half and quarter speeds map to ±1, and any unlisted value maps to 1.
			switch (playSpeed)
			{
				case PlaySpeed._1_BACKWARD:
					return -1L;
				case PlaySpeed._1_FORWARD:
					return 1L;
				case PlaySpeed._16_BACKWARD:
					return -16L;
				case PlaySpeed._16_FORWARD:
					return 16L;
				case PlaySpeed._2_BACKWARD:
					return -2L;
				case PlaySpeed._2_FORWARD:
					return 2L;
				case PlaySpeed._4_BACKWARD:
					return -4L;
				case PlaySpeed._4_FORWARD:
					return 4L;
				case PlaySpeed._8_BACKWARD:
					return -8L;
				case PlaySpeed._8_FORWARD:
					return 8L;
				case PlaySpeed._HALF_BACKWARD:
					return -1L;
				case PlaySpeed._HALF_FORWARD:
					return 1L;
				case PlaySpeed._QUARTER_BACKWARD:
					return -1L;
				case PlaySpeed._QUARTER_FORWARD:
					return 1L;
				default:
					return 1L;
			}
		}
		//暂停视频播放
		public ResultMessage PauseVod()
		{
			ResultMessage resultMessage = new ResultMessage();
			try
			{
				// Pause requires IsVodPlaying. It acts on the Hik playback instance or on the Uni
				// VOD channel, according to currentCameraCatetory.
				if (!this.IsVodPlaying)
				{
					resultMessage = new ResultMessage()
					{
						IsSuccess = false,
						ErrorMessage = "回放视频未播放"
					};
					return resultMessage;
				}
				if (CheckIsHikCamera(this.currentCameraCatetory))
				{
					int ret = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikCameraControl.HikPlayBackPause, 0L);
					if (ret != 0)
					{
						LogHikError("暂停录像回放失败!");
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "暂停录像回放失败!"
						};
						return resultMessage;
					}
				}
				else
				{
					USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
					uint ret = UniViewSDK.IMOS_PausePlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					if (ret != 0)
					{
						LogProvider.LogDebug("暂停回放宇视频视频失败, 错误代码:" + ret, null);
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "暂停回放视频失败"
						};
						return resultMessage;
					}
				}
				resultMessage = new ResultMessage()
				{
					IsSuccess = true,
					ErrorMessage = string.Empty
				};
				return resultMessage;
			}
			catch (Exception ex)
			{
				resultMessage = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = ex.Message
				};
				return resultMessage;
			}
		}
		//恢复播放
		public ResultMessage ResumePlay()
		{
			ResultMessage resultMessage = new ResultMessage();
			try
			{
				if (!this.IsVodPlaying)
				{
					resultMessage = new ResultMessage()
					{
						IsSuccess = false,
						ErrorMessage = "回放视频未播放"
					};
					return resultMessage;
				}
				if (CheckIsHikCamera(this.currentCameraCatetory))
				{
					// Resume sends HikPlayBackResume with a zero parameter to the same playback
					// instance that PauseVod used.
					int ret = HikVisionSDK.HikPt_PlayBackControl(this.playBackLInstanceForHik, HikCameraControl.HikPlayBackResume, 0L);
					if (ret != 0)
					{
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "恢复宇视回放视频失败"
						};
						return resultMessage;
					}
				}
				else
				{
					USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
					uint ret = UniViewSDK.IMOS_ResumePlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					if (ret != 0)
					{
						LogProvider.LogDebug( "正在恢复宇视回放视频...失败! 错误代码: " + ret, null);
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "恢复宇视回放视频失败"
						};
						return resultMessage;
					}
				}
				resultMessage = new ResultMessage()
				{
					IsSuccess = true,
					ErrorMessage = string.Empty
				};
				return resultMessage;
			}
			catch (Exception ex)
			{
				resultMessage = new ResultMessage()
				{
					IsSuccess = false,
					ErrorMessage = ex.Message
				};
				return resultMessage;
			}
		}
		//停止视频回放
		public ResultMessage StopVod(bool isKeepingScreen = false)
		{
			// The outer finally always clears IsVodPlaying and CameraCode, whether the stop
			// succeeded, failed or threw. The repaint follows the same isKeepingScreen rule as
			// StopLive.
			try
			{
				ResultMessage resultMessage;
				try
				{
					if (CheckIsHikCamera(this.currentCameraCatetory))
					{
						LogProvider.LogDebug("正在停止海康回放视频...", null);
						// A value of -1 means no Hik playback was started on this control.
						if (this.playBackLInstanceForHik != -1)
						{
							int stopRet = HikVisionSDK.HikPt_StopPlayBack(this.playBackLInstanceForHik);
							if (stopRet == 0)
							{
								resultMessage = new ResultMessage()
								{
									IsSuccess = true,
									ErrorMessage = string.Empty
								};
							}
							else
							{
								LogHikError("停止海康回放录像失败!");
								resultMessage = new ResultMessage()
								{
									IsSuccess = false,
									ErrorMessage = "停止海康回放录像失败!"
								};
							}
						}
						else
						{
							resultMessage = new ResultMessage()
							{
								IsSuccess = false,
								ErrorMessage = "海康录像未开始回放"
							};
						}
						return resultMessage;
					}
					// A null VOD channel means the Uni playback was already stopped or never
					// started.
					if (UniCurrentChannelCodeBytesForVod == null)
					{
						LogProvider.LogDebug("系统已释放与宇视视频服务器之间的通讯通道，不能继续停止回放视频!", null);
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "系统已释放与宇视视频服务器之间的通讯通道，不能继续停止回放视频!"
						};
						return resultMessage;
					}
					LogProvider.LogDebug(String.Format("正在关闭宇视回放视频{0}播放器, 通道编号:{1}...", this.CameraCode, BitConverter.ToString(this.UniCurrentChannelCodeBytesForVod)), null);
					USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
					// The Uni stop order is IMOS_StopPlay, then IMOS_FreeChannelCode, then
					// unbinding the window with IntPtr.Zero. The timer stops and the channel
					// property is cleared only when IMOS_StopPlay succeeds.
					uint ret = UniViewSDK.IMOS_StopPlay(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					if (ret != 0)
					{
						LogProvider.LogDebug(String.Format("正在关闭宇视回放视频{0}播放器...失败! 错误代码:{1}", this.CameraCode, ret), null);
						resultMessage = new ResultMessage()
						{
							IsSuccess = false,
							ErrorMessage = "关闭视频流通道失败"
						};
						return resultMessage;
					}
					LogProvider.LogDebug(string.Format("正在关闭摄像头{0}的回放视频通道...", this.CameraCode), null);
					UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					UniViewSDK.IMOS_SetPlayWnd(ref tmpLoginID, this.UniCurrentChannelCodeBytesForVod, IntPtr.Zero);
					SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
					LogProvider.LogDebug(String.Format("启动停止回放视频:{0}播放程序...成功!", this.CameraCode), null);
					resultMessage = new ResultMessage()
					{
						IsSuccess = true,
						ErrorMessage = string.Empty
					};
					this.timerPlayback.Stop();
					this.UniCurrentChannelCodeBytesForVod = null;
					return resultMessage;
				}
				catch (Exception ex)
				{
					LogProvider.LogError(ex.ToString(),null);
					resultMessage = new ResultMessage()
					{
						IsSuccess = false,
						ErrorMessage = ex.Message
					};
					return resultMessage;
				}
			}
			finally
			{
				this.IsVodPlaying = false;
				CameraCode = string.Empty;
				if (!isKeepingScreen)
				{
					Application.DoEvents();
					Thread.Sleep(10);
					this.Refresh();
				}
			}
		}
		//查询从startTime到endTime间的录像文件信息
		private List<RECORD_FILE_INFO_S> OnQueryRecordWithStructListForUni(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
		{
			// Pages through the results 30 rows at a time into a fixed unmanaged buffer sized for
			// 30 records, copying each row out before the next call reuses the buffer. For
			// example, a total of 75 rows takes pages starting at 0, 30 and 60 and stops once 75
			// rows are read.
			List<RECORD_FILE_INFO_S> retList = new List<RECORD_FILE_INFO_S>();
			try
			{
				uint nRowCntOfPage = 0U;
				QUERY_PAGE_INFO_S sQueryPageInfo = default(QUERY_PAGE_INFO_S);
				REC_QUERY_INFO_S recQuery = new REC_QUERY_INFO_S
				{
					szReserve = new byte[32],
					szCamCode = GetCameraCodeForUni(cameraCode),
					stQueryTimeSlice = new TIME_SLICE_S
					{
						szBeginTime = new byte[32]
					}
				};
				// Times are written as "yyyy-MM-dd HH:mm:ss" (19 bytes) into zero-filled 32-byte
				// arrays, so the remaining zero bytes end the string.
				string beginTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");
				Encoding.Default.GetBytes(beginTime, 0, Encoding.Default.GetByteCount(beginTime), recQuery.stQueryTimeSlice.szBeginTime, 0);
				recQuery.stQueryTimeSlice.szEndTime = new byte[32];
				string finishedTime = endTime.ToString("yyyy-MM-dd HH:mm:ss");
				Encoding.Default.GetBytes(finishedTime, 0, Encoding.Default.GetByteCount(finishedTime), recQuery.stQueryTimeSlice.szEndTime, 0);
				IntPtr pOutRecordList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * 30);
				IntPtr pOutPageInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RSP_PAGE_INFO_S)));

				uint tmp;
				do
				{
					sQueryPageInfo.ulPageFirstRowNumber = nRowCntOfPage;
					sQueryPageInfo.ulPageRowNum = 30U;
					USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(category);
					uint retVal = UniViewSDK.IMOS_RecordRetrieval(ref tmpLoginID, ref recQuery, ref sQueryPageInfo, pOutPageInfo, pOutRecordList);
					
					SetCurrentUserLoginIDWithUni(category, tmpLoginID);
					// An SDK error stops paging and returns whatever rows were already collected,
					// possibly none.
					if (retVal != 0)
					{
						break;
					}
					RSP_PAGE_INFO_S retPageInfo = (RSP_PAGE_INFO_S)Marshal.PtrToStructure(pOutPageInfo, typeof(RSP_PAGE_INFO_S));
					tmp = retPageInfo.ulTotalRowNum;
					for (int i = 0; i < retPageInfo.ulRowNum; i++)
					{
						// Each row lies at the base address plus its index times the struct size,
						// computed in 64-bit arithmetic.
						IntPtr recordPtr = new IntPtr(pOutRecordList.ToInt64() + Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * i);
						RECORD_FILE_INFO_S tmpRecordFileInfo = (RECORD_FILE_INFO_S)Marshal.PtrToStructure(recordPtr, typeof(RECORD_FILE_INFO_S));
						retList.Add(tmpRecordFileInfo);
					}
					nRowCntOfPage += retPageInfo.ulRowNum;
				} while (tmp > nRowCntOfPage);
				Marshal.FreeHGlobal(pOutRecordList);
				Marshal.FreeHGlobal(pOutPageInfo);
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.Message, null);
			}
			return retList;
		}
		//根据指定的摄像机编号及回放时间段查询该摄像机在指定时间段内的所有录像记录
		private string QueryResultXmlForHikVideo(string cameraCode, DateTime beginTime, DateTime endTime)
		{
			string retXml = string.Empty;
			// A 204800-byte zeroed buffer receives the XML, and trailing NULs are trimmed from it.
			// A -1 return gives an empty string.
			int bufferSize = 204800;
			byte[] buffer = new byte[bufferSize];
			buffer.Initialize();
			long t1 = GetTotalSeconds(beginTime);
			long t2 = GetTotalSeconds(endTime);
			int ret = HikVisionSDK.HikPt_QueryRecord(cameraCode, t1, t2, buffer, bufferSize, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
			LogProvider.LogDebug("正在查询录像...完成。返回值： " + ret.ToString(), null);
			if (ret != -1)
			{
				retXml = Encoding.Default.GetString(buffer).Trim('\0');
			}
			return retXml;
		}
		//获取宇视平台预览所需的通道编号
		private byte[] GetChannelCodeForUni()
		{
			byte[] channelCodeBytes = null;
			try
			{
				LogProvider.LogDebug("系统正在获取视频通道信息...", null);
				// The channel code is read as the ANSI string at the start of the 64-window buffer
				// and re-encoded as UTF-8. Any failure returns null, which StartLiveWithUni
				// reports as no channel.
				IntPtr pWndInfo = Marshal.AllocHGlobal(64 * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)));
				USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(this.currentCameraCatetory);
				uint ret = UniViewSDK.IMOS_GetChannelCode(ref tmpLoginID, pWndInfo);
				SetCurrentUserLoginIDWithUni(this.currentCameraCatetory, tmpLoginID);
				if (ret == 0)
				{
					string channelCode = Marshal.PtrToStringAnsi(pWndInfo);
					channelCodeBytes = Encoding.UTF8.GetBytes(channelCode);
					LogProvider.LogDebug("系统正在获取视频通道信息...成功!", null);
				}
				else
				{
					LogProvider.LogError(string.Format("系统正在获取视频通道信息...失败! 错误编码:{0}", ret), null);
				}
				Marshal.FreeHGlobal(pWndInfo);
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
				channelCodeBytes = null;
			}
			return channelCodeBytes;
		}
		//调用OnVodPlayPos事件
		private void CallOnVodPlayPos(double percent)
		{
			// Raised only once the window handle exists. The timer calls this on the UI thread, so
			// handlers run there.
			if (base.IsHandleCreated && OnVodPlayPos != null)
			{
				OnVodPlayPos(percent);
			}
		}
		//事件：用于进行视频下载的进度
		public event Action<string, double> OnDownloadPos;
		//下载设备的摄像机编号及远程录像的播放地址
		public ResultMessage DownloadMedia(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime, string filePath)
		{
			ResultMessage resultMessage = new ResultMessage();
			resultMessage.IsSuccess = false;
			resultMessage.ErrorMessage = "海康录像下载失败";
			try
			{
				// Only the Hik branch stores the download path and starts a monitor thread; the
				// Uni branch hands the first record to OnStartDownLoadForUni. With no Uni records,
				// or when the Hik XML query fails, the initial failure result is returned.
				if (CheckIsHikCamera(category))
				{
					this.fileNameForDownLoadWithHik = filePath;
					string resultXml = QueryVidioRecordsXml(cameraCode, startTime, endTime);
					if (string.IsNullOrWhiteSpace(resultXml))
					{
						return resultMessage;
					}
					long fileSize = 0L;
					// Segments are parsed from the query XML and rewritten with their times
					// clipped to the requested range. fileSize receives the sum of the scaled
					// MediaDataLen values and serves as the expected total for progress.
					List<RecordSegment> records = ConvertToRecordSegment(resultXml);
					string szSegment = GetSegmentsXml(records, startTime, endTime, cameraCode, filePath, out fileSize);
					DOWNLOAD_PARAM downloadParam;
					downloadParam.sCamIndex = cameraCode;
					// The SDK download parameter takes its times in "yyyy-MM-ddTHH:mm:ss.fff" form
					// and the rewritten segment list as sSegUrl.
					downloadParam.sTmFrom = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff}", startTime);
					downloadParam.sTmTo = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff}", endTime);
					downloadParam.sSegUrl = szSegment;
					// The start instant is captured just before the download, so the monitor skips
					// files with the same camera code that were created earlier.
					DateTime startDownload = DateTime.Now;
					int ret = HikVisionSDK.HikPt_DownloadCenter(ref downloadParam);
					if (ret != 0)
					{
						resultMessage.IsSuccess = false;
						resultMessage.ErrorMessage = "海康录像下载失败";
					}
					else
					{
						// The name is the camera code, an underscore, and startTime formatted
						// twice around a dash; the monitor searches below the path built from it.
						string szName = downloadParam.sCamIndex + "_" + startTime.ToString("yyyyMMddHHmmss") + "-" + startTime.ToString("yyyyMMddHHmmss");
						HikFileInfoForDownload fileInfo = new HikFileInfoForDownload();
						fileInfo.FilePath = Path.GetFullPath(Path.Combine(filePath, szName));
						fileInfo.IncludeInFileName = cameraCode;
						fileInfo.FileSize = fileSize;
						fileInfo.TimeForDownloadStart = startDownload;
						// A background thread watches the file, so DownloadMedia returns at once.
						// IsBackground keeps the thread from holding the process open.
						Thread threadOnMonitor = new Thread(new ParameterizedThreadStart(this.OnMonitorProcessForDownload));
						threadOnMonitor.IsBackground = true;
						threadOnMonitor.Start(fileInfo);
						resultMessage.IsSuccess = true;
						resultMessage.ErrorMessage = string.Empty;
						resultMessage.FileName = fileInfo.FilePath;
					}
				}
				else
				{
					LogProvider.LogDebug(string.Format("正在查询宇视频视频: {0}; 开始时间：{1}-->{2}", cameraCode, startTime, endTime), null);
					List<RECORD_FILE_INFO_S> list = OnQueryRecordWithStructListForUni(category, cameraCode, startTime, endTime);
					LogProvider.LogDebug(string.Format("正在查询宇视频视频: {0}; 开始时间：{1}-->{2}.. 查询到视频数量:{3}", cameraCode, startTime, endTime, list.Count), null);
					if (list.Count > 0)
					{
						LogProvider.LogDebug(string.Format("开始下载视频文件: {0}", list[0].szFileName), null);
						return OnStartDownLoadForUni(list[0], category, cameraCode, startTime, endTime, filePath);
					}
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return resultMessage;
		}
		//监控下载文件的大小, 用于获取下载进度
		private void OnMonitorProcessForDownload(object obj)
		{
			try
			{
				// Progress is the file's current length over the expected fileSize; for example,
				// 250 of 1000 bytes reports 0.25. Reporting stops when the length reaches the
				// expected size or has not grown for 20 seconds, and a final 1.0 follows. If no
				// file is found, nothing is reported.
				HikFileInfoForDownload fileInfo = obj as HikFileInfoForDownload;
				string fullFileName = this.GetFileFullName(fileInfo.FilePath, fileInfo.IncludeInFileName, fileInfo.TimeForDownloadStart);
                if (String.IsNullOrWhiteSpace(fullFileName)) return;
				long currentPos = 0L;
				DateTime lastModifiedTime = DateTime.Now;
				while (currentPos < fileInfo.FileSize && lastModifiedTime > DateTime.Now.AddSeconds(-20.0))
				{
					FileInfo realFileInfo = new FileInfo(fullFileName);
					long newPos = realFileInfo.Length;
					// The loop sleeps one second only when the length did not grow, so growth is
					// polled back to back. OnDownloadPos handlers run on this background thread,
					// not the UI thread.
					if (newPos > currentPos)
					{
						lastModifiedTime = DateTime.Now;
						currentPos = newPos;
						if (this.OnDownloadPos != null)
						{
							this.OnDownloadPos(fullFileName, 1.0 * currentPos / fileInfo.FileSize);
						}
					}
					else
					{
						Thread.Sleep(1000);
					}
				}
				if (this.OnDownloadPos != null)
				{
					this.OnDownloadPos(fullFileName, 1.0);
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
		}
		//下载时使用：由于下载存在目录名后面追加系统产生的自定义规则问题. 不能够正常传回到上一级函数使用. 因此使用该方法进行转换
		private string GetFileFullName(string searchPath, string includeContent, DateTime startTime)
		{
			// Polls once a second for up to 20 seconds. It looks in each subdirectory of
			// searchPath whose name contains includeContent for an .mp4 whose name also contains
			// it and whose creation time is no earlier than startTime. It returns the first match,
			// or null.
			DateTime allowMaxTime = DateTime.Now.AddSeconds(20.0);
			while (DateTime.Now < allowMaxTime)
			{
				Thread.Sleep(1000);
				string[] subDirs = Directory.GetDirectories(searchPath);
				for (int count = 0; count < subDirs.Length; count++)
				{
					string dir = subDirs[count];
					if (dir.Contains(includeContent))
					{
						string[] videoFiles = Directory.GetFiles(dir, "*.mp4");
						int count2 = 0;
						while (count2 < videoFiles.Length)
						{
							string fileName = videoFiles[count2];
							string filenameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
							if (filenameWithoutExtension.Contains(includeContent))
							{
								FileInfo fileInfo = new FileInfo(fileName);
								if (fileInfo.CreationTime >= startTime)
								{
									return fileName;
								}
							}
							count2++;
						}
					}
				}
			}
			return null;
		}
		//将海康查询的残余文件进行转换
		private List<RecordSegment> ConvertToRecordSegment(string szResultXmlForSearch)
		{
			// Reads each /QueryResult/SegmentList/RecordSegment node with XmlResolver set to null,
			// so no external resources are fetched. A missing child element or a bad number throws
			// and is logged, and the segments parsed before it are returned.
			List<RecordSegment> retList = new List<RecordSegment>();
			try
			{
				string szRetXml = szResultXmlForSearch;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(szRetXml);
				XmlNodeList selectNodes = xmlDoc.SelectNodes("/QueryResult/SegmentList/RecordSegment");
				foreach (XmlNode node in selectNodes)
				{
					RecordSegment tmpSegment = new RecordSegment();
					tmpSegment.BeginTime = ConvertToDateTime(node.SelectSingleNode("BeginTime").InnerText);
					tmpSegment.EndTime = ConvertToDateTime(node.SelectSingleNode("EndTime").InnerText);
					tmpSegment.RecordType = Convert.ToInt32(node.SelectSingleNode("RecordType").InnerText);
					tmpSegment.MediaDataLen = Convert.ToInt64(node.SelectSingleNode("MediaDataLen").InnerText);
					tmpSegment.IsLocked = Convert.ToInt32(node.SelectSingleNode("IsLocked").InnerText);
					tmpSegment.PlayURL = node.SelectSingleNode("PlayURL").InnerText;
					retList.Add(tmpSegment);
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return retList;
		}
		//将海康摄像机文件从XML转化成XML的SegMent模式
		//备注: 由于海康视频平台API目前的逻辑是下载所选择的整个录像片段，所以实际下载的录像可能会有时间更长的前后延伸, 为了兼容分钟的实际需求, 调整了下载片段的存储文件位置
		private string GetSegmentsXml(List<RecordSegment> pQueryResult, DateTime searchBegin, DateTime searchEnd, string strFileName, string strFilePath, out long fileSize)
		{
			// Copies each segment into a new SegmentList, clipped to [searchBegin, searchEnd],
			// with MediaDataLen scaled by the share of time kept. For example, a 10:00–10:10
			// segment of 600 with a 10:04–10:08 search first becomes 10:04–10:10 and 360 (6 of 10
			// minutes), then 10:04–10:08 and 240 (4 of 6 minutes). SaveFileName receives the
			// camera code that DownloadMedia passes in.
			fileSize = 0L;
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode root = xmlDoc.CreateElement("SegmentList");
			foreach (RecordSegment seg in pQueryResult)
			{
				XmlNode node = xmlDoc.CreateElement("RecordSegment");
				long medialens = seg.MediaDataLen;
				string szFrom = seg.BeginTime.ToString("yyyy-MM-ddTHH:mm:ss.fff");
				string szTo = seg.EndTime.ToString("yyyy-MM-ddTHH:mm:ss.fff");
				DateTime realBegin = seg.BeginTime;
				if (seg.BeginTime < searchBegin)
				{
					szFrom = searchBegin.ToString("yyyy-MM-ddTHH:mm:ss.fff");
					DateTime realEnd = seg.EndTime;
					medialens = this.valid_medialens(medialens, realEnd - realBegin, realEnd - searchBegin);
					realBegin = searchBegin;
				}
				if (seg.EndTime > searchEnd)
				{
					szTo = searchEnd.ToString("yyyy-MM-ddTHH:mm:ss.fff");
					medialens = this.valid_medialens(medialens, seg.EndTime - realBegin, searchEnd - realBegin);
				}
				node.AppendChild(this.CreateXmlNode(xmlDoc, "BeginTime", szFrom));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "EndTime", szTo));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "RecordType", seg.RecordType.ToString()));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "MediaDataLen", medialens.ToString()));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "IsLocked", seg.IsLocked.ToString()));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "PlayURL", seg.PlayURL));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "SaveFilePath", strFilePath));
				node.AppendChild(this.CreateXmlNode(xmlDoc, "SaveFileName", strFileName));
				root.AppendChild(node);
				fileSize += medialens;
			}
			xmlDoc.AppendChild(root);
			return xmlDoc.OuterXml;
		}
		//由于海康下载时的视频文件长度问题 需要根据提取的视频片段修改对应的视频片段
		private long valid_medialens(long lens, TimeSpan oldRange, TimeSpan newRange)
		{
			// Scales a byte length by the ratio of time spans; for example, 600 over 10 minutes
			// with 6 minutes kept gives 360. The cast drops the fractional part.
			return (long)(lens * (newRange.TotalSeconds / oldRange.TotalSeconds));
		}
		//创建XmlNode
		private XmlNode CreateXmlNode(XmlDocument xmlDoc, string elementName, string innerXml)
		{
			// InnerText escapes markup characters such as & in play URLs, so they are stored as
			// text rather than parsed.
			XmlElement xmlNode = xmlDoc.CreateElement(elementName);
			xmlNode.InnerText = innerXml;
			return xmlNode;
		}
        //根据摄像机编号及下载的文件开始时间及结束时间进行下载
		private ResultMessage OnStartDownLoadForUni(RECORD_FILE_INFO_S fileInfo, CameraCatetory category, string cameraCode, DateTime beginTime, DateTime endTime, string fileName)
		{
			// Calls get-URL, open-download, set-decoder-tag and start-download in that order,
			// returning at the first non-zero code. Progress is then polled on a Task, while this
			// method returns at once with the ".ts" file name.
			ResultMessage resultMessage = new ResultMessage();
			try
			{
				USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(category);
				// Times go into zero-filled 32-byte buffers as UTF-8 "yyyy-MM-dd HH:mm:ss"
				// strings.
				byte[] ulStartTime = new byte[32];
				string szTmp = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
				Encoding.UTF8.GetBytes(szTmp).CopyTo(ulStartTime, 0);
				byte[] ulEndTime = new byte[32];
				string szTmp2 = endTime.ToString("yyyy-MM-dd HH:mm:ss");
				Encoding.UTF8.GetBytes(szTmp2).CopyTo(ulEndTime, 0);
				TIME_SLICE_S time_slice = new TIME_SLICE_S
				{
					szBeginTime = ulStartTime,
					szEndTime = ulEndTime
				};
				GET_URL_INFO_S getUrlInfo = new GET_URL_INFO_S
				{
					szCamCode = GetCameraCodeForUni(cameraCode),
					szFileName = fileInfo.szFileName,
					stRecTimeSlice = time_slice,
					szClientIp = tmpLoginID.szUserIpAddress
				};
				// The SDK fills this 48-byte buffer with the session ID. The decoder-tag and start
				// calls use it as bytes, and the progress poll uses it as a string.
				byte[] downloadSessionID = new byte[48];
				URL_INFO_S urlInfo = default(URL_INFO_S);
				uint ret = UniViewSDK.IMOS_GetRecordFileURL(ref tmpLoginID, ref getUrlInfo, ref urlInfo);
				SetCurrentUserLoginIDWithUni(category, tmpLoginID);
				if (ret != 0)
				{
					LogProvider.LogDebug("宇视平台获取文件URL失败! 错误代码: " + ret, null);
					resultMessage.IsSuccess = false;
					resultMessage.ErrorMessage = "宇视平台获取文件URL失败";
					return resultMessage;
				}
				// Downloads over UDP at normal speed into a TS-format file at fileName; the
				// reported name is fileName plus ".ts".
				ret = UniViewSDK.IMOS_OpenDownload(ref tmpLoginID, urlInfo.szURL, urlInfo.stVodSeverIP.szServerIp, urlInfo.stVodSeverIP.usServerPort, XP_PROTOCOL_E.XP_PROTOCOL_UDP, XP_DOWN_MEDIA_SPEED_E.XP_DOWN_MEDIA_SPEED_ONE, Encoding.Default.GetBytes(fileName), XP_MEDIA_FILE_FORMAT_E.XP_MEDIA_FILE_TS, downloadSessionID);
				SetCurrentUserLoginIDWithUni(category, tmpLoginID);
				if (ret != 0)
				{
					LogProvider.LogDebug("宇视平台打开下载通道失败! 错误代码: " + ret, null);
					resultMessage.IsSuccess = false;
					resultMessage.ErrorMessage = "宇视平台打开下载通道失败";
					return resultMessage;
				}
				ret = UniViewSDK.IMOS_SetDecoderTag(ref tmpLoginID, downloadSessionID, urlInfo.szDecoderTag);
				SetCurrentUserLoginIDWithUni(category, tmpLoginID);
				if (ret != 0)
				{
					LogProvider.LogDebug("宇视平台设置解码失败! 错误代码: " + ret, null);
					resultMessage.IsSuccess = false;
					resultMessage.ErrorMessage = "宇视平台设置解码失败";
					return resultMessage;
				}
				byte[] downloadInfo = new byte[64];
				ret = UniViewSDK.IMOS_StartDownload(ref tmpLoginID, downloadSessionID);
				SetCurrentUserLoginIDWithUni(category, tmpLoginID);
				if (ret != 0)
				{
					LogProvider.LogDebug("从宇视平台下载失败! 错误代码: " + ret, null);
					resultMessage.IsSuccess = false;
					resultMessage.ErrorMessage = "从宇视平台下载失败";
					return resultMessage;
				}
				string downloadId = Encoding.UTF8.GetString(downloadSessionID);
				// Polls IMOS_GetDownloadTime once a second until the reported time reaches
				// endTime. Progress is (reported − begin) / (end − begin); for example, begin
				// 10:00, end 10:10 and reported 10:05 give 0.5. Code 1883 ends polling like a
				// normal finish and still sends 1.0, while any other error ends it without the
				// final 1.0. Handlers run on a pool thread.
				Task.Factory.StartNew(delegate()
				{
					byte[] downloadTimeout = new byte[32];
					DateTime currentProcessTime = DateTime.MinValue;
					bool restoreFlag = false;
					double currentPos = 0.0;
					while (currentProcessTime < endTime)
					{
						Thread.Sleep(1000);
						ret = UniViewSDK.IMOS_GetDownloadTime(ref tmpLoginID, downloadId, downloadTimeout);
						SetCurrentUserLoginIDWithUni(category, tmpLoginID);
						if (ret != 0)
						{
							if (ret != 1883)
							{
								restoreFlag = true;
								LogProvider.LogError("下载宇视摄像机的视频失败. 错误编码: " + ret.ToString(), null);
							}
							break;
						}
						string timeCostInString = Encoding.UTF8.GetString(downloadTimeout);
						if (!string.IsNullOrWhiteSpace(timeCostInString))
						{
							currentProcessTime = Convert.ToDateTime(timeCostInString);
							TimeSpan timespan = currentProcessTime - beginTime;
							TimeSpan totalTimespan = endTime - beginTime;
							currentPos = timespan.TotalSeconds / totalTimespan.TotalSeconds;
							if (this.OnDownloadPos != null)
							{
								this.OnDownloadPos(fileName + ".ts", currentPos);
							}
						}
					}
					if (!restoreFlag && this.OnDownloadPos != null)
					{
						this.OnDownloadPos(fileName + ".ts", 1.0);
					}
				});
				resultMessage.IsSuccess = true;
				resultMessage.FileName = fileName + ".ts";
				resultMessage.ErrorMessage = string.Empty;
			}
			catch (Exception ex)
			{
				resultMessage.IsSuccess = false;
				resultMessage.ErrorMessage = "宇视平台下载失败：" + ex.Message;
			}
			return resultMessage;
		}
		//查询远程录像时间(非本地连接录像)
		private static List<RecordFileInfo> OnQueryRecordForUni(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
		{
			// Uses the same 30-row paging as OnQueryRecordWithStructListForUni but refuses to
			// query unless IMOS_Initiate succeeded. Each row becomes a RecordFileInfo with a
			// trimmed name, parsed times and its size.
			var retList = new List<RecordFileInfo>();
			try
			{
				if (LoginResultWithUni.UniInitErrorCode != 0)
				{
					LogProvider.LogDebug(string.Format("向宇视平台查询摄像机:{0}从{1:yyyy-MM-dd HH:mm:ss}至{2:yyyy-MM-dd HH:mm:ss}的远程回远视频失败! 失败原因是:系统未登录到宇视视频平台! 错误代码为:{3}", cameraCode, startTime, endTime, LoginResultWithUni.UniInitErrorCode), null);
					return retList;
				}
				else
				{
					uint nRowCntOfPage = 0U;
					QUERY_PAGE_INFO_S sQueryPageInfo = default(QUERY_PAGE_INFO_S);
					REC_QUERY_INFO_S recQuery = new REC_QUERY_INFO_S
					{
						szReserve = new byte[32],
						szCamCode = GetCameraCodeForUni(cameraCode),
						stQueryTimeSlice = new TIME_SLICE_S
						{
							szBeginTime = new byte[32]
						}
					};
					string beginTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");
					Encoding.Default.GetBytes(beginTime, 0, Encoding.Default.GetByteCount(beginTime), recQuery.stQueryTimeSlice.szBeginTime, 0);
					recQuery.stQueryTimeSlice.szEndTime = new byte[32];
					string finishedTime = endTime.ToString("yyyy-MM-dd HH:mm:ss");
					Encoding.Default.GetBytes(finishedTime, 0, Encoding.Default.GetByteCount(finishedTime), recQuery.stQueryTimeSlice.szEndTime, 0);
					/*
					整个文件列表存放列表
					*/
					IntPtr pOutRecordList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * 30);
					IntPtr pOutPageInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RSP_PAGE_INFO_S)));
					uint tmp;
					do
					{
						sQueryPageInfo.ulPageFirstRowNumber = nRowCntOfPage;
						sQueryPageInfo.ulPageRowNum = 30U;
						USER_LOGIN_ID_INFO_S tmpLoginID = GetCurrentUserLoginIDWithUni(category);
						uint ulRet = UniViewSDK.IMOS_RecordRetrieval(ref tmpLoginID, ref recQuery, ref sQueryPageInfo, pOutPageInfo, pOutRecordList);
						SetCurrentUserLoginIDWithUni(category, tmpLoginID);
						if (ulRet != 0)
						{
							LogProvider.LogDebug(string.Format("向宇视平台查询摄像机:{0}从{1:yyyy-MM-dd HH:mm:ss}至{2:yyyy-MM-dd HH:mm:ss}的远程回远视频失败! 失败原因是:系统未登录到宇视视频平台! 错误代码为:{3}", cameraCode, startTime, endTime, ulRet), null);
							break;
						}
						RSP_PAGE_INFO_S retPageInfo = (RSP_PAGE_INFO_S)Marshal.PtrToStructure(pOutPageInfo, typeof(RSP_PAGE_INFO_S));
						tmp = retPageInfo.ulTotalRowNum;
						for (int i = 0; i < retPageInfo.ulRowNum; i++)
						{
							IntPtr recordPtr = new IntPtr(pOutRecordList.ToInt64() + Marshal.SizeOf(typeof(RECORD_FILE_INFO_S)) * i);
							RECORD_FILE_INFO_S tmpRecordFileInfo = (RECORD_FILE_INFO_S)Marshal.PtrToStructure(recordPtr, typeof(RECORD_FILE_INFO_S));
							// The unsigned record size is narrowed with an (int) cast before it is
							// stored in FileSize.
							retList.Add(new RecordFileInfo
							{
								Name = Encoding.Default.GetString(tmpRecordFileInfo.szFileName).Trim('\0'),
								BeginTime = DateTime.Parse(Encoding.Default.GetString(tmpRecordFileInfo.szStartTime)),
								EndTime = DateTime.Parse(Encoding.Default.GetString(tmpRecordFileInfo.szEndTime)),
								FileSize = (int)tmpRecordFileInfo.ulSize
							});
						}
						nRowCntOfPage += retPageInfo.ulRowNum;
					} while (tmp > nRowCntOfPage);
					Marshal.FreeHGlobal(pOutRecordList);
					Marshal.FreeHGlobal(pOutPageInfo);
				}
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
			}
			return retList;
		}
		//查询远程录像时间(非本地连接录像)
		private static List<RecordFileInfo> OnQueryRecordForHik(string cameraCode, DateTime startTime, DateTime endTime)
		{
			// Requires a successful Hik login. It stores the query XML in the static szResultXml,
			// which StartVod also writes, and maps each segment to a RecordFileInfo whose Name is
			// its PlayURL.
			var retList = new List<RecordFileInfo>();
			LogProvider.LogError("正在验证系统是否成功登录到海康视频平台...", null);
			if (HikLoginHandle != 0)
			{
				LogProvider.LogError("正在验证系统是否成功登录到海康视频平台...尚未登录到海康平台!", null);
				return retList;
			}
			long t1 = GetTotalSeconds(startTime);
			long t2 = GetTotalSeconds(endTime);
			int bufferSize = 204800;
			byte[] buffer = new byte[bufferSize];
			buffer.Initialize();
			int ret = HikVisionSDK.HikPt_QueryRecord(cameraCode, t1, t2, buffer, bufferSize, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
			LogProvider.LogDebug("正在查询录像...完成。返回值： " + ret.ToString(), null);
			if (ret != -1)
			{
				szResultXml = Encoding.Default.GetString(buffer).Trim('\0');//其他无关的内容,全部截断;
				retList = ConvertToEntity(szResultXml);
			}
			else
			{
				LogHikError("查询录像失败!");
			}
			return retList;
		}
		//返回录像的查询结果的xml
		private static string QueryVidioRecordsXml(string cameraCode, DateTime startTime, DateTime endTime)
		{
			// Runs the same query as QueryResultXmlForHikVideo, but as a static method that also
			// writes the full XML to the debug log.
			string retXml;
			long t1 = GetTotalSeconds(startTime);
			long t2 = GetTotalSeconds(endTime);
			int bufferSize = 204800;
			byte[] buffer = new byte[bufferSize];
			buffer.Initialize();
			int ret = HikVisionSDK.HikPt_QueryRecord(cameraCode, t1, t2, buffer, bufferSize, (uint)HIK_RECORD_TYPE.HIK_RECTYPE_ALL, 0);
			if (ret == -1)
			{
				return string.Empty;
			}
            retXml = Encoding.Default.GetString(buffer).Trim('\0');
			LogProvider.LogDebug(retXml, null);
			return retXml;
		}
		//将海康查询的残余文件进行转换
		private static List<RecordFileInfo> ConvertToEntity(string szResultXml)
		{
			// There is no catch here, unlike ConvertToRecordSegment, so malformed XML or a missing
			// element throws to the caller.
			List<RecordFileInfo> retList = new List<RecordFileInfo>();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(szResultXml);
			XmlNodeList selectNodes = xmlDoc.SelectNodes("QueryResult/SegmentList/RecordSegment");
			foreach (XmlNode node in selectNodes)
			{
				RecordFileInfo fileInfo = new RecordFileInfo();
				fileInfo.BeginTime = ConvertToDateTime(node.SelectSingleNode("BeginTime").InnerText);
				fileInfo.EndTime = ConvertToDateTime(node.SelectSingleNode("EndTime").InnerText);
				fileInfo.Name = node.SelectSingleNode("PlayURL").InnerText;
				fileInfo.FileSize = (long.Parse(node.SelectSingleNode("MediaDataLen").InnerText));
				retList.Add(fileInfo);
			}
			return retList;
		}
		//将时间的格式转换成能够用于当前历史录像的时间
		private static DateTime ConvertToDateTime(string datetimeFormatString)
		{
			// Turns the "T" separator into a space before DateTime.Parse, so "yyyy-MM-ddTHH:mm:ss"
			// becomes "yyyy-MM-dd HH:mm:ss". Every "T" in the string is replaced.
			datetimeFormatString = datetimeFormatString.Replace("T", " ");
			return DateTime.Parse(datetimeFormatString);
		}
		/// <summary>
		/// 转换摄像头编码以适应宇视的查询参数
		/// </summary>
		/// <param name="cameraCode">普通的摄像头编号</param>
		/// <returns>适应宇视平台的摄像机编码</returns>
		private static byte[] GetCameraCodeForUni(string cameraCode)
		{
			// Pads the code into a zeroed 48-byte buffer in the default ANSI code page. A null
			// code or one longer than 48 bytes throws during conversion or copy, and null is
			// returned; callers report that as a conversion failure.
			byte[] camCode = new byte[48];
			try
			{
				camCode.Initialize();
				byte[] tmpRetValue = Encoding.Default.GetBytes(cameraCode);
				tmpRetValue.CopyTo(camCode, 0);
			}
			catch (Exception ex)
			{
				LogProvider.LogError(ex.ToString(),null);
				camCode = null;
			}
			return camCode;
		}
		//获取1970年1月1日到指定时间的总秒数
		private static long GetTotalSeconds(DateTime time)
		{
			// new DateTime(1970, 1, 1) has Unspecified kind, which ToLocalTime treats as UTC, so
			// zone1970 is the epoch expressed in local time. Subtracting it from a local time
			// gives Unix seconds: in UTC+8, zone1970 is 08:00 on that day, and a local 08:00:10
			// gives 10.
			DateTime zone1970 = new DateTime(1970, 1, 1).ToLocalTime();
			return (long)(time - zone1970).TotalSeconds;
		}
		//输出海康视频平台的错误信息, 并通知上层
		private static void LogHikError(string methodMessage)
		{
			// The return value of HikPt_GetLastError is used as the error code and turned into
			// text by HikVisionSDK.GetErrorMessage. The message is then logged and raised on the
			// static OnErrorMessage event.
			int nErrorBufferMaxLength = 512;
			byte[] szErrorBuffer = new byte[nErrorBufferMaxLength];
			int nErrorBufferMaxLengthGet = HikVisionSDK.HikPt_GetLastError(szErrorBuffer, szErrorBuffer.Length);
			string szLastError = Encoding.Default.GetString(szErrorBuffer).Trim('\0');
			string errorMessage = string.Format("{0}；错误编码:{1}，错误描述:{2}", methodMessage, nErrorBufferMaxLengthGet, HikVisionSDK.GetErrorMessage(nErrorBufferMaxLengthGet));
			LogProvider.LogError(errorMessage, null);
			FireEventForErrorMessage(errorMessage);
		}
		/// <summary>
		/// 释放通道
		/// </summary>
		private void OnFreeChannelCodeForUni()
		{
			// Frees the live channel and clears the property, so GetChannel and GetScreenShot then
			// see no live channel.
			this.OnFreeChannelCodeForUni(this.UniCurrentChannelCodeBytesForLive);
			this.UniCurrentChannelCodeBytesForLive = null;
		}
		/// <summary>
		/// 通道释放
		/// </summary>
		/// <param name="channelCodeBytes"></param>
		private void OnFreeChannelCodeForUni(byte[] channelCodeBytes)
		{
			// Uses the login entry for the current category, and a null entry throws. The login ID
			// is passed by ref inside a struct copy, which is written back to the entry and stored
			// through SetCurrentLoginInfoWithUni.
			LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
			LOGIN_INFO_S tmpLoginInfo = loginInfo.UniCurrentLoginInfo;
			UniViewSDK.IMOS_FreeChannelCode(ref tmpLoginInfo.stUserLoginIDInfo, channelCodeBytes);
			loginInfo.UniCurrentLoginInfo = tmpLoginInfo;
			SetCurrentLoginInfoWithUni(this.currentCameraCatetory, loginInfo);
		}
		/// <summary>
		/// 快速查询定机定人定时查询录像
		/// </summary>
		/// <param name="category">摄像机属性</param>
		/// <param name="cameraCode">摄像机编号</param>
		/// <param name="startTime">查询开始时间</param>
		/// <param name="endTime">查询结束时间</param>
		/// <returns>录像文件列表</returns>
		public static List<RecordFileInfo> QueryRecord(CameraCatetory category, string cameraCode, DateTime startTime, DateTime endTime)
		{
			// A static entry point that needs no control instance; routing follows
			// CheckIsHikCamera(category).
			var retList = new List<RecordFileInfo>();
			if (CheckIsHikCamera(category))
			{
				retList = OnQueryRecordForHik(cameraCode, startTime, endTime);
			}
			else
			{
				retList = OnQueryRecordForUni(category, cameraCode, startTime, endTime);
			}
			return retList;
		}
		/// <summary>
		/// 将当前视频加入到GlobalCameraControls
		/// </summary>
		/// <param name="cameraControl"></param>
		private void RegeistCameraControlToGlobalCache(CameraControl cameraControl)
		{
			// Adds this control only when no registered control has the same CameraCode. Two
			// controls showing one camera therefore keep a single entry, and StopAllLive stops
			// only the registered one.
			lock (GlobalCameraControls)
			{
				if (!GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode))
				{
					GlobalCameraControls.Add(this);
				}
			}
		}
		/// <summary>
		/// 将当前视频从GlobalCameraControls中释放
		/// </summary>
		/// <param name="cameraControl"></param>
		private void UnRegeistCameraControlToGlobalCache(CameraControl cameraControl)
		{
			lock (GlobalCameraControls)
			{
				// List.Remove uses the Equals override, which compares CameraCode, so it removes
				// the first entry with this code, not necessarily this instance.
				if (GlobalCameraControls.Any(o => o.CameraCode == cameraControl.CameraCode))
				{
					GlobalCameraControls.Remove(cameraControl);
				}
			}
		}

		//定时获取回放的当前播放时间, 并通知回放进度
		private void timerPlayback_Tick(object sender, EventArgs e)
		{
			// Ticks every 1000 ms once StartVod has started the timer, and returns at once after
			// StopVod clears CameraCode. Only codes that the string overload of CheckIsHikCamera
			// treats as Uni, those starting with "C" or "H", are polled.
			if (string.IsNullOrEmpty(CameraCode)) return;
			if (!CheckIsHikCamera(CameraCode))
			{
				IntPtr curTime = Marshal.AllocHGlobal(64);
				LoginResultWithUni loginInfo = GetCurrentLoginInfoWithUni(this.currentCameraCatetory);
				LOGIN_INFO_S tmpLoginInfo = loginInfo.UniCurrentLoginInfo;
				uint ret = UniViewSDK.IMOS_GetPlayedTime(ref tmpLoginInfo.stUserLoginIDInfo, this.UniCurrentChannelCodeBytesForVod, curTime);
				loginInfo.UniCurrentLoginInfo = tmpLoginInfo;
				SetCurrentLoginInfoWithUni(this.currentCameraCatetory, loginInfo);

				// The time string is read before the buffer is freed. A failed call leaves it
				// null, and nothing is reported.
				string szTime = ret == 0 ? Marshal.PtrToStringAnsi(curTime) : null;
				Marshal.FreeHGlobal(curTime);
				if (ret == 0)
				{
					if (String.IsNullOrEmpty(szTime.TrimEnd('\0'))) return;
					DateTime currentPlayTime = Convert.ToDateTime(szTime);
					TimeSpan playedTimeSpan = currentPlayTime - this.UniReplayBeginTime;
					TimeSpan totalTimeSpan = this.UniReplayEndTime - this.UniReplayBeginTime;
					// The position is a percentage, unlike the 0–1 fractions of OnDownloadPos. For
					// example, begin 10:00, end 10:10 and played 10:02:30 give 25.
					double pos = playedTimeSpan.TotalSeconds / totalTimeSpan.TotalSeconds * 100;
					CallOnVodPlayPos(pos);
				}
			}
		}

		//实时播放触发的控件点击事件
		private void pictureBoxPlayer_MouseClick(object sender, MouseEventArgs e)
		{
			// Forwards clicks through OnMouseClicked, invoking on the UI thread when called from
			// another thread.
			if (base.IsHandleCreated && OnMouseClicked != null)
			{
				if (this.InvokeRequired)
				{
					this.Invoke((MethodInvoker)(() => { OnMouseClicked(this, e); }));
				}
				else
				{
					OnMouseClicked(this, e);
				}
			}
		}

		/// <summary>
		/// 海康视频平台的登录标志
		/// </summary>
		public static bool HikLoginFlag { get; set; }
		/// <summary>
		/// 宇视视频平台的登录标志
		/// </summary>
		public static bool UniLoginFlag { get; set; }

		/// <summary>
		/// Two controls are equal when their CameraCode strings match, which the global list's Any
		/// and Remove rely on. Two idle controls with empty codes compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			CameraControl camera = obj as CameraControl;
			if (camera == null || camera.CameraCode != this.CameraCode) return false;
			return true;
		}
		/// <summary>
		/// The hash code is the base per-instance hash and is not derived from CameraCode.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Raised with this control and the mouse arguments from the control's MouseClick handler.
		/// </summary>
		public event Action<CameraControl, MouseEventArgs> OnMouseClicked;

		//回放进度的定时器
		private System.Windows.Forms.Timer timerPlayback;
		//设计器所需的变量
		private System.ComponentModel.IContainer components = null;

		//清理所有正在使用的资源
		protected override void Dispose(bool disposing)
		{
			// Disposing the container also disposes timerPlayback, which was created inside it.
			// SDK sessions and channels are not touched here.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//设计器支持所需的方法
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
	}
}
