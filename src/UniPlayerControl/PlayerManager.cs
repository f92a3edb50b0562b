/*
 * Coordinates the two SDK managers and keeps loaded settings in PlayerData. PlayerHandleResult
 * reads server addresses, ports and credentials from PlayerLoginSetting.xml on top of built-in
 * defaults and creates the dated download folder. GetErrorCode fills PlayerData.ErrorCode from
 * ErrorCode.xml, and GetCameraList refreshes the shared PlayerData.PlayerList from the Uni
 * manager. Both XML files are resolved against the process's current directory, not the
 * application base directory that ConfigProvider uses.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace LanraBex.GG.PlayerControl
{
    public class PlayerManager
    {
        /// <summary>
        /// 海康SDK管理
        /// </summary>
        private readonly HikSdkManager _hikSdkManager = new HikSdkManager();
        /// <summary>
        /// UniSDK管理
        /// </summary>
        private readonly UniSdkManager _uniSdkManager = new UniSdkManager();

        /// <summary>
        /// 摄像头状态改变事件，绑定此事件的方法体用于处理摄像头状态异常刷新文字相关
        /// </summary>
        public System.Action<PlayerCameraInfo> CamaraStatusChangedEvent;
        /// <summary>
        /// 是否登录成功
        /// </summary>
        private bool _isLogin;
        /// <summary>
        /// 处理播放器配置文件
        /// κ 20180821 读取配置文件里的SDK登录参数
        /// </summary>
        /// <returns>返回播放器配置文件</returns>
        private PlayerHandleResult PlayerHandleResult(out string uniViewIp,out string uniViewUser,out string uniViewPsw,
                                                      out string hikVisionIp ,out string hikVisionUser,out string hikVisionPsw,
                                                      out int uniViewPort,out int hikVisionPort)
        {
            //默认信息
            uniViewIp = "192.168.5.100";
            // Defaults are assigned first so every out parameter holds a value even when the
            // method returns early, and any key that is absent or empty in the file keeps its
            // default.
            uniViewUser = "loadmin";
            uniViewPsw = "<UNIVIEW_PASSWORD>";
            hikVisionIp = "203.0.113.17";
            hikVisionUser = "admin";
            hikVisionPsw = "<HIKVISION_PASSWORD>";
            uniViewPort = 8800;
            hikVisionPort = 80;

            // When the file is missing, the result is IsSuccess false, yet the default values
            // still reach the caller through the out parameters.
            if (!File.Exists("PlayerLoginSetting.xml"))
                return new PlayerHandleResult(){IsSuccess = false, ResultMessage = "视频登录配置文件PlayerLoginSetting.xml不存在！"};
            XmlDocument document = new XmlDocument();
            // Setting XmlResolver to null stops the document from fetching external DTDs or
            // entities while it loads.
            document.XmlResolver = null;
            document.Load("PlayerLoginSetting.xml");
            // On the document itself, this path matches only a root element named
            // PlayerLoginSetting.
            XmlNode xn = document.SelectSingleNode("PlayerLoginSetting");
            if (xn == null)
                return new PlayerHandleResult(){IsSuccess = false, ResultMessage = "视频登录配置文件无节点PlayerLoginSetting！"};
            XmlNodeList xnList = xn.ChildNodes;
            foreach (XmlNode childNode in xnList)
            {
                // Comment and text nodes have null Attributes and are skipped; an element lacking
                // a key or value attribute throws NullReferenceException at the indexer.
                if (childNode.Attributes == null)
                {
                    continue;
                }
                var key = childNode.Attributes["key"].InnerText;
                if (key == "")
                {
                    continue;
                }
                var value = childNode.Attributes["value"].InnerText;
                if (value == "")
                {
                    continue;
                }
                switch (key)
                {
                    case "HikVisionIP":
                        hikVisionIp = value;
                        break;
                    case "HikVisionPort":
                        // int.Parse throws FormatException for text such as "80a", which ends the
                        // whole read with an exception instead of a result.
                        hikVisionPort = int.Parse(value);
                        break;
                    case "HikVisionUser":
                        hikVisionUser = value;
                        break;
                    case "HikVisionPsw":
                        hikVisionPsw = value;
                        break;
                    case "UniViewIP":
                        uniViewIp = value;
                        break;
                    case "UniViewPort":
                        uniViewPort = int.Parse(value);
                        break;
                    case "UniViewUser":
                        uniViewUser = value;
                        break;
                    case "UniViewPsw":
                        uniViewPsw = value;
                        break;
                    case "DownloadPath":
                        // The date is appended directly to the configured text, so "D:\Video\"
                        // yields the folder D:\Video\ followed by the yyyyMMdd digits; without a
                        // trailing separator the digits join the last folder name, and a backslash
                        // is added after for later file names.
                        string value_final =  value + System.DateTime.Now.ToString("yyyyMMdd");
                        if (!Directory.Exists(value_final)) Directory.CreateDirectory(value_final);
                        PlayerData.DownloadPath = value_final + '\\';
                        break;
                    default:
                       
                        break;
                }

            }
            return new PlayerHandleResult(){IsSuccess = true, ResultMessage = "视频登录配置文件读取成功！"};
        }
        /// <summary>
        /// 20181025  获取Uni返回状态码对应的中文
        /// </summary>
        private void GetErrorCode()
        {
            // When the file or its ErrorCode root is missing, PlayerData.ErrorCode is left
            // unchanged.
            if (!File.Exists("ErrorCode.xml")) return ;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load("ErrorCode.xml");
            XmlNode xn = document.SelectSingleNode("ErrorCode");
            if (xn == null) return;
            XmlNodeList xnList = xn.ChildNodes;
            foreach (XmlNode childNode in xnList)
            {
                if (childNode.Attributes != null)
                {
                    var key = childNode.Attributes["key"].InnerText;
                    if (key == "")
                    {
                        continue;
                    }
                    var value = childNode.Attributes["CN"].InnerText;
                    try
                    {
                        // Dictionary.Add throws on a duplicate key, so a repeated key keeps its
                        // first text and the duplicate is written to the error log; calling
                        // GetErrorCode a second time logs every key again.
                        PlayerData.ErrorCode.Add(key, value);
                    }
                    catch (System.Exception ee)
                    {
                        LogProvider.LogError(key + ":" + ee.Message, ee);
                    }
                }
                
            }
        }
       
        /// <summary>
        /// 获取摄像头列表
        /// </summary>
        /// <returns>获取摄像头列表</returns>
        public List<PlayerCameraInfo> GetCameraList()
        {
            // The same list object is cleared and refilled, so callers still holding a reference
            // returned earlier see the new contents.
            PlayerData.PlayerList.Clear();
            PlayerData.PlayerList.AddRange(_uniSdkManager.GetCameraList());
            return PlayerData.PlayerList;
        }
    }
}
