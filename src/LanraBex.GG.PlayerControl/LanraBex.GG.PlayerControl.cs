/*
 * Creates camera player controls and starts or stops live video on them through the ICamera
 * interface, while Global holds a process-wide Id string. CreatePlayer returns a borderless-margin
 * UniCameraControl docked to fill its parent. The string overload of PlaySpecial parses the
 * category number and forwards to the typed overload. The typed overload stops any live stream
 * already playing, pauses, then starts the requested one.
 */
using System.Windows.Forms;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 全局变量
    /// </summary>
    public class Global
    {
        /// <summary>
        /// LogProvider appends this to the daily log file name, so processes with different Ids
        /// write to different files; the empty default leaves the plain date name.
        /// </summary>
        public static string Id { get; set; } = "";
    }

    /// <summary>
    /// c20180821 摄像头管理类
    /// </summary>
    public class CameraManage
    {
        /// <summary>
        /// u 20180821 根据名称创建播放控件
        /// </summary>
        /// <param name="title">控件名称</param>
        /// <param name="num">名称数字标识</param>
        /// <returns></returns>
        public Control CreatePlayer(string title, int num)
        {
            UniCameraControl control = new UniCameraControl();
            control.BorderStyle = BorderStyle.FixedSingle;
            control.Size = new System.Drawing.Size(160, 90);
            // Dock Fill makes the control take the whole area of its parent, so once it is docked
            // the 160x90 size and origin location no longer decide its bounds.
            control.Dock = DockStyle.Fill;
            control.Location = new System.Drawing.Point(0, 0);
            control.Margin = new Padding(0);
            control.Name = title;
            control.UniCurrentChannelCodeBytesForLive = null;
            return control;
        }

        /// <summary>
        /// u 20180821 播放指定摄像头
        /// </summary>
        /// <param name="player">目标播放控件</param>
        /// <param name="code">摄像头编号</param>
        /// <param name="categoryStr">类型字符串</param>
        /// <param name="streamType">码流类型</param>
        public void PlaySpecial(Control player, string code, string categoryStr, string streamType)
        {
            int cate;

            // A non-numeric category such as "abc" returns without playing anything; any integer
            // is cast to CameraCatetory even when no named member has that value.
            if (!int.TryParse(categoryStr, out cate)) return;

            CameraCatetory category = (CameraCatetory)cate;

            PlaySpecial(player, code, category, streamType);
        }
        
        /// <summary>
        /// u 20180821 播放指定摄像头
        /// </summary>
        /// <param name="control">目标播放控件</param>
        /// <param name="code">摄像头编号</param>
        /// <param name="category">摄像头类型</param>
        /// <param name="streamType">码流类型</param>
        public void PlaySpecial(Control control,string code, CameraCatetory category, string streamType)
        {
            // The control must implement ICamera; for any other Control the as-cast yields null
            // and the next line throws NullReferenceException.
            var dbControl = control as ICamera;
            // StopLive(true) is followed by a 500 ms blocking pause before StartLive, so switching
            // cameras on a playing control holds the calling thread for half a second.
            if(dbControl.IsLiveVedioPlaying)
            {
                dbControl.StopLive(true);
                System.Threading.Thread.Sleep(500);
            }
            dbControl.StartLive(code,category, streamType);
        }

        /// <summary>
        /// u 20190703 关闭摄像头画面
        /// </summary>
        /// <param name="control">目标播放控件</param>
        public void StopSpecial(Control control)
        {
            var dbControl = control as ICamera;
            dbControl.StopLive(false);
        }
    }
}
