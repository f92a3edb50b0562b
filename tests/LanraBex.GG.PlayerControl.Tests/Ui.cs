/*
 * Shared helpers for the test classes. Host puts controls on a shown form. Ui pumps Windows
 * messages, reads the log written since a given moment, and makes fixed times and fresh temp
 * folders. Player drives CameraControl or HikCameraControl through one surface. Parallel runs are
 * off because the login state, config values and log file the tests touch are static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanraBex.GG.PlayerControl.Tests
{
    /// <summary>Hosts controls in a shown Form (they need a window handle) and pumps its messages.</summary>
    internal sealed class Host : IDisposable
    {
        public readonly Form Form = new Form { Width = 800, Height = 600 };

        public T Add<T>(T control) where T : Control
        {
            // The form is shown after the first add so the control gets a window handle. Controls
            // added later join an already shown form.
            Form.Controls.Add(control);
            if (!Form.Visible) Form.Show();
            return control;
        }

        public void Dispose()
        {
            // Disposing the form also disposes every control added to it.
            Form.Dispose();
        }
    }

    internal static class Ui
    {
        /// <summary>Pumps the UI thread's messages (timers, invokes) until <paramref name="done"/> or the time is out.</summary>
        public static bool Until(Func<bool> done, int milliseconds = 10000)
        {
            // Checks done before each wait, so a condition that already holds returns true at
            // once. Otherwise it runs DoEvents and sleeps 20 ms per round, and returns false once
            // the deadline passes.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static void Pump(int milliseconds)
        {
            // A condition that never holds turns Until into a plain wait that still runs timers
            // and invokes.
            Until(() => false, milliseconds);
        }

        /// <summary>What LogProvider wrote from now on.</summary>
        public static Func<string> LogFromNow()
        {
            // The path must match LogProvider's file for today and the current Global.Id. The
            // start offset is the file's length now, or 0 if the file doesn't exist yet.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", string.Format("{0:yyyMMdd}{1}.log", DateTime.Now, Global.Id));
            long start = File.Exists(path) ? new FileInfo(path).Length : 0;
            return () =>
            {
                // FileShare.ReadWrite lets this read open the file while the logger may hold it
                // open for writing. Each call reads from the saved offset to the current end.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    stream.Seek(start, SeekOrigin.Begin);
                    return reader.ReadToEnd();
                }
            };
        }

        public static readonly DateTime Day = new DateTime(2026, 12, 1);

        public static DateTime At(int hour, int minute)
        {
            // At(8, 30) is Day plus 8 hours and 30 minutes.
            return Day.AddHours(hour).AddMinutes(minute);
        }

        public static string NewFolder()
        {
            // The GUID name gives each call a new, empty folder, so tests never share output
            // files.
            var folder = Path.Combine(Path.GetTempPath(), "playercontrol-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// CameraControl and HikCameraControl offer the same jobs under the same names but share no interface:
    /// one test runs against either, the instance through dynamic and the statics through reflection.
    /// </summary>
    public sealed class Player : IDisposable
    {
        /// <summary>
        /// Feeds each Theory once with CameraControl and once with HikCameraControl.
        /// </summary>
        public static readonly IEnumerable<object[]> Types = new[] { new object[] { typeof(CameraControl) }, new object[] { typeof(HikCameraControl) } };

        private readonly Type type;
        private readonly Host host = new Host();
        public readonly dynamic Control;

        public Player(Type type)
        {
            this.type = type;
            // Each Player owns its own Host, and Control is the first instance on that form.
            Control = host.Add((Control)Activator.CreateInstance(type));
        }

        /// <summary>A second control of the same class on the same form.</summary>
        public dynamic Another()
        {
            return host.Add((Control)Activator.CreateInstance(type));
        }

        public object Static(string name, params object[] args)
        {
            // Invokes a public static method found by name with a null target. Property getters
            // are reached by their accessor name, as in get_UniLoginFlag.
            return type.GetMethod(name).Invoke(null, args);
        }

        public bool Login(string platform)
        {
            return (bool)Static("Login", platform);
        }

        public void LoginOut(string platform)
        {
            Static("LoginOut", platform);
        }

        public List<RecordFileInfo> QueryRecord(CameraCatetory category, string code, DateTime from, DateTime to)
        {
            return (List<RecordFileInfo>)Static("QueryRecord", category, code, from, to);
        }

        public List<string> ErrorMessages()
        {
            var messages = new List<string>();
            // Attaches to the static OnErrorMessage event. The lock guards the list against adds
            // from threads other than the test's.
            type.GetEvent("OnErrorMessage").AddEventHandler(null, new Action<string>(m => { lock (messages) messages.Add(m); }));
            return messages;
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }
}
