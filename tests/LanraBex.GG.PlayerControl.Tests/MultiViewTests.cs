/*
 * Covers the multi-view camera classes: UniManage's static login, logout and stop-all,
 * CameraManage's player creation and special play, and MultiPlayer's switching between the grid,
 * the max view and the nine-square view. Each test builds a Host form so the controls get window
 * handles, creates UniCameraControl players through the CameraManage field, and logs in with
 * UniManage.Login before playing. The login state and ConfigProvider values are static and shared,
 * so every test that logs in or changes a setting undoes it in a finally block, and Ui.cs turns
 * parallel runs off.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LanraBex.GG.PlayerControl.Tests
{
    /// <summary>UniManage, CameraManage, UniCameraControl and MultiPlayer on the Uniview stand-in.</summary>
    public class MultiViewTests
    {
        /// <summary>
        /// xUnit makes a new test class instance for each test, so each test gets its own
        /// CameraManage.
        /// </summary>
        private readonly CameraManage manage = new CameraManage();

        /// <summary>
        /// Runs job between a login and a logout. The finally keeps a failing assertion inside job
        /// from leaving the static UniManage session logged in for the next test.
        /// </summary>
        private static void LoggedIn(Action job)
        {
            Assert.True(UniManage.Login());
            try
            {
                job();
            }
            finally
            {
                UniManage.LoginOut();
            }
        }

        /// <summary>
        /// The player comes from CameraManage.CreatePlayer, is cast to UniCameraControl and is
        /// added to the host's form, which shows the form on the first add.
        /// </summary>
        private UniCameraControl NewPlayer(Host host, string title = "player")
        {
            return host.Add((UniCameraControl)manage.CreatePlayer(title, 1));
        }

        [Fact]
        public void Login_logs_both_accounts_in_and_LoginOut_stops_the_video_and_logs_out()
        {
            using (var host = new Host())
            {
                var gg = NewPlayer(host);
                var duan = NewPlayer(host);
                // Both players are made before the login. A GG_UNI_VIEW camera and a DUAN_UNI_VIEW
                // camera both playing show that one Login call logged in both accounts.
                Assert.True(UniManage.Login());
                Assert.True(gg.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                Assert.True(duan.StartLive("C0101", CameraCatetory.DUAN_UNI_VIEW, "1").IsSuccess);

                // LoginOut alone must stop both videos. After it StartLive gives the same message
                // that it gives before any login.
                UniManage.LoginOut();
                Assert.False(gg.IsLiveVedioPlaying);
                Assert.False(duan.IsLiveVedioPlaying);
                Assert.Equal("尚未成功登录到宇视平台", gg.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
            }
        }

        [Fact]
        public void Login_with_a_wrong_password_fails_that_account_and_the_log_says_so()
        {
            // Saved so that the finally block can put the static value back for later tests.
            var password = ConfigProvider.UniRemoteServerPassword1;
            using (var host = new Host())
            {
                // The log reader is taken before Login, so only lines written from here on are
                // searched.
                var log = Ui.LogFromNow();
                try
                {
                    ConfigProvider.UniRemoteServerPassword1 = "wrong";
                    // Login still returns true when only the account using
                    // UniRemoteServerPassword1 fails. The log names the duanview account,
                    // DUAN_UNI_VIEW playing is refused, and GG_UNI_VIEW still plays.
                    Assert.True(UniManage.Login());
                    Assert.Contains("duanview帐号登录127.0.0.1失败", log());
                    Assert.Equal("尚未成功登录到宇视平台", NewPlayer(host).StartLive("C0101", CameraCatetory.DUAN_UNI_VIEW, "1").ErrorMessage);
                    Assert.True(NewPlayer(host).StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                }
                finally
                {
                    ConfigProvider.UniRemoteServerPassword1 = password;
                    UniManage.LoginOut();
                }
            }
        }

        [Fact]
        public void PlaySpecial_plays_the_camera_stopping_the_one_before_and_StopSpecial_stops_it()
        {
            using (var host = new Host())
            {
                LoggedIn(() =>
                {
                    var player = NewPlayer(host);
                    // On an idle player PlaySpecial starts the camera.
                    manage.PlaySpecial(player, "C0001", "1", "2");
                    Assert.True(player.IsLiveVedioPlaying);
                    var first = player.GetChannel();

                    // Playing H0002 over C0001 swaps the camera but keeps the same channel, so the
                    // earlier video was stopped and its channel reused.
                    manage.PlaySpecial(player, "H0002", "1", "1");
                    Assert.Equal("H0002", player.CameraCode);
                    Assert.Equal(first, player.GetChannel());

                    // With GG_UNI_VIEW as the third argument instead of a digit, the player stays
                    // on H0002.
                    manage.PlaySpecial(player, "C0001", "GG_UNI_VIEW", "1");
                    Assert.Equal("H0002", player.CameraCode);

                    // StopSpecial stops the video and releases the channel, and GetChannel then
                    // returns null.
                    manage.StopSpecial(player);
                    Assert.False(player.IsLiveVedioPlaying);
                    Assert.Null(player.GetChannel());
                });
            }
        }

        [Fact]
        public void StartLive_fails_for_an_unknown_camera_or_without_a_login_and_gives_the_channel_back()
        {
            using (var host = new Host())
            {
                var player = NewPlayer(host);
                // Before any login StartLive fails with this message.
                Assert.Equal("尚未成功登录到宇视平台", player.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                LoggedIn(() =>
                {
                    Assert.True(player.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    var channel = player.GetChannel();
                    // A second StartLive on a playing player is refused and keeps its channel;
                    // StopLive has to come first.
                    Assert.Equal("需要先停止视频播放", player.StartLive("H0002", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                    Assert.Equal(channel, player.GetChannel());
                    Assert.True(player.StopLive().IsSuccess);

                    // An unknown code fails, nothing plays, and StopLive then reports that no live
                    // video runs. The next good start gets the same channel back, so the failed
                    // start released it.
                    Assert.Equal("设置摄像头[C9999]启动实况失败!", player.StartLive("C9999", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                    Assert.False(player.IsLiveVedioPlaying);
                    Assert.Equal("实时视频未启动", player.StopLive().ErrorMessage);
                    Assert.True(player.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.Equal(channel, player.GetChannel());
                });
            }
        }

        [Fact]
        public void Live_video_logs_its_bit_rate_and_packet_loss_every_5_seconds_and_StopAllLive_stops_it()
        {
            using (var host = new Host())
            {
                LoggedIn(() =>
                {
                    var log = Ui.LogFromNow();
                    var player = NewPlayer(host);
                    var other = NewPlayer(host);
                    Assert.True(player.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    // An empty stream argument makes the player use
                    // ConfigProvider.UniCodeStreamSub.
                    Assert.True(other.StartLive("H0002", CameraCatetory.GG_UNI_VIEW, "").IsSuccess);
                    Assert.Equal(ConfigProvider.UniCodeStreamSub, other.StreamType);
                    // Waits up to 8 s, more than one 5 s period, for the first packet-loss line.
                    // The bit-rate line must be in the same log, and the received-packet count
                    // must be nonzero.
                    Assert.True(Ui.Until(() => log().Contains("摄像机C0001调用GetLostPacketRate成功!"), 8000));
                    Assert.Contains("摄像机C0001调用GetBitRate成功!码率为：4Mbps", log());
                    Assert.Matches("摄像机C0001调用GetLostPacketRate成功!接收包：[1-9][0-9]*,丢失包：[0-9]+,丢包率：", log());

                    // StopAllLive stops both players. A fresh log read over 5.5 s, longer than one
                    // period, must show no more bit-rate polling.
                    UniManage.StopAllLive();
                    Assert.False(player.IsLiveVedioPlaying);
                    Assert.False(other.IsLiveVedioPlaying);
                    var stopped = Ui.LogFromNow();
                    Ui.Pump(5500);
                    Assert.DoesNotContain("GetBitRate", stopped());
                });
            }
        }

        [Fact]
        public void MultiPlayer_switches_between_the_grid_the_max_view_and_the_nine_square_view()
        {
            using (var host = new Host())
            {
                var multi = host.Add(new MultiPlayer { Dock = DockStyle.Fill });
                // Builds 25 cells, walked at the end as GetItem(i / 5, i % 5).
                multi.Init(5, 5);
                LoggedIn(() =>
                {
                    var cell = (UniCameraControl)multi.GetItem(2, 3);
                    // Playing into cell (2, 3) leaves the special control hidden until a view
                    // change.
                    manage.PlaySpecial(cell, "H0002", "1", "2");
                    var special = (UniCameraControl)multi.GetSpecialControl();
                    Assert.False(special.Visible);

                    // MaxView shows the special control in place of the grid. It plays the cell's
                    // camera on UniCodeStreamMain, GetItem(0, 0) returns it, and the cell is
                    // hidden.
                    multi.ChangViewModel(2, 3, ViewType.MaxView);
                    Assert.True(special.Visible && special.IsLiveVedioPlaying);
                    Assert.Equal("H0002", special.CameraCode);
                    Assert.Equal(ConfigProvider.UniCodeStreamMain, special.StreamType);
                    Assert.Same(special, multi.GetItem(0, 0));
                    Assert.False(cell.Visible);

                    // NineSquaredView around (2, 3) moves the special control to (3, 3) with
                    // stream "2". Cell (0, 0) is an ordinary visible cell again, and the original
                    // cell stays hidden.
                    multi.ChangViewModel(2, 3, ViewType.NineSquaredView);
                    Assert.Same(special, multi.GetItem(3, 3));
                    Assert.NotSame(special, multi.GetItem(0, 0));
                    Assert.True(multi.GetItem(0, 0).Visible);
                    Assert.False(cell.Visible);
                    Assert.Equal("2", special.StreamType);

                    // SmallView restores the grid: the special control is hidden and stopped, all
                    // 25 cells are visible, and the original cell kept playing through both view
                    // changes.
                    multi.ChangViewModel(0, 0, ViewType.SmallView);
                    Assert.False(special.Visible || special.IsLiveVedioPlaying);
                    Assert.Same(cell, multi.GetItem(2, 3));
                    Assert.True(Enumerable.Range(0, 25).All(i => multi.GetItem(i / 5, i % 5).Visible));
                    Assert.True(cell.IsLiveVedioPlaying);

                    // PlayOtherWithView switches to NineSquaredView and plays C0101 on the special
                    // control, which takes DUAN_UNI_VIEW as the category for that code.
                    multi.PlayOtherWithView("C0101", "2", "1");
                    Assert.Equal(ViewType.NineSquaredView, multi.ViewType);
                    Assert.True(special.Visible);
                    Assert.Equal("C0101", special.CameraCode);
                    Assert.Equal(CameraCatetory.DUAN_UNI_VIEW, special.currentCameraCatetory);
                });
            }
        }

        [Fact]
        public void SetProcessId_names_the_log_file()
        {
            var id = Global.Id;
            try
            {
                // The id becomes the suffix of the log file name, so "-7" sends LogProvider to
                // Logs/<yyyMMdd>-7.log under the base directory. The old Global.Id is restored
                // because Ui.LogFromNow builds its path from it.
                MultiPlayer.SetProcessId("-7");
                LogProvider.LogInfo("named");
                Assert.Contains("named", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", DateTime.Now.ToString("yyyMMdd") + "-7.log")));
            }
            finally
            {
                MultiPlayer.SetProcessId(id);
            }
        }
    }
}
