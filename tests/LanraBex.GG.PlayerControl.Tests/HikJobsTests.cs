/*
 * Runs the Hikvision jobs once for each Player type listed in Player.Types: a failed login,
 * recording queries, playback and its controls, a screenshot, a download with progress, and
 * logout. Each test owns its Player through a using block, and most of them wrap their work in
 * LoggedIn so that logout still follows a failed assertion. Tests that change a ConfigProvider
 * setting save it first and restore it in finally, since these settings are static and shared
 * across tests. Camera 10001 is expected to hold two 30-minute recordings, from 08:00 to 08:30 and
 * from 08:30 to 09:00.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LanraBex.GG.PlayerControl.Tests
{
    /// <summary>The Hikvision jobs of CameraControl and HikCameraControl, on the Hikvision stand-in.</summary>
    public class HikJobsTests
    {
        /// <summary>
        /// Asserts that the login succeeds, runs the job, and logs out in finally, so an assertion
        /// that fails inside the job does not leave the Hik session open for the next test.
        /// </summary>
        private static void LoggedIn(Player player, Action job)
        {
            Assert.True(player.Login("hik"));
            try
            {
                job();
            }
            finally
            {
                player.LoginOut("hik");
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void Login_with_a_wrong_password_fails_logs_the_SDK_error_and_raises_OnErrorMessage(Type type)
        {
            var password = ConfigProvider.HikRemoteServerPassword;
            using (var player = new Player(type))
            {
                // Both the log reader and the error collector are set up before the login, so they
                // capture what the failed login writes and raises.
                var log = Ui.LogFromNow();
                var errors = player.ErrorMessages();
                try
                {
                    // The wrong password has to be in place before Login reads it, and finally
                    // puts the saved value back.
                    ConfigProvider.HikRemoteServerPassword = "wrong";
                    player.Login("hik");
                    // The static HikLoginFlag getter is read by name and must stay false after the
                    // rejected login.
                    Assert.False((bool)player.Static("get_HikLoginFlag"));
                    Assert.Contains("错误编码:3，错误描述:wrong user name or password", log());
                    Assert.Contains(errors, e => e.Contains("登录海康中心平台[127.0.0.1:80]失败") && e.Contains("wrong user name or password"));
                    // Without a Hik login, StartVod gives back the not-logged-in message instead
                    // of a playback error.
                    Assert.Equal("当前系统未登录到海康平台", player.Control.StartVod(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 0), Ui.At(9, 0), false).ErrorMessage);
                }
                finally
                {
                    ConfigProvider.HikRemoteServerPassword = password;
                    // Logout is called even though the login failed.
                    player.LoginOut("hik");
                }
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void QueryRecord_lists_the_recordings_in_the_range(Type type)
        {
            using (var player = new Player(type))
            {
                // Both lists are filled inside the logged-in job and checked only after logout.
                List<RecordFileInfo> records = null, none = null;
                LoggedIn(player, () =>
                {
                    records = player.QueryRecord(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 10), Ui.At(8, 40));
                    none = player.QueryRecord(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(12, 0), Ui.At(13, 0));
                });
                // The range 08:10–08:40 overlaps both recordings, so both come back whole, with
                // their full bounds and not clipped to the range.
                Assert.Equal(new[] { Ui.At(8, 0), Ui.At(8, 30) }, records.Select(r => r.BeginTime));
                Assert.Equal(new[] { Ui.At(8, 30), Ui.At(9, 0) }, records.Select(r => r.EndTime));
                Assert.Equal("rtsp://127.0.0.1:80/10001/20261201080000-20261201083000", records[0].Name);
                // Each 30-minute recording reports 1,800,000 bytes.
                Assert.All(records, r => Assert.Equal(1800000L, r.FileSize));
                // The range 12:00–13:00 overlaps no recording.
                Assert.Empty(none);
                // Once the session has ended, the same query that finds both recordings while
                // logged in returns nothing.
                Assert.Empty(player.QueryRecord(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 0), Ui.At(9, 0)));
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StartVod_plays_the_range_back_and_its_controls_act_on_it(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    // On success, ErrorMessage carries the requested range as text and not an
                    // error.
                    var started = control.StartVod(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 10), Ui.At(8, 40), false);
                    Assert.True(started.IsSuccess);
                    Assert.Equal("[2026-12-01 08:10:00] -- [2026-12-01 08:40:00]", started.ErrorMessage);
                    Assert.True(control.IsVodPlaying);
                    Assert.True(control.PlayOnSpeed(PlaySpeed._4_FORWARD).IsSuccess);
                    Assert.True(control.PauseVod().IsSuccess);
                    Assert.True(control.ResumePlay().IsSuccess);
                    // After StopVod, IsVodPlaying turns false and speed control fails, because
                    // nothing is playing any more.
                    Assert.True(control.StopVod(false).IsSuccess);
                    Assert.False(control.IsVodPlaying);
                    Assert.False(control.PlayOnSpeed(PlaySpeed._4_FORWARD).IsSuccess);
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StartVod_fails_with_nothing_recorded(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var errors = player.ErrorMessages();
                    // With no recording in the range, StartVod fails, raises an error that
                    // includes the SDK reason, and leaves playback off.
                    Assert.Equal("回放录像失败", player.Control.StartVod(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(12, 0), Ui.At(13, 0), false).ErrorMessage);
                    Assert.Contains(errors, e => e.Contains("回放录像失败") && e.Contains("no recording in the time range"));
                    Assert.False(player.Control.IsVodPlaying);
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void GetScreenShot_during_playback_saves_a_Hik_picture_in_DownloadPath(Type type)
        {
            var path = ConfigProvider.RewindVideoPath;
            using (var player = new Player(type))
            {
                try
                {
                    // A new empty folder makes the directory listing below show only the
                    // screenshot.
                    ConfigProvider.RewindVideoPath = Ui.NewFolder();
                    LoggedIn(player, () =>
                    {
                        Assert.True(player.Control.StartVod(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 10), Ui.At(8, 40), false).IsSuccess);
                        var shot = player.Control.GetScreenShot();
                        Assert.True(shot.IsSuccess, (string)shot.ErrorMessage);
                        Assert.Equal(ConfigProvider.RewindVideoPath, Path.GetDirectoryName(shot.FileName));
                        Assert.StartsWith("Hik", Path.GetFileName(shot.FileName));
                        // Exactly one file is written, and it is the one that was reported.
                        Assert.Equal(new[] { (string)shot.FileName }, Directory.GetFiles(ConfigProvider.RewindVideoPath));
                    });
                }
                finally
                {
                    ConfigProvider.RewindVideoPath = path;
                }
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void DownloadMedia_writes_the_mp4_and_reports_progress_up_to_1(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var progress = new List<KeyValuePair<string, double>>();
                    // The lock guards the list because the progress handler can run while the test
                    // thread reads it.
                    player.Control.OnDownloadPos += new Action<string, double>((file, pos) => { lock (progress) progress.Add(new KeyValuePair<string, double>(file, pos)); });
                    // a folder name with a markup character, kept as text in the segment list
                    var folder = Path.Combine(Ui.NewFolder(), "R&D <1>");
                    Directory.CreateDirectory(folder);

                    // The range 08:20–08:40 takes the last 10 minutes of the first recording and
                    // the first 10 of the second.
                    var result = player.Control.DownloadMedia(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 20), Ui.At(8, 40), folder);
                    Assert.True(result.IsSuccess, (string)result.ErrorMessage);
                    // The download finishes after DownloadMedia returns, so this polls for up to
                    // 30,000 ms until a progress value of exactly 1.0 appears.
                    Assert.True(Ui.Until(() => { lock (progress) return progress.Any(p => p.Value == 1.0); }, 30000));
                    var mp4 = progress.Last().Key;
                    Assert.StartsWith(result.FileName, mp4);
                    // The size checked below works out to 1,800,000 / 3 * 2 = 1,200,000 bytes,
                    // which is 600,000 for each 10-minute part.
                    Assert.EndsWith(".mp4", mp4);
                    // 10 of the first segment's 30 minutes and 10 of the second's
                    Assert.Equal(1800000L / 3 * 2, new FileInfo(mp4).Length);
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void LoginOut_uninitialises_the_SDK(Type type)
        {
            using (var player = new Player(type))
            {
                Assert.True(player.Login("hik"));
                player.LoginOut("hik");
                // After LoginOut, the query that succeeds while logged in returns empty.
                Assert.Empty(player.QueryRecord(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 0), Ui.At(9, 0)));
                // StartVod fails here with the general playback failure and not with the
                // not-logged-in message that the failed login produces.
                Assert.Equal("回放录像失败", player.Control.StartVod(CameraCatetory.GG_HIK_VISION, "10001", Ui.At(8, 0), Ui.At(9, 0), false).ErrorMessage);
            }
        }
    }
}
