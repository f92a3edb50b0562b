// Stand-in for Uniview's IMOS SDK (the native DLL) and the IMOS platform server behind it; not the vendor's code.
// One platform in memory, its accounts, cameras and recordings read from StandInPlatform.txt: it logs in,
// hands out play windows (channels), "plays" live video and recordings on them by keeping their state and
// clocks, hands playbacks' decode callbacks blank pictures, pages recordings, writes downloads as placeholder
// media and snapshots as blank pictures.
// Only the members that the library calls, in the form its callers use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace LanraBex.GG.PlayerControl
{
    public class UniViewSDK
    {
        /// <summary>解码后视频数据的回调</summary>
        public delegate void StreamCallbackPf(ref USER_LOGIN_ID_INFO_S stUserLoginInfo, byte[] pcChannelCode, XP_PICTURE_DATA_S pstParseVideoData, int lUserParam, int lReserved);

        // The stand-in's error codes (any nonzero value is an error for the callers).
        private const uint ERR_NOT_INITIATED = 0x1001;
        private const uint ERR_SERVER_ADDRESS = 0x1002;
        private const uint ERR_ACCOUNT = 0x1003;
        private const uint ERR_SESSION = 0x1004;
        private const uint ERR_CHANNEL = 0x1005;
        private const uint ERR_NO_FREE_CHANNEL = 0x1006;
        private const uint ERR_CAMERA = 0x1007;
        private const uint ERR_CAMERA_OFFLINE = 0x1008;
        private const uint ERR_STATE = 0x1009;
        private const uint ERR_RECORD = 0x100A;
        private const uint ERR_DOWNLOAD = 0x100B;
        private const uint ERR_FILE = 0x100C;
        private const uint ERR_PARAM = 0x100D;
        /// <summary>The download has ended and its last time has been reported.</summary>
        private const uint ERR_DOWNLOAD_FINISHED = 1883;

        private static readonly double[] Speeds = { -16, -8, -4, -2, -1, -0.5, -0.25, 0.25, 0.5, 1, 2, 4, 8, 16 };

        private class Session
        {
            public string Org;
            public List<Channel> Channels;
        }

        private class Channel
        {
            public string Code;
            public bool Held;
            public IntPtr Wnd, DecodeCallback;
            public USER_LOGIN_ID_INFO_S DecodeUser;
            public uint DecodeParam;
            public StandInPlatform.Camera Live;
            public DateTime LiveSince;
            public Vod Vod;
        }

        private class Vod
        {
            public DateTime Begin, End, Anchor, AnchorPlayed;
            public bool Started, Paused;
            public double Speed = 1;

            public DateTime Played()
            {
                if (!Started || Paused) return Started ? AnchorPlayed : Begin;
                var played = AnchorPlayed.AddSeconds((DateTime.Now - Anchor).TotalSeconds * Speed);
                return played < Begin ? Begin : played > End ? End : played;
            }

            public void Rebase()
            {
                AnchorPlayed = Played();
                Anchor = DateTime.Now;
            }
        }

        private class Url
        {
            public StandInPlatform.Record Record;
            public DateTime Begin, End;
        }

        private class Download
        {
            public Session Owner;
            public Url Url;
            public string File, DecoderTag;
            public DateTime Reached;
            public bool Started, Done, Reported;
        }

        private static bool initiated;
        private static int counter;
        private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private static readonly Dictionary<string, Url> urls = new Dictionary<string, Url>();
        private static readonly Dictionary<string, Download> downloads = new Dictionary<string, Download>();
        /// <summary>The decoder thread: four times a second, each playing playback's decode callback gets a picture.</summary>
        private static readonly System.Threading.Timer decoder = new System.Threading.Timer(state => Decode(), null, 250, 250);

        #region helpers
        private static string Text(byte[] bytes)
        {
            if (bytes == null) return string.Empty;
            var text = Encoding.Default.GetString(bytes);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        private static byte[] Bytes(string text, int size)
        {
            var bytes = new byte[size];
            var encoded = Encoding.Default.GetBytes(text);
            Array.Copy(encoded, bytes, Math.Min(encoded.Length, size - 1));
            return bytes;
        }

        private static void WriteAnsi(IntPtr buffer, string text)
        {
            var bytes = Bytes(text, Encoding.Default.GetByteCount(text) + 1);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static Session FindSession(ref USER_LOGIN_ID_INFO_S id)
        {
            Session session;
            return initiated && sessions.TryGetValue(Text(id.szUserLoginCode), out session) ? session : null;
        }

        /// <summary>Finds the session's channel; 0 when found, else the error code.</summary>
        private static uint FindChannel(ref USER_LOGIN_ID_INFO_S id, byte[] code, out Channel channel)
        {
            channel = null;
            var session = FindSession(ref id);
            if (session == null) return initiated ? ERR_SESSION : ERR_NOT_INITIATED;
            var text = Text(code);
            channel = session.Channels == null ? null : session.Channels.FirstOrDefault(c => c.Code == text);
            return channel == null ? ERR_CHANNEL : 0;
        }

        /// <summary>Runs <paramref name="action"/> on the session's channel under the platform lock: its code, or the lookup's error.</summary>
        private static uint WithChannel(ref USER_LOGIN_ID_INFO_S id, byte[] code, Func<Channel, uint> action)
        {
            lock (StandInPlatform.Sync)
            {
                Channel channel;
                var ret = FindChannel(ref id, code, out channel);
                return ret != 0 ? ret : action(channel);
            }
        }

        /// <summary>Runs <paramref name="action"/> on the live channel's camera and the seconds it has played.</summary>
        private static uint WithLive(ref USER_LOGIN_ID_INFO_S id, byte[] code, Func<StandInPlatform.Camera, double, uint> action)
        {
            return WithChannel(ref id, code, channel => channel.Live == null ? ERR_STATE : action(channel.Live, (DateTime.Now - channel.LiveSince).TotalSeconds));
        }

        /// <summary>Runs <paramref name="action"/> on the recording opened on a bound window.</summary>
        private static uint WithVod(ref USER_LOGIN_ID_INFO_S id, byte[] code, Func<Vod, uint> action)
        {
            return WithChannel(ref id, code, channel => channel.Vod == null || channel.Wnd == IntPtr.Zero ? ERR_STATE : action(channel.Vod));
        }

        private static bool IsPlatformServer(byte[] serverIp, ushort port)
        {
            return Text(serverIp) == StandInPlatform.Address("uni") && port == StandInPlatform.Port("uni");
        }

        /// <summary>Writes the asked page of <paramref name="rows"/> (as structures of type <typeparamref name="TRow"/>) and the page info.</summary>
        private static void WritePage<T, TRow>(List<T> rows, QUERY_PAGE_INFO_S pageInfo, IntPtr rspPageInfo, IntPtr rowBuffer, Func<T, TRow> toRow)
        {
            var page = rows.Skip((int)pageInfo.ulPageFirstRowNumber).Take((int)pageInfo.ulPageRowNum).ToList();
            Marshal.StructureToPtr(new RSP_PAGE_INFO_S { ulRowNum = (uint)page.Count, ulTotalRowNum = (uint)rows.Count }, rspPageInfo, false);
            for (int i = 0; i < page.Count; i++)
            {
                Marshal.StructureToPtr(toRow(page[i]), rowBuffer + i * Marshal.SizeOf(typeof(TRow)), false);
            }
        }
        #endregion

        #region SDK, login and players
        public static uint IMOS_Initiate(string szServerAdd, uint ulServerPort, uint bUIFlag, uint bXPFlag)
        {
            lock (StandInPlatform.Sync)
            {
                initiated = true;
                return 0;
            }
        }

        public static uint IMOS_CleanUp(IntPtr pstUserLoginIDInfo)
        {
            lock (StandInPlatform.Sync)
            {
                if (!initiated) return ERR_NOT_INITIATED;
                sessions.Clear();
                downloads.Clear();
                urls.Clear();
                initiated = false;
                return 0;
            }
        }

        /// <summary>Writes the password's MD5 digest (hex, NUL-terminated) into <paramref name="pcOutput"/>.</summary>
        public static uint IMOS_Encrypt(string pcInput, uint ulInLen, IntPtr pcOutput)
        {
            if (pcInput == null || ulInLen > pcInput.Length) return ERR_PARAM;
            WriteAnsi(pcOutput, Md5(pcInput.Substring(0, (int)ulInLen)));
            return 0;
        }

        public static uint IMOS_LoginEx(string szUserLoginName, string szPassword, string szIpAddress, string szClientIpAddress, IntPtr pstSDKLoginInfo)
        {
            lock (StandInPlatform.Sync)
            {
                if (!initiated) return ERR_NOT_INITIATED;
                if (szIpAddress != StandInPlatform.Address("uni")) return ERR_SERVER_ADDRESS;
                var account = StandInPlatform.Account("uni", szUserLoginName);
                if (account == null || Md5(account[0]) != szPassword) return ERR_ACCOUNT;
                var code = "S" + (++counter).ToString("D6");
                sessions[code] = new Session { Org = account[1] };
                var info = new LOGIN_INFO_S
                {
                    stUserLoginIDInfo = new USER_LOGIN_ID_INFO_S
                    {
                        szUserCode = Bytes(szUserLoginName, 48),
                        szUserLoginCode = Bytes(code, 48),
                        szUserIpAddress = Bytes(szClientIpAddress, 64)
                    },
                    szOrgCode = Bytes(account[1], 48),
                    szDomainName = Bytes(string.Empty, 64)
                };
                Marshal.StructureToPtr(info, pstSDKLoginInfo, false);
                return 0;
            }
        }

        public static uint IMOS_Logout(ref USER_LOGIN_ID_INFO_S pstUserLogIDInfo)
        {
            lock (StandInPlatform.Sync)
            {
                if (FindSession(ref pstUserLogIDInfo) == null) return ERR_SESSION;
                sessions.Remove(Text(pstUserLogIDInfo.szUserLoginCode));
                return 0;
            }
        }

        /// <summary>Gives the session <paramref name="ulPlayWndNum"/> play windows, their codes written to <paramref name="pstPlayWndInfo"/>.</summary>
        public static uint IMOS_StartPlayer(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, uint ulPlayWndNum, IntPtr pstPlayWndInfo)
        {
            lock (StandInPlatform.Sync)
            {
                var session = FindSession(ref pstUserLoginIDInfo);
                if (session == null) return ERR_SESSION;
                if (session.Channels != null) return ERR_STATE;
                session.Channels = new List<Channel>();
                var prefix = Text(pstUserLoginIDInfo.szUserLoginCode);
                for (int i = 0; i < ulPlayWndNum; i++)
                {
                    var channel = new Channel { Code = prefix + "-W" + (i + 1).ToString("D2") };
                    session.Channels.Add(channel);
                    var info = new PLAY_WND_INFO_S { szPlayWndCode = Bytes(channel.Code, 48) };
                    Marshal.StructureToPtr(info, pstPlayWndInfo + i * Marshal.SizeOf(typeof(PLAY_WND_INFO_S)), false);
                }
                return 0;
            }
        }

        public static uint IMOS_StopPlayer(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo)
        {
            lock (StandInPlatform.Sync)
            {
                var session = FindSession(ref pstUserLoginIDInfo);
                if (session == null) return ERR_SESSION;
                if (session.Channels == null) return ERR_STATE;
                session.Channels = null;
                return 0;
            }
        }

        /// <summary>Holds a free play window and writes its code (NUL-terminated) to <paramref name="pcChannelCode"/>.</summary>
        public static uint IMOS_GetChannelCode(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, IntPtr pcChannelCode)
        {
            lock (StandInPlatform.Sync)
            {
                var session = FindSession(ref pstUserLoginIDInfo);
                if (session == null) return ERR_SESSION;
                if (session.Channels == null) return ERR_STATE;
                var channel = session.Channels.FirstOrDefault(c => !c.Held);
                if (channel == null) return ERR_NO_FREE_CHANNEL;
                channel.Held = true;
                WriteAnsi(pcChannelCode, channel.Code);
                return 0;
            }
        }

        /// <summary>Stops what the window plays, unbinds it and gives it back.</summary>
        public static uint IMOS_FreeChannelCode(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode)
        {
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                channel.Held = false;
                channel.Live = null;
                channel.Vod = null;
                channel.Wnd = channel.DecodeCallback = IntPtr.Zero;
                return 0;
            });
        }

        public static uint IMOS_SetPlayWnd(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, IntPtr hWnd)
        {
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                channel.Wnd = hWnd;
                return 0;
            });
        }

        /// <summary>
        /// Pages the organisation's resources of type <paramref name="ulResType"/> (the platform holds cameras only)
        /// into the caller's buffers; status 1 is online, 0 offline. No query condition is applied.
        /// </summary>
        public static uint IMOS_QueryResourceList(ref USER_LOGIN_ID_INFO_S pstUserLogIDInfo, byte[] szOrgCode, uint ulResType, ref COMMON_QUERY_CONDITION_S pstQueryCondition, ref QUERY_PAGE_INFO_S pstQueryPageInfo, IntPtr pstRspPageInfo, IntPtr pstResList)
        {
            lock (StandInPlatform.Sync)
            {
                if (FindSession(ref pstUserLogIDInfo) == null) return initiated ? ERR_SESSION : ERR_NOT_INITIATED;
                var org = Text(szOrgCode);
                var cameras = StandInPlatform.Cameras.Where(c => c.IsUniview && c.Org == org && ulResType == (uint)IMOS_TYPE_E.IMOS_TYPE_CAMERA).ToList();
                WritePage(cameras, pstQueryPageInfo, pstRspPageInfo, pstResList, camera => new ORG_RES_QUERY_ITEM_S
                {
                    szResCode = Bytes(camera.Code, 48),
                    szResName = Bytes(camera.Name, 64),
                    ulResType = ulResType,
                    ulResSubType = camera.Type,
                    ulResStatus = camera.Online ? 1u : 0u,
                    szOrgCode = Bytes(org, 48),
                    ulStreamNum = 2
                });
                return 0;
            }
        }
        #endregion

        #region live video
        public static uint IMOS_StartMonitor(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcCameraCode, byte[] pcChannelCode, uint ulStreamType, uint ulOperateCode)
        {
            // In this stub ulStreamType and ulOperateCode are not used: the channel only records
            // the camera and the start time that the bit-rate and loss queries read, and no video
            // is rendered into the bound window as the SDK's live view does.
            var camera = StandInPlatform.FindCamera(Text(pcCameraCode));
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                if (!channel.Held || channel.Wnd == IntPtr.Zero) return ERR_STATE;
                if (camera == null || !camera.IsUniview) return ERR_CAMERA;
                if (!camera.Online) return ERR_CAMERA_OFFLINE;
                channel.Vod = null;
                channel.Live = camera;
                channel.LiveSince = DateTime.Now;
                return 0;
            });
        }

        /// <summary>Stops the media (live or playback) shown on the window.</summary>
        public static uint IMOS_StopPlay(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode)
        {
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                channel.Vod = null;
                return 0;
            });
        }

        public static uint IMOS_StopMonitor(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, uint ulOperateCode)
        {
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                if (channel.Live == null) return ERR_STATE;
                channel.Live = null;
                return 0;
            });
        }

        public static uint IMOS_GetBitRate(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, ref uint pulBitRate)
        {
            uint bitRate = 0;
            var ret = WithLive(ref pstUserLoginIDInfo, pcChannelCode, (camera, seconds) => { bitRate = camera.BitRate; return 0; });
            if (ret == 0) pulBitRate = bitRate;
            return ret;
        }

        public static uint IMOS_GetFrameRate(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, ref uint pulFrameRate)
        {
            uint frameRate = 0;
            var ret = WithLive(ref pstUserLoginIDInfo, pcChannelCode, (camera, seconds) => { frameRate = camera.FrameRate; return 0; });
            if (ret == 0) pulFrameRate = frameRate;
            return ret;
        }

        /// <summary>Packets received since the live video started (1400 bytes each) and those lost of them.</summary>
        public static uint IMOS_GetLostPacketRate(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, ref uint pulRecvPktNum, ref uint pulLostPktNum)
        {
            uint received = 0, lost = 0;
            var ret = WithLive(ref pstUserLoginIDInfo, pcChannelCode, (camera, seconds) =>
            {
                // The SDK reports measured counts; this stub derives them from play time: 60 s at
                // a BitRate of 2048000 gives 60 × 2048000 / 8 / 1400 = 10971 packets (truncated),
                // and a LostPerMille of 5 gives 10971 × 5 / 1000 = 54 lost.
                received = (uint)(seconds * camera.BitRate / 8 / 1400);
                lost = received * camera.LostPerMille / 1000;
                return 0;
            });
            if (ret == 0)
            {
                pulRecvPktNum = received;
                pulLostPktNum = lost;
            }
            return ret;
        }

        /// <summary>Frames received and lost per second.</summary>
        public static uint IMOS_GetLostFrameRate(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, ref uint pulRecvFrameNum, ref uint pulLostFrameNum)
        {
            uint received = 0, lost = 0;
            var ret = WithLive(ref pstUserLoginIDInfo, pcChannelCode, (camera, seconds) =>
            {
                // Fixed per camera in this stub, not measured: FrameRate 25 with LostPerMille 40
                // gives 25 received and 25 × 40 / 1000 = 1 lost on every call, however long the
                // video has played.
                received = camera.FrameRate;
                lost = camera.FrameRate * camera.LostPerMille / 1000;
                return 0;
            });
            if (ret == 0)
            {
                pulRecvFrameNum = received;
                pulLostFrameNum = lost;
            }
            return ret;
        }

        /// <summary>Writes a blank placeholder picture of the live window to <c>&lt;pcFileName&gt;.jpg</c>.</summary>
        public static uint IMOS_SnatchOnceEx(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, byte[] pcFileName, uint ulPicFormat)
        {
            return WithLive(ref pstUserLoginIDInfo, pcChannelCode, (camera, seconds) =>
            {
                try
                {
                    // ulPicFormat is not used here: the file is always a black 352×288 JPEG with
                    // ".jpg" appended to pcFileName, whatever format the SDK is asked for.
                    StandInPlatform.WriteBlankPicture(Text(pcFileName) + ".jpg");
                    return 0;
                }
                catch (Exception)
                {
                    return ERR_FILE;
                }
            });
        }
        #endregion

        #region recordings and playback
        /// <summary>Pages the camera's recordings that overlap the asked time slice into the caller's buffers.</summary>
        public static uint IMOS_RecordRetrieval(ref USER_LOGIN_ID_INFO_S pstUserLogIDInfo, ref REC_QUERY_INFO_S pstSDKRecQueryInfo, ref QUERY_PAGE_INFO_S pstQueryPageInfo, IntPtr pstRspPageInfo, IntPtr pstSDKRecordFileInfo)
        {
            lock (StandInPlatform.Sync)
            {
                if (FindSession(ref pstUserLogIDInfo) == null) return ERR_SESSION;
                var camera = StandInPlatform.FindCamera(Text(pstSDKRecQueryInfo.szCamCode));
                if (camera == null || !camera.IsUniview) return ERR_CAMERA;
                var records = StandInPlatform.RecordsOf(camera.Code,
                    StandInPlatform.ParseTime(Text(pstSDKRecQueryInfo.stQueryTimeSlice.szBeginTime)),
                    StandInPlatform.ParseTime(Text(pstSDKRecQueryInfo.stQueryTimeSlice.szEndTime)));
                WritePage(records, pstQueryPageInfo, pstRspPageInfo, pstSDKRecordFileInfo, record => new RECORD_FILE_INFO_S
                {
                    szFileName = Bytes(record.FileName, 64),
                    szStartTime = Bytes(record.Begin.ToString("yyyy-MM-dd HH:mm:ss"), 32),
                    szEndTime = Bytes(record.End.ToString("yyyy-MM-dd HH:mm:ss"), 32),
                    ulSize = (uint)record.Size,
                    szSpec = Bytes(string.Empty, 384)
                });
                return 0;
            }
        }

        /// <summary>Gives the URL of a recording's part: the asked time slice within the recording.</summary>
        public static uint IMOS_GetRecordFileURL(ref USER_LOGIN_ID_INFO_S pstUserLogIDInfo, ref GET_URL_INFO_S pstSDKGetUrlInfo, ref URL_INFO_S pstUrlInfo)
        {
            lock (StandInPlatform.Sync)
            {
                if (FindSession(ref pstUserLogIDInfo) == null) return ERR_SESSION;
                var camera = Text(pstSDKGetUrlInfo.szCamCode);
                var fileName = Text(pstSDKGetUrlInfo.szFileName);
                var record = StandInPlatform.Records.FirstOrDefault(r => r.Camera == camera && r.FileName == fileName);
                if (record == null) return ERR_RECORD;
                var begin = StandInPlatform.ParseTime(Text(pstSDKGetUrlInfo.stRecTimeSlice.szBeginTime));
                var end = StandInPlatform.ParseTime(Text(pstSDKGetUrlInfo.stRecTimeSlice.szEndTime));
                if (begin < record.Begin) begin = record.Begin;
                if (end > record.End) end = record.End;
                if (begin >= end) return ERR_RECORD;
                var address = StandInPlatform.Address("uni");
                var url = string.Format("vod://{0}/{1}/{2:yyyyMMddHHmmss}-{3:yyyyMMddHHmmss}", address, fileName, begin, end);
                urls[url] = new Url { Record = record, Begin = begin, End = end };
                pstUrlInfo.szURL = Bytes(url, 512);
                pstUrlInfo.stVodSeverIP = new VOD_SEVER_IPADDR_S
                {
                    szServerIp = Bytes(address, 64),
                    usServerPort = (ushort)StandInPlatform.Port("uni"),
                    acReserved = new byte[2]
                };
                pstUrlInfo.szDecoderTag = Bytes("standin-ts", 64);
                return 0;
            }
        }

        public static uint IMOS_OpenVodStream(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, byte[] szURL, byte[] szServerIp, ushort usServerPort, uint ulProtl)
        {
            // ulProtl is not used in this stub; opening a part only sets the window's playback
            // clock to the part's span and drops any live camera, with no stream fetched from the
            // server.
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                Url url;
                if (!channel.Held) return ERR_STATE;
                if (!IsPlatformServer(szServerIp, usServerPort)) return ERR_SERVER_ADDRESS;
                if (!urls.TryGetValue(Text(szURL), out url)) return ERR_RECORD;
                channel.Live = null;
                channel.Vod = new Vod { Begin = url.Begin, End = url.End };
                return 0;
            });
        }

        /// <summary>Keeps the decode callback of the window, which the decoder calls while the playback plays.</summary>
        public static uint IMOS_SetDecodeVideoDataCB(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, IntPtr pfnDecodeVideoDataCBFun, bool bContinue, uint lUserParam)
        {
            var user = pstUserLoginIDInfo;
            return WithChannel(ref pstUserLoginIDInfo, pcChannelCode, channel =>
            {
                channel.DecodeCallback = pfnDecodeVideoDataCBFun;
                channel.DecodeUser = user;
                channel.DecodeParam = lUserParam;
                return 0;
            });
        }

        /// <summary>Calls each playing playback's decode callback, through its function pointer, with a blank CIF picture (no data).</summary>
        private static void Decode()
        {
            lock (StandInPlatform.Sync)
            {
                foreach (var channel in sessions.Values.Where(s => s.Channels != null).SelectMany(s => s.Channels))
                {
                    if (channel.DecodeCallback == IntPtr.Zero || channel.Vod == null || !channel.Vod.Started || channel.Vod.Paused) continue;
                    var user = channel.DecodeUser;
                    var callback = (StreamCallbackPf)Marshal.GetDelegateForFunctionPointer(channel.DecodeCallback, typeof(StreamCallbackPf));
                    // The picture carries only a 352×288 size and a render time, without the pixel
                    // data of the SDK's decoded frames: dlRenderTime is milliseconds played since
                    // the part's begin, e.g. 2.5 s played gives 25000000 ticks / 10000 = 2500.
                    var picture = new XP_PICTURE_DATA_S { ulWidth = 352, ulHeight = 288, dlRenderTime = (channel.Vod.Played() - channel.Vod.Begin).Ticks / 10000 };
                    callback(ref user, Bytes(channel.Code, 48), picture, (int)channel.DecodeParam, 0);
                }
            }
        }

        public static uint IMOS_StartPlay(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode)
        {
            return WithVod(ref pstUserLoginIDInfo, pcChannelCode, vod =>
            {
                vod.Started = true;
                vod.Paused = false;
                vod.AnchorPlayed = vod.Begin;
                vod.Anchor = DateTime.Now;
                return 0;
            });
        }

        /// <summary>Pauses or resumes the playback's clock.</summary>
        private static uint SetPaused(ref USER_LOGIN_ID_INFO_S id, byte[] code, bool pause)
        {
            return WithVod(ref id, code, vod =>
            {
                if (!vod.Started) return ERR_STATE;
                vod.Rebase();
                vod.Paused = pause;
                return 0;
            });
        }

        public static uint IMOS_PausePlay(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode)
        {
            return SetPaused(ref pstUserLoginIDInfo, pcChannelCode, true);
        }

        public static uint IMOS_ResumePlay(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode)
        {
            return SetPaused(ref pstUserLoginIDInfo, pcChannelCode, false);
        }

        /// <summary>Sets the speed, <paramref name="ulPlaySpeed"/> being an XP_PLAY_STATUS_E.</summary>
        public static uint IMOS_SetPlaySpeed(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, uint ulPlaySpeed)
        {
            return WithVod(ref pstUserLoginIDInfo, pcChannelCode, vod =>
            {
                if (!vod.Started) return ERR_STATE;
                if (ulPlaySpeed >= Speeds.Length) return ERR_PARAM;
                vod.Rebase();
                vod.Speed = Speeds[ulPlaySpeed];
                return 0;
            });
        }

        /// <summary>Writes the played time ("yyyy-MM-dd HH:mm:ss", NUL-terminated) to <paramref name="pcPlayTime"/>.</summary>
        public static uint IMOS_GetPlayedTime(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcChannelCode, IntPtr pcPlayTime)
        {
            return WithVod(ref pstUserLoginIDInfo, pcChannelCode, vod =>
            {
                WriteAnsi(pcPlayTime, vod.Played().ToString("yyyy-MM-dd HH:mm:ss"));
                return 0;
            });
        }
        #endregion

        #region download
        /// <summary>Opens a download of the URL's part to <c>&lt;szFileName&gt;.ts</c>; its code is written to <paramref name="pcDownID"/>.</summary>
        public static uint IMOS_OpenDownload(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] szURL, byte[] szServerIp, ushort usServerPort, XP_PROTOCOL_E ulProtl, XP_DOWN_MEDIA_SPEED_E ulDownMediaSpeed, byte[] szFileName, XP_MEDIA_FILE_FORMAT_E ulFileFormat, byte[] pcDownID)
        {
            lock (StandInPlatform.Sync)
            {
                var session = FindSession(ref pstUserLoginIDInfo);
                if (session == null) return ERR_SESSION;
                if (!IsPlatformServer(szServerIp, usServerPort)) return ERR_SERVER_ADDRESS;
                Url url;
                if (!urls.TryGetValue(Text(szURL), out url)) return ERR_RECORD;
                // ulProtl and ulDownMediaSpeed are not used in this stub: the file name gets ".ts"
                // for XP_MEDIA_FILE_TS and ".flv" for any other format, and the pace is fixed by
                // IMOS_StartDownload.
                var id = "D" + (++counter).ToString("D6");
                downloads[id] = new Download
                {
                    Owner = session,
                    Url = url,
                    File = Text(szFileName) + (ulFileFormat == XP_MEDIA_FILE_FORMAT_E.XP_MEDIA_FILE_TS ? ".ts" : ".flv"),
                    Reached = url.Begin
                };
                Array.Copy(Bytes(id, 48), pcDownID, Math.Min(48, pcDownID.Length));
                return 0;
            }
        }

        private static Download FindDownload(ref USER_LOGIN_ID_INFO_S id, string code)
        {
            Download download;
            var session = FindSession(ref id);
            return session != null && downloads.TryGetValue(code.Split('\0')[0], out download) && download.Owner == session ? download : null;
        }

        public static uint IMOS_SetDecoderTag(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcDownID, byte[] szDecoderTag)
        {
            lock (StandInPlatform.Sync)
            {
                var download = FindDownload(ref pstUserLoginIDInfo, Text(pcDownID));
                if (download == null) return ERR_DOWNLOAD;
                download.DecoderTag = Text(szDecoderTag);
                return 0;
            }
        }

        /// <summary>Writes the part in ten steps in the background; IMOS_GetDownloadTime tells how far it has got.</summary>
        public static uint IMOS_StartDownload(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, byte[] pcDownID)
        {
            lock (StandInPlatform.Sync)
            {
                var download = FindDownload(ref pstUserLoginIDInfo, Text(pcDownID));
                if (download == null) return ERR_DOWNLOAD;
                if (download.Started) return ERR_STATE;
                var url = download.Url;
                try
                {
                    // The file holds the part's share of the recording's Size in empty TS packets,
                    // not its video: a 600 s record of 90000000 bytes cut to 120 s gives 90000000
                    // × 120 / 600 = 18000000 bytes, written in ten steps of 150 ms, each moving
                    // Reached on by a tenth of the part.
                    StandInPlatform.WriteMedia(download.File, StandInPlatform.PartSize(url.Record, url.Begin, url.End), 150, step =>
                    {
                        lock (StandInPlatform.Sync)
                        {
                            download.Reached = url.Begin.AddSeconds((url.End - url.Begin).TotalSeconds * step / 10);
                            download.Done = step == 10;
                        }
                    });
                }
                catch (Exception)
                {
                    return ERR_FILE;
                }
                download.Started = true;
                return 0;
            }
        }

        /// <summary>
        /// Writes the media time the download has reached ("yyyy-MM-dd HH:mm:ss") into <paramref name="pcTime"/>;
        /// once the end has been reported, answers ERR_DOWNLOAD_FINISHED.
        /// </summary>
        public static uint IMOS_GetDownloadTime(ref USER_LOGIN_ID_INFO_S pstUserLoginIDInfo, string pcDownID, byte[] pcTime)
        {
            lock (StandInPlatform.Sync)
            {
                var download = FindDownload(ref pstUserLoginIDInfo, pcDownID);
                if (download == null || !download.Started) return ERR_DOWNLOAD;
                if (download.Reported) return ERR_DOWNLOAD_FINISHED;
                download.Reported = download.Done;
                var time = Bytes(download.Reached.ToString("yyyy-MM-dd HH:mm:ss"), pcTime.Length);
                Array.Copy(time, pcTime, time.Length);
                return 0;
            }
        }
        #endregion
    }
}
