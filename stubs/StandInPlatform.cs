// Stand-in for the video platforms' servers behind the Uniview and Hikvision SDKs (not the vendors' code):
// the accounts, cameras and recordings that stubs/UniViewSDK.cs and stubs/HikVisionSDK.cs serve,
// read from StandInPlatform.txt beside the assembly, and the placeholder media and pictures they write.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace LanraBex.GG.PlayerControl
{
    internal static class StandInPlatform
    {
        internal class Camera
        {
            public string Code, Org, Name;
            public bool Online;
            public uint Type, BitRate, FrameRate, LostPerMille;
            public bool IsUniview { get { return Code.StartsWith("C") || Code.StartsWith("H"); } }
        }

        internal class Record
        {
            public string Camera;
            public DateTime Begin, End;
            public long Size;
            public int Type;
            public string FileName { get { return Camera + "_" + Begin.ToString("yyyyMMddHHmmss"); } }
        }

        /// <summary>One lock for the platforms' state: the SDKs are called from the UI thread, timers and download tasks.</summary>
        internal static readonly object Sync = new object();

        private static readonly List<string[]> Lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInPlatform.txt"))
            .Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
            .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToList();

        internal static readonly List<Camera> Cameras = Lines.Where(f => f[0] == "camera").Select(f => new Camera
        {
            Code = f[1], Org = f[2], Online = f[3] == "1", Type = uint.Parse(f[4]), BitRate = uint.Parse(f[5]),
            FrameRate = uint.Parse(f[6]), LostPerMille = uint.Parse(f[7]), Name = f[8]
        }).ToList();

        internal static readonly List<Record> Records = Lines.Where(f => f[0] == "record").Select(f => new Record
        {
            Camera = f[1], Begin = ParseTime(f[2]), End = ParseTime(f[3]), Size = long.Parse(f[4]), Type = int.Parse(f[5])
        }).ToList();

        internal static string Address(string platform)
        {
            return Lines.First(f => f[0] == "server" && f[1] == platform)[2];
        }

        internal static int Port(string platform)
        {
            return int.Parse(Lines.First(f => f[0] == "server" && f[1] == platform)[3]);
        }

        /// <summary>The account's password and organisation, or null for an unknown user.</summary>
        internal static string[] Account(string platform, string user)
        {
            var f = Lines.FirstOrDefault(a => a[0] == "account" && a[1] == platform && a[2] == user);
            return f == null ? null : new[] { f[3], f[4] };
        }

        internal static Camera FindCamera(string code)
        {
            return Cameras.FirstOrDefault(c => c.Code == code);
        }

        /// <summary>The camera's recordings that overlap [from, to), oldest first.</summary>
        internal static List<Record> RecordsOf(string camera, DateTime from, DateTime to)
        {
            return Records.Where(r => r.Camera == camera && r.Begin < to && r.End > from).OrderBy(r => r.Begin).ToList();
        }

        /// <summary>The bytes of a recording's part [from, to], in proportion to its length.</summary>
        internal static long PartSize(Record record, DateTime from, DateTime to)
        {
            return (long)(record.Size * (to - from).TotalSeconds / (record.End - record.Begin).TotalSeconds);
        }

        internal static DateTime ParseTime(string text)
        {
            return DateTime.ParseExact(text.Trim('\0', ' ').Replace('T', ' '),
                new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Writes <paramref name="bytes"/> of placeholder media (empty MPEG-TS packets) to <paramref name="path"/>
        /// in ten steps on a background thread, calling <paramref name="progress"/> with 1..10 after each step.
        /// </summary>
        internal static void WriteMedia(string path, long bytes, int stepMilliseconds, Action<int> progress)
        {
            var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            var packet = new byte[188];
            packet[0] = 0x47; packet[1] = 0x1F; packet[2] = 0xFF; packet[3] = 0x10;
            for (int i = 4; i < packet.Length; i++) packet[i] = 0xFF;
            var thread = new Thread(() =>
            {
                using (stream)
                {
                    long written = 0;
                    for (int step = 1; step <= 10; step++)
                    {
                        Thread.Sleep(stepMilliseconds);
                        for (long goal = bytes * step / 10; written < goal; written += Math.Min(packet.Length, goal - written))
                        {
                            stream.Write(packet, 0, (int)Math.Min(packet.Length, goal - written));
                        }
                        stream.Flush();
                        progress(step);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Saves a blank (black) CIF picture as a JPEG: the stand-in has no video to snap.</summary>
        internal static void WriteBlankPicture(string path)
        {
            using (var picture = new Bitmap(352, 288))
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.Black);
                picture.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}
