/*
 * Defines pan-tilt-zoom command codes and a four-uint command record laid out sequentially for
 * native interop.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// PTZ命令类型
    /// </summary>
    public enum PTZ_CMD_E
    {
        /// <summary>
        /// Values after PTZ_UP are implicit and count up by one, with each move followed by its
        /// stop: PTZ_LEFT is 4 and PTZ_LEFT_STOP is 5. Inserting or reordering a member renumbers
        /// everything after it.
        /// </summary>
        PTZ_UP = 0,
        PTZ_UP_STOP,
        PTZ_DOWN,
        PTZ_DOWN_STOP,
        PTZ_LEFT,
        PTZ_LEFT_STOP,
        PTZ_RIGHT,
        PTZ_RIGHT_STOP,
        PTZ_LEFT_UP,
        PTZ_LEFT_UP_STOP,
        PTZ_LEFT_DOWN,
        PTZ_LEFT_DOWN_STOP,
        PTZ_RIGHT_UP,
        PTZ_RIGHT_UP_STOP,
        PTZ_RIGHT_DOWN,
        PTZ_RIGHT_DOWN_STOP,
        PTZ_ALL_STOP,
        /// <summary>
        /// PTZ_ALL_STOP takes 16, so from PTZ_IRIS_OPEN at 17 each start code is odd and its stop
        /// even, the reverse of the direction pairs.
        /// </summary>
        PTZ_IRIS_OPEN,          //光圈打开  
        PTZ_IRIS_OPEN_STOP,     //光圈打开停止   
        PTZ_IRIS_CLOSE,         //光圈关闭  
        PTZ_IRIS_CLOSE_STOP,    //光圈关闭停止  
        PTZ_FOCUS_FAR,          //聚焦向远  
        PTZ_FOCUS_FAR_STOP,     //聚焦向远停止  
        PTZ_FOCUS_NEAR,         //聚焦向近  
        PTZ_FOCUS_NEAR_STOP,    //聚焦向近停止 
        PTZ_ZOOM_TELE,
        PTZ_ZOOM_TELE_STOP,
        PTZ_ZOOM_WIDE,
        PTZ_ZOOM_WIDE_STOP,
        PTZ_PRE_SAVE,
        PTZ_PRE_CALL,
        PTZ_PRE_DELETE,
        PTZ_BRUSH_ON,
        PTZ_BRUSH_OFF,
        PTZ_LIGHT_ON,
        PTZ_LIGHT_OFF,
        PTZ_HEAT_ON,
        PTZ_HEAT_OFF,
        PTZ_CRUISE_START,
        PTZ_CRUISE_STOP
    };

    /// <summary>
    /// PTZ控制的命令信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PTZ_CTRL_COMMAND_S
    {
        /// <summary>
        /// As a plain uint, this field accepts any code by cast, and no range is enforced.
        /// </summary>
        public uint ulPTZCmdID;                /* 控制的命令ID */
        public uint ulPTZCmdPara1;             /* 控制命令的参数1 */
        public uint ulPTZCmdPara2;             /* 控制命令的参数2 */
        public uint ulPTZCmdPara3;             /* 控制命令的参数3 */
    }
}
