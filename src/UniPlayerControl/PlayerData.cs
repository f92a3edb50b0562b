/*
 * Holds process-wide static state shared by the player classes: login information, the login flag
 * and id, the dated download folder that PlayerManager builds, the camera list, and the error-code
 * texts loaded from ErrorCode.xml.
 */
using System.Collections.Generic;

namespace LanraBex.GG.PlayerControl
{
    internal class PlayerData
    {
        public static USER_LOGIN_ID_INFO_S UserLoginIdInfo;

        public static LOGIN_INFO_S LoginInfo;

        public static bool UniIsLogin = false;

        public static int HikLoginId = -1;

        public static string DownloadPath;

        public static List<PlayerCameraInfo> PlayerList = new List<PlayerCameraInfo>();

        public static Dictionary<string, string> ErrorCode = new Dictionary<string, string>();
    }
}
