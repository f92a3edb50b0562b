/*
 * Runs the same live, playback, download and screenshot scenarios against CameraControl and
 * HikCameraControl through the Player wrapper, each Theory once per type from Player.Types.
 * Instance calls go through dynamic, so results such as IsSuccess and ErrorMessage are bound at
 * run time and cast where an assertion needs a static type. Login, logout and the other
 * platform-wide calls are static on the control type and are reached by reflection. LoggedIn ends
 * the shared session even when an assertion fails and returns the job's value, so checks can also
 * run after the logout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LanraBex.GG.PlayerControl.Tests
{
    /// <summary>The Uniview jobs of CameraControl and HikCameraControl, on the Uniview stand-in.</summary>
    public class UniJobsTests
    {
        /// <summary>
        /// Returns the job's result so a test can check it after the logout; jobs with nothing to
        /// return give 0.
        /// </summary>
        private static T LoggedIn<T>(Player player, Func<T> job)
        {
            Assert.True(player.Login("uni"));
            try
            {
                return job();
            }
            finally
            {
                player.LoginOut("uni");
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void Login_logs_both_accounts_in(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    // A second control of the same type on the same form. Playing a GG_UNI_VIEW
                    // camera on one and a DUAN_UNI_VIEW camera on the other shows that one login
                    // covered both accounts.
                    var duan = player.Another();
                    Assert.True(player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.True(duan.StartLive("C0101", CameraCatetory.DUAN_UNI_VIEW, "1").IsSuccess);
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void Login_with_a_wrong_password_or_address_fails_that_account_and_says_why(Type type)
        {
            // Both static settings are saved and put back in the finally block, since later tests
            // read them.
            var password = ConfigProvider.UniRemoteServerPassword;
            var address = ConfigProvider.UniRemoteServerIP1;
            using (var player = new Player(type))
            {
                var log = Ui.LogFromNow();
                // Subscribing before Login catches the messages raised during it.
                var errors = player.ErrorMessages();
                try
                {
                    ConfigProvider.UniRemoteServerPassword = "wrong";
                    ConfigProvider.UniRemoteServerIP1 = "127.0.0.2";
                    player.Login("uni");
                    // Login's return value is not checked here; the login flag is read through its
                    // static getter instead.
                    Assert.False((bool)player.Static("get_UniLoginFlag"));
                    Assert.Equal("尚未成功登录到宇视平台", player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                    // the Uniview stand-in's codes: 4099 a wrong account or password, 4098 a wrong server address
                    Assert.Contains("登录到宇视平台...失败! 错误编码:4099", log());
                    Assert.Contains("登录到宇视平台...失败! 错误编码:4098", log());
                    // Exactly two error messages mention the login, one for each failed account.
                    Assert.Equal(2, errors.Count(e => e.Contains("登录宇视平台")));
                }
                finally
                {
                    ConfigProvider.UniRemoteServerPassword = password;
                    ConfigProvider.UniRemoteServerIP1 = address;
                    player.LoginOut("uni");
                }
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StartLive_plays_and_StopLive_frees_the_channel(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    // Stream "2" with H0002. Once the start succeeds, GetChannel gives the bytes
                    // of the channel in use.
                    Assert.True(control.StartLive("H0002", CameraCatetory.GG_UNI_VIEW, "2").IsSuccess);
                    Assert.True(control.IsLiveVedioPlaying);
                    byte[] channel = control.GetChannel();
                    Assert.NotNull(channel);
                    // a second start without a stop is refused and keeps the playing channel
                    Assert.Equal("需要先停止视频播放", control.StartLive("H0002", CameraCatetory.GG_UNI_VIEW, "2").ErrorMessage);
                    // The cast gives the dynamic result a static type, and xUnit then compares the
                    // two arrays by content.
                    Assert.Equal(channel, (byte[])control.GetChannel());

                    // StopLive(false) frees the channel: a start on another camera afterwards gets
                    // the same bytes back.
                    Assert.True(control.StopLive(false).IsSuccess);
                    Assert.False(control.IsLiveVedioPlaying);
                    Assert.True(control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.Equal(channel, (byte[])control.GetChannel());
                    return control.StopLive(false);
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StopAllLive_stops_every_playing_control(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var second = player.Another();
                    Assert.True(player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.True(second.StartLive("H0002", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    // StopAllLive is static and takes false as its only argument. It stops both
                    // controls.
                    player.Static("StopAllLive", false);
                    Assert.False(player.Control.IsLiveVedioPlaying);
                    Assert.False(second.IsLiveVedioPlaying);
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StartLive_fails_for_an_unknown_or_offline_camera_and_gives_the_channel_back(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    // The channel from this first good start is the one that the failed starts
                    // below must hand back.
                    Assert.True(control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    byte[] channel = control.GetChannel();
                    Assert.True(control.StopLive(false).IsSuccess);

                    var unknown = control.StartLive("C9999", CameraCatetory.GG_UNI_VIEW, "1");
                    Assert.False(unknown.IsSuccess);
                    // the Uniview stand-in's codes: 4103 an unknown camera, 4104 an offline one
                    Assert.Contains("错误代码:4103", (string)unknown.ErrorMessage);
                    // A failed start holds no channel, so GetChannel returns null.
                    Assert.Null(control.GetChannel());
                    Assert.Contains("错误代码:4104", (string)control.StartLive("C0003", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                    Assert.False(control.IsLiveVedioPlaying);

                    // the failed starts gave the channel back: the next start gets it again
                    Assert.True(control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.Equal(channel, (byte[])control.GetChannel());
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void Live_video_needs_a_login_and_StopLive_needs_a_playing_video(Type type)
        {
            using (var player = new Player(type))
            {
                // Without any login, StopLive reports that no live video runs, StartLive gives the
                // message it gives before a login, and a screenshot fails.
                Assert.Equal("实时视频未启动", player.Control.StopLive(false).ErrorMessage);
                Assert.Equal("尚未成功登录到宇视平台", player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                Assert.False(player.Control.GetScreenShot().IsSuccess);
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void QueryRecord_lists_the_recordings_in_the_range(Type type)
        {
            using (var player = new Player(type))
            {
                // The query for 08:10 to 08:40 returns both half-hour recordings that overlap it,
                // in start order. Each keeps its full bounds, 08:00-08:30 and 08:30-09:00, not the
                // bounds asked for, and is 1800000 bytes.
                var records = LoggedIn(player, () => player.QueryRecord(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 10), Ui.At(8, 40)));
                Assert.Equal(new[] { "C0001_20261201080000", "C0001_20261201083000" }, records.Select(r => r.Name));
                Assert.Equal(new[] { Ui.At(8, 0), Ui.At(8, 30) }, records.Select(r => r.BeginTime));
                Assert.Equal(new[] { Ui.At(8, 30), Ui.At(9, 0) }, records.Select(r => r.EndTime));
                Assert.All(records, r => Assert.Equal(1800000L, r.FileSize));
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void QueryRecord_is_empty_with_nothing_recorded_or_without_a_login(Type type)
        {
            using (var player = new Player(type))
            {
                // 12:00 to 13:00 holds no recording. After the logout even the 08:00 to 09:00
                // range gives an empty list, not null or an exception.
                Assert.Empty(LoggedIn(player, () => player.QueryRecord(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(12, 0), Ui.At(13, 0))));
                Assert.Empty(player.QueryRecord(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 0), Ui.At(9, 0)));
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void StartVod_plays_back_the_first_recording_and_reports_its_position(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    var positions = new List<double>();
                    control.OnVodPlayPos += new Action<double>(positions.Add);
                    // Playback of 08:10 to 08:40 starts at the first overlapping recording. On
                    // success ErrorMessage carries that recording's bounds, and the failure text
                    // of the first assertion shows whatever it holds.
                    var started = control.StartVod(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 10), Ui.At(8, 40), false);
                    Assert.True(started.IsSuccess, (string)started.ErrorMessage);
                    Assert.Equal("[2026-12-01 08:00:00] -- [2026-12-01 08:30:00]", started.ErrorMessage);
                    // OnVodPlayPos reports the play position while playing, so a value above 0
                    // shows that playback has moved.
                    Assert.True(Ui.Until(() => positions.Any(p => p > 0)));
                    // the SDK's decoder calls back into the control while it plays, also after a collection
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    // at 16x a second of play moves the 30 minutes recording by about 16 s, 0.9 %
                    Assert.True(control.PlayOnSpeed(PlaySpeed._16_FORWARD).IsSuccess);
                    var before = positions.Last();
                    // Pumping 3.2 s at 16x covers about 51 s of the 1800 s recording, roughly 2.8
                    // %. The threshold of 0.9 leaves room for start-up delay, and it shows the
                    // positions are percentages.
                    Ui.Pump(3200);
                    Assert.True(positions.Last() - before > 0.9);

                    Assert.True(control.PauseVod().IsSuccess);
                    // The first 1.1 s lets any position already under way arrive. Across the next
                    // 1.1 s the last position must not change.
                    Ui.Pump(1100);
                    var paused = positions.Last();
                    Ui.Pump(1100);
                    Assert.Equal(paused, positions.Last());
                    Assert.True(control.ResumePlay().IsSuccess);

                    // Playback keeps its channel in UniCurrentChannelCodeBytesForVod. StopVod
                    // clears it, and the next StartLive gets the same bytes, so the channel freed
                    // by playback is reused for live video.
                    byte[] channel = control.UniCurrentChannelCodeBytesForVod;
                    Assert.True(control.StopVod(false).IsSuccess);
                    Assert.False(control.IsVodPlaying);
                    Assert.Null(control.UniCurrentChannelCodeBytesForVod);
                    Assert.True(control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    Assert.Equal(channel, (byte[])control.GetChannel());
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void Playback_fails_with_nothing_recorded_and_its_controls_need_a_playback(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    // With nothing recorded from 12:00 to 13:00 StartVod fails and nothing plays.
                    // Pause and resume then report that no playback runs, and StopVod fails too.
                    Assert.Equal("未查询到摄像机在选中时间段内的任务录像", control.StartVod(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(12, 0), Ui.At(13, 0), false).ErrorMessage);
                    Assert.False(control.IsVodPlaying);
                    Assert.Equal("回放视频未播放", control.PauseVod().ErrorMessage);
                    Assert.Equal("回放视频未播放", control.ResumePlay().ErrorMessage);
                    Assert.False(control.StopVod(false).IsSuccess);
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void DownloadMedia_writes_the_ts_file_and_reports_progress_up_to_1(Type type)
        {
            using (var player = new Player(type))
            {
                LoggedIn(player, () =>
                {
                    var control = player.Control;
                    var progress = new List<double>();
                    var failed = new List<double>();
                    // Reports for a file name containing "failed" go to a separate list, so the
                    // first download's final 1.0 can't be mistaken for the second's. The lock
                    // guards adds from the callback.
                    control.OnDownloadPos += new Action<string, double>((file, pos) => { lock (progress) (file.Contains("failed") ? failed : progress).Add(pos); });
                    // a fresh control's category is Hikvision: the category asked for picks the platform
                    var file = Path.Combine(Ui.NewFolder(), "clip");

                    // 08:10 to 08:20 is 10 of the recording's 30 minutes, so the .ts file must be
                    // 1800000 / 3 = 600000 bytes. DownloadMedia adds ".ts" to the given path and
                    // returns it in FileName.
                    var result = control.DownloadMedia(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 10), Ui.At(8, 20), file);
                    Assert.True(result.IsSuccess, (string)result.ErrorMessage);
                    Assert.Equal(file + ".ts", result.FileName);
                    // Progress must reach exactly 1.0 after more than two reports, and the first
                    // report must be below 1.0.
                    Assert.True(Ui.Until(() => { lock (progress) return progress.Contains(1.0); }));
                    Assert.True(progress.Count > 2 && progress[0] < 1.0);
                    Assert.Equal(1800000L / 3, new FileInfo(file + ".ts").Length);

                    // the download's progress fails at once (the login is gone): not reported as finished
                    var log = Ui.LogFromNow();
                    // This download starts successfully, and the logout right after makes it fail.
                    // The failure line in the log marks its end, and 200 ms more pumping catches
                    // late reports, none of which may be 1.0.
                    Assert.True(control.DownloadMedia(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 10), Ui.At(8, 20), file + "failed").IsSuccess);
                    player.LoginOut("uni");
                    Assert.True(Ui.Until(() => log().Contains("下载宇视摄像机的视频失败")));
                    Ui.Pump(200);
                    lock (progress) Assert.DoesNotContain(1.0, failed);
                    return 0;
                });
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void GetScreenShot_saves_the_live_picture(Type type)
        {
            using (var player = new Player(type))
            {
                var shot = LoggedIn(player, () =>
                {
                    // The shot is taken inside the login while C0001 plays and checked after the
                    // logout. It must lie under a path starting with RewindVideoPath\Uni and must
                    // not be empty.
                    Assert.True(player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                    return player.Control.GetScreenShot();
                });
                Assert.True(shot.IsSuccess);
                Assert.StartsWith(Path.Combine(ConfigProvider.RewindVideoPath, "Uni"), (string)shot.FileName);
                Assert.True(new FileInfo(shot.FileName).Length > 0);
            }
        }

        [Theory, MemberData(nameof(Player.Types), MemberType = typeof(Player))]
        public void LoginOut_stops_the_live_video_and_logs_out(Type type)
        {
            using (var player = new Player(type))
            {
                // Logs in without LoggedIn because the logout is what is tested. After it, live
                // video is stopped, StartLive is refused and QueryRecord comes back empty.
                Assert.True(player.Login("uni"));
                Assert.True(player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").IsSuccess);
                player.LoginOut("uni");
                Assert.False(player.Control.IsLiveVedioPlaying);
                Assert.Equal("尚未成功登录到宇视平台", player.Control.StartLive("C0001", CameraCatetory.GG_UNI_VIEW, "1").ErrorMessage);
                Assert.Empty(player.QueryRecord(CameraCatetory.GG_UNI_VIEW, "C0001", Ui.At(8, 0), Ui.At(9, 0)));
            }
        }
    }
}
