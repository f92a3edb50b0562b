/*
 * Wraps login and logout against the Hik platform SDK, turning each native return code into a
 * PlayerHandleResult that carries a readable message. SetPlayerHandle only stores the video
 * control's window handle in _playerHwnd. HikCellInfo describes one node of the platform's cell
 * tree as an interop struct whose fixed-length strings are laid out inline. It links to the
 * following node through pNext.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanraBex.GG.PlayerControl.HikVision;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// u20180821 海康SDK处理类
    /// </summary>
    internal class HikSdkManager
    {
        private const string StrDateFormat = "yyyyMMddTHHmmssZ";

        public event Action<double> OnVodPlayPos;

        public event Action<double> OnDownloadPos;

        private readonly List<PlayerCameraInfo> _cameraList = new List<PlayerCameraInfo>();

        private readonly List<RecordFileInfo> _recordFileList = new List<RecordFileInfo>();

        private readonly Timer _timerDownload = new Timer();

        private readonly Timer _timerPlayback = new Timer();

        private bool _iFinishFindRecord;

        private int _downloadHandle = -1;

        private int _vodPlayHandle = -1;

        private double _vodPlayTime;

        private IntPtr _playerHwnd;

        private readonly Dictionary<int, bool> _findCameraHandleDic = new Dictionary<int, bool>();

        /// <summary>
        /// κ 20180821 设置播放视频控件句柄
        /// </summary>
        /// <param name="hwnd">设置播放视频控件句柄</param>
        public void SetPlayerHandle(IntPtr hwnd)
        {
            _playerHwnd = hwnd;
        }

        /// <summary>
        /// u 20180821 登录
        /// </summary>
        /// <param name="srvIpAddr">ip</param>
        /// <param name="srvPort">登录端口</param>
        /// <param name="usrLoginName">登录用户名</param>
        /// <param name="usrLoginPsw">登录密码</param>
        /// <returns>返回SDK登录情况</returns>
        public PlayerHandleResult LoginMethod(string srvIpAddr, uint srvPort, string usrLoginName, string usrLoginPsw)
        {
            var result = new PlayerHandleResult();
            HikLoginInfo initLoginInfo = new HikLoginInfo();
            initLoginInfo.szUserName = usrLoginName;
            initLoginInfo.szPassword = usrLoginPsw;
            initLoginInfo.szServerUrl = srvIpAddr;
            initLoginInfo.uServerPort = srvPort;
            // The login structure is passed by reference so the SDK reads the filled-in user name,
            // password, server address and port directly.
            int errcode = HikVisionSDK.HikPt_Login(
                    ref initLoginInfo 
                   );
            // Only 0 counts as success; any other code yields a message naming the user, server
            // address, port, the code and the SDK's text for that code.
            if (errcode == 0)
            {
                result.IsSuccess = true;
                result.ResultMessage = string.Empty;
            }
            else
            {

                result.IsSuccess = false;
                result.ResultMessage = string.Format("用户:[{0}]登录海康中心平台[{1}:{2}]出现错误，错误代码：{3}, 错误信息： {4}",
                                                initLoginInfo.szUserName,
                                                initLoginInfo.szServerUrl,
                                                initLoginInfo.uServerPort,
                                                errcode,
                                                HikVisionSDK.GetErrorMessage(errcode));
            }
            return result;
        }


        /// <summary>
        /// u 20180821 登出
        /// </summary>
        /// <returns>返回登出结果</returns>
        public PlayerHandleResult LogoutMethod()
        {
            var result = new PlayerHandleResult();

            // Takes no arguments; as with login, 0 means success and any other code is reported
            // together with GetErrorMessage text.
            int errCode = HikVisionSDK.HikPt_Logout();

            if (errCode == 0)
            {
                result.IsSuccess = true;
                result.ResultMessage = string.Empty;
            }
            else
            {
                result.IsSuccess = false;
                result.ResultMessage = string.Format("注销用户失败, 错误代码：{0}， 错误信息：{1}", errCode, HikVisionSDK.GetErrorMessage(errCode));
            }

            return result;
        }
    }

    /// <summary>
    /// 海康平台小区节点
    /// </summary>
    public struct HikCellInfo
    {
        /// <summary>
        /// 节点Id
        /// </summary>
        public Int32 nId;
        /// <summary>
        /// 父节点Id
        /// </summary>
        public Int32 nParentId;
        /// <summary>
        /// 索引编号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szIndexCode;
        /// <summary>
        /// 小区名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 130)]
        public String szCellName;
        /// <summary>
        /// 区域编码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String szRegCode;
        /// <summary>
        /// 排序序号
        /// </summary>
        public Int32 nSeqIndex;
        /// <summary>
        /// 级联编码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String szCascCode;
        /// <summary>
        /// 小区名称拼音
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String szPinyin;
        /// <summary>
        /// 是否有权限
        /// </summary>
        public Boolean bPrivilege;
        /// <summary>
        /// 节点路径
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String szPath;
        /// <summary>
        /// A struct cannot hold a field of its own type, so the following node is stored boxed as
        /// an object, with null meaning there is no next node.
        /// </summary>
        private Object _next;
        /// <summary>
        /// 下一节点
        /// </summary>
        public HikCellInfo pNext
        {
            get
            {
                // With no next node the getter returns a default HikCellInfo, with ids 0, Boolean
                // false and null strings, so the end of the chain reads as a zeroed node rather
                // than null.
                return _next == null ? new HikCellInfo() : (HikCellInfo) _next;
            }
            set
            {
                // Assigning boxes a copy of the struct, so later changes to the caller's variable
                // do not reach the stored node.
                _next = value;
            }
        }

    }
}
