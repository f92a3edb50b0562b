// Example caller of the library: logs in to the Uniview platform named in PlayerLoginSetting.xml, lists its cameras,
// plays each one in a cell of a MultiPlayer grid and logs out when the window closes.
using System;
using System.Windows.Forms;
using LanraBex.GG.PlayerControl;

static class Program
{
    [STAThread]
    static void Main()
    {
        if (!UniManage.Login())
        {
            Console.WriteLine("Uniview login failed: see Logs/ beside the program.");
            return;
        }
        var cameras = new PlayerManager().GetCameraList();
        int cols = (int)Math.Ceiling(Math.Sqrt(Math.Max(cameras.Count, 1)));
        int rows = (cameras.Count + cols - 1) / cols;
        var form = new Form { Text = "LanraBex.GG.PlayerControl example", Width = 960, Height = 540 };
        var multiPlayer = new MultiPlayer { Dock = DockStyle.Fill };
        form.Controls.Add(multiPlayer);
        multiPlayer.Init(Math.Max(rows, 1), cols);
        form.Shown += (sender, e) =>
        {
            var cameraManage = new CameraManage();
            for (int i = 0; i < cameras.Count; i++)
            {
                var cell = multiPlayer.GetItem(i / cols, i % cols);
                cameraManage.PlaySpecial(cell, cameras[i].CameraCode, "1", ConfigProvider.UniCodeStreamSub);
                Console.WriteLine("{0} {1}: {2}", cameras[i].CameraCode, cameras[i].CameraName,
                    ((ICamera)cell).IsLiveVedioPlaying ? "playing" : "not playing (" + (cameras[i].CameraStatus == 1 ? "online" : "offline") + ")");
            }
        };
        form.FormClosed += (sender, e) => UniManage.LoginOut();
        Application.Run(form);
    }
}
