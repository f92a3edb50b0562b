// Stand-in for Hikvision's platform SDK (the native DLL) and the Hikvision platform server behind it; not the vendor's code.
// The same in-memory platform as the Uniview stand-in (StandInPlatform.txt): it logs in, answers record queries as the
// platform's XML, keeps playback and preview handles and their state, writes snapshots as blank pictures and
// downloads as placeholder media. Only the members that the library calls, in the form its callers use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace LanraBex.GG.PlayerControl.HikVision
{
    /// <summary>截图完成的回调: 会话, 错误码, 图片路径, 用户数据</summary>
    public delegate void pSnapShotCallback(int lSession, int nErr, string picPath, IntPtr pUser);

    public class HikVisionSDK
    {
        // The stand-in's error codes and their texts.
        private const int HIK_ERR_NOT_INIT = 1;
        private const int HIK_ERR_SERVER = 2;
        private const int HIK_ERR_ACCOUNT = 3;
        private const int HIK_ERR_NOT_LOGIN = 4;
        private const int HIK_ERR_CAMERA = 5;
        private const int HIK_ERR_NO_RECORD = 6;
        private const int HIK_ERR_HANDLE = 7;
        private const int HIK_ERR_PARAM = 8;
        private const int HIK_ERR_FILE = 9;

        private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            { 0, "success" },
            { HIK_ERR_NOT_INIT, "the SDK is not initialised" },
            { HIK_ERR_SERVER, "no platform at this address and port" },
            { HIK_ERR_ACCOUNT, "wrong user name or password" },
            { HIK_ERR_NOT_LOGIN, "not logged in to the platform" },
            { HIK_ERR_CAMERA, "unknown or offline camera" },
            { HIK_ERR_NO_RECORD, "no recording in the time range" },
            { HIK_ERR_HANDLE, "unknown playback or preview handle" },
            { HIK_ERR_PARAM, "invalid parameter" },
            { HIK_ERR_FILE, "the file cannot be written" }
        };

        private class Playback
        {
            public string Camera;
            public bool Paused;
            public long Speed = 1;
        }

        private static bool initialised, loggedIn;
        private static int lastError, nextHandle;
        private static readonly Dictionary<int, Playback> playbacks = new Dictionary<int, Playback>();
        private static readonly Dictionary<int, string> previews = new Dictionary<int, string>();

        /// <summary>Records <paramref name="error"/> as the last error and returns <paramref name="result"/>.</summary>
        private static int Fail(int error, int result)
        {
            lastError = error;
            return result;
        }

        private static DateTime FromSeconds(long seconds)
        {
            return new DateTime(1970, 1, 1).ToLocalTime().AddSeconds(seconds);
        }

        public static string GetErrorMessage(int errorCode)
        {
            string message;
            return Messages.TryGetValue(errorCode, out message) ? message : "unknown error " + errorCode;
        }

        /// <summary>Writes the last error's text into <paramref name="szError"/> and returns its code.</summary>
        public static int HikPt_GetLastError(byte[] szError, int nLength)
        {
            lock (StandInPlatform.Sync)
            {
                var text = Encoding.Default.GetBytes(GetErrorMessage(lastError));
                Array.Clear(szError, 0, Math.Min(nLength, szError.Length));
                Array.Copy(text, szError, Math.Min(text.Length, Math.Min(nLength, szError.Length) - 1));
                return lastError;
            }
        }

        public static int HikPt_Init()
        {
            lock (StandInPlatform.Sync)
            {
                initialised = true;
                return 0;
            }
        }

        public static int HikPt_Uninit()
        {
            lock (StandInPlatform.Sync)
            {
                if (!initialised) return Fail(HIK_ERR_NOT_INIT, -1);
                initialised = loggedIn = false;
                playbacks.Clear();
                previews.Clear();
                return 0;
            }
        }

        public static int HikPt_Login(ref HikLoginInfo pLoginInfo)
        {
            lock (StandInPlatform.Sync)
            {
                int error = 0;
                var account = StandInPlatform.Account("hik", pLoginInfo.szUserName);
                if (!initialised) error = HIK_ERR_NOT_INIT;
                else if (pLoginInfo.szServerUrl != StandInPlatform.Address("hik") || pLoginInfo.uServerPort != StandInPlatform.Port("hik")) error = HIK_ERR_SERVER;
                else if (account == null || account[0] != pLoginInfo.szPassword) error = HIK_ERR_ACCOUNT;
                pLoginInfo.nErrCode = error;
                pLoginInfo.szErrInfo = GetErrorMessage(error);
                loggedIn = error == 0;
                return Fail(error, error);
            }
        }

        public static int HikPt_Logout()
        {
            lock (StandInPlatform.Sync)
            {
                if (!loggedIn) return Fail(HIK_ERR_NOT_LOGIN, -1);
                loggedIn = false;
                return 0;
            }
        }

        /// <summary>
        /// Writes the camera's recordings that overlap [lStartTime, lEndTime] (seconds from the local 1970-01-01) of the types in
        /// <paramref name="uRecordType"/> as QueryResult/SegmentList/RecordSegment XML; returns their count, or -1.
        /// </summary>
        public static int HikPt_QueryRecord(string szCameraIndex, long lStartTime, long lEndTime, byte[] szResultXml, int nBufferSize, uint uRecordType, int nStorageType)
        {
            lock (StandInPlatform.Sync)
            {
                if (!loggedIn) return Fail(HIK_ERR_NOT_LOGIN, -1);
                var camera = StandInPlatform.FindCamera(szCameraIndex);
                if (camera == null || camera.IsUniview) return Fail(HIK_ERR_CAMERA, -1);
                var records = StandInPlatform.RecordsOf(camera.Code, FromSeconds(lStartTime), FromSeconds(lEndTime))
                    .Where(r => (r.Type & uRecordType) != 0).ToList();
                var xml = new StringBuilder("<QueryResult><SegmentList>");
                foreach (var r in records)
                {
                    xml.AppendFormat("<RecordSegment><BeginTime>{0:yyyy-MM-ddTHH:mm:ss}</BeginTime><EndTime>{1:yyyy-MM-ddTHH:mm:ss}</EndTime>" +
                        "<RecordType>{2}</RecordType><MediaDataLen>{3}</MediaDataLen><IsLocked>0</IsLocked><PlayURL>{4}</PlayURL></RecordSegment>",
                        r.Begin, r.End, r.Type, r.Size, PlayUrl(r));
                }
                var bytes = Encoding.Default.GetBytes(xml.Append("</SegmentList></QueryResult>").ToString());
                if (bytes.Length >= Math.Min(nBufferSize, szResultXml.Length)) return Fail(HIK_ERR_PARAM, -1);
                Array.Copy(bytes, szResultXml, bytes.Length);
                szResultXml[bytes.Length] = 0;
                return records.Count;
            }
        }

        private static string PlayUrl(StandInPlatform.Record record)
        {
            return string.Format("rtsp://{0}:{1}/{2}/{3:yyyyMMddHHmmss}-{4:yyyyMMddHHmmss}",
                StandInPlatform.Address("hik"), StandInPlatform.Port("hik"), record.Camera, record.Begin, record.End);
        }

        /// <summary>The segments (RecordSegment nodes) of a query result or a download list, none for text that is no such XML.</summary>
        private static List<XmlNode> Segments(string xml)
        {
            try
            {
                var document = new XmlDocument { XmlResolver = null };
                document.LoadXml(xml);
                return document.SelectNodes("//RecordSegment").Cast<XmlNode>().ToList();
            }
            catch (XmlException)
            {
                return new List<XmlNode>();
            }
        }

        /// <summary>Gives a playback handle for the segments of <paramref name="szSegmentXml"/>, -1 when it holds none.</summary>
        public static int HikPt_StartPlayBack(IntPtr hWnd, string szSegmentXml, long lStartTime, long lEndTime, Delegate pfnStreamCallback, IntPtr pUser)
        {
            lock (StandInPlatform.Sync)
            {
                // hWnd, lStartTime, lEndTime and pfnStreamCallback are not used in this stub:
                // nothing is drawn into the window or passed to the callback, and only the first
                // segment's camera is kept, whereas the platform SDK plays the segments into the
                // given window.
                if (!loggedIn) return Fail(HIK_ERR_NOT_LOGIN, -1);
                var segments = Segments(szSegmentXml ?? string.Empty);
                if (segments.Count == 0) return Fail(HIK_ERR_NO_RECORD, -1);
                var url = segments[0].SelectSingleNode("PlayURL").InnerText;
                playbacks[++nextHandle] = new Playback { Camera = url.Split('/')[3] };
                return nextHandle;
            }
        }

        /// <summary>10001 resumes, 10002 pauses, 10003 sets the speed to <paramref name="lParam"/>.</summary>
        public static int HikPt_PlayBackControl(int lPlayHandle, int nCommand, long lParam)
        {
            lock (StandInPlatform.Sync)
            {
                Playback playback;
                if (!playbacks.TryGetValue(lPlayHandle, out playback)) return Fail(HIK_ERR_HANDLE, -1);
                switch (nCommand)
                {
                    case 10001: playback.Paused = false; return 0;
                    case 10002: playback.Paused = true; return 0;
                    case 10003:
                        if (lParam == 0 || Math.Abs(lParam) > 16) return Fail(HIK_ERR_PARAM, -1);
                        playback.Speed = lParam;
                        return 0;
                    default: return Fail(HIK_ERR_PARAM, -1);
                }
            }
        }

        public static int HikPt_StopPlayBack(int lPlayHandle)
        {
            lock (StandInPlatform.Sync)
            {
                return playbacks.Remove(lPlayHandle) ? 0 : Fail(HIK_ERR_HANDLE, -1);
            }
        }

        /// <summary>Writes a blank picture of <paramref name="camera"/> into the snap parameters' folder and reports its path.</summary>
        private static int SnapShot(int session, string camera, ref HikSnapParam snapParam, pSnapShotCallback callback, IntPtr user)
        {
            if (camera == null) return Fail(HIK_ERR_HANDLE, -1);
            var path = Path.Combine(snapParam.szSaveFolder ?? string.Empty, camera + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg");
            try
            {
                StandInPlatform.WriteBlankPicture(path);
            }
            catch (Exception)
            {
                return Fail(HIK_ERR_FILE, -1);
            }
            if (callback != null) callback(session, 0, path, user);
            return 0;
        }

        public static int HikPt_PlaybackSnapShot(int lPlayHandle, ref HikSnapParam pSnapParam, pSnapShotCallback pfnCallback, IntPtr pUser)
        {
            lock (StandInPlatform.Sync)
            {
                Playback playback;
                return SnapShot(lPlayHandle, playbacks.TryGetValue(lPlayHandle, out playback) ? playback.Camera : null, ref pSnapParam, pfnCallback, pUser);
            }
        }

        public static int HikPt_PreviewSnapShot(int lPreviewHandle, ref HikSnapParam pSnapParam, pSnapShotCallback pfnCallback, IntPtr pUser)
        {
            lock (StandInPlatform.Sync)
            {
                string camera;
                return SnapShot(lPreviewHandle, previews.TryGetValue(lPreviewHandle, out camera) ? camera : null, ref pSnapParam, pfnCallback, pUser);
            }
        }

        /// <summary>
        /// Downloads the segments of <c>sSegUrl</c> (with their SaveFilePath, SaveFileName and MediaDataLen) as one .mp4, written in
        /// the background to &lt;SaveFilePath&gt;/&lt;camera&gt;_&lt;from&gt;-&lt;from&gt;/&lt;camera&gt;/&lt;camera&gt;_&lt;from&gt;.mp4,
        /// the task folder named as DownloadMedia looks for it.
        /// </summary>
        public static int HikPt_DownloadCenter(ref DOWNLOAD_PARAM pDownloadParam)
        {
            lock (StandInPlatform.Sync)
            {
                // In this stub the call returns 0 as soon as the writer thread starts, and the
                // file grows over about two seconds (ten steps of 200 ms) with no progress
                // reported; its length is the sum of the segments' MediaDataLen, e.g. 1000000 and
                // 500000 give 1500000 bytes of empty packets rather than the recorded video.
                if (!loggedIn) return Fail(HIK_ERR_NOT_LOGIN, -1);
                var segments = Segments(pDownloadParam.sSegUrl ?? string.Empty);
                if (segments.Count == 0) return Fail(HIK_ERR_NO_RECORD, -1);
                var camera = pDownloadParam.sCamIndex;
                var from = StandInPlatform.ParseTime(pDownloadParam.sTmFrom).ToString("yyyyMMddHHmmss");
                var bytes = segments.Sum(s => long.Parse(s.SelectSingleNode("MediaDataLen").InnerText));
                try
                {
                    var folder = Path.Combine(segments[0].SelectSingleNode("SaveFilePath").InnerText, camera + "_" + from + "-" + from, camera);
                    Directory.CreateDirectory(folder);
                    StandInPlatform.WriteMedia(Path.Combine(folder, camera + "_" + from + ".mp4"), bytes, 200, step => { });
                }
                catch (Exception)
                {
                    return Fail(HIK_ERR_FILE, -1);
                }
                return 0;
            }
        }

        /// <summary>Gives a preview handle for a known, online camera, -1 otherwise.</summary>
        public static int HikPt_StartPreview(string szCameraIndex, IntPtr hWnd, Delegate pfnStreamCallback, IntPtr pUser, int nStreamType)
        {
            lock (StandInPlatform.Sync)
            {
                // hWnd, pfnStreamCallback and nStreamType are not used in this stub, so no live
                // video reaches the window as it would with the platform SDK; the handle only
                // remembers the camera for snapshots and HikPt_StopPreview.
                if (!loggedIn) return Fail(HIK_ERR_NOT_LOGIN, -1);
                var camera = StandInPlatform.FindCamera(szCameraIndex);
                if (camera == null || camera.IsUniview || !camera.Online) return Fail(HIK_ERR_CAMERA, -1);
                previews[++nextHandle] = camera.Code;
                return nextHandle;
            }
        }

        public static int HikPt_StopPreview(int lPreviewHandle)
        {
            lock (StandInPlatform.Sync)
            {
                return previews.Remove(lPreviewHandle) ? 0 : Fail(HIK_ERR_HANDLE, -1);
            }
        }
    }
}
