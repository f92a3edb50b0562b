/*
 * Interop layouts for requesting playback or download URLs. UNITED_GET_URL_INFO_S carries the
 * camera code, file name, time slice, client IP and several numeric flags as fixed-size byte
 * buffers. TIME_SLICE_S holds the begin and end times as 32-byte buffers. Each GetInstance
 * allocates every array at its SizeConst length, since a plain new leaves the arrays null.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 20180814 回调录像回放、下载服务接口用到的相关结构体
    /// </summary>

    /// <summary>
    /// 20180814 回调录像回放相关接口和录像下载相关接口用到的结构体
    /// </summary>
    public struct UNITED_GET_URL_INFO_S //URL信息
    {
        /// <summary>
        /// 摄像头编码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szCamCode; 
        /// <summary>
        /// 文件名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szFileName; 
        /// <summary>
        /// 回放时间
        /// </summary>
        public TIME_SLICE_S stRecTimeSlice; 
        /// <summary>
        /// IP地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szClientIp; 
        public uint ulPlaybackAutofit;
        /// <summary>
        /// 域级别
        /// </summary>
        public uint ulDomainLevel; 
        /// <summary>
        /// 备份服务器
        /// </summary>
        public uint ulBakSrvType; 
        /// <summary>
        /// Same 48-byte width as szCamCode.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szCaseRecCode; 
        /// <summary>
        /// 保留
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 76)]
        public byte[] szReserve; 
        /// <summary>
        /// u 20180814 初始化回放服务实体
        /// </summary>
        /// <returns>返回回放服务实体</returns>
        public static UNITED_GET_URL_INFO_S GetInstance()
        {
            // Numeric fields stay 0, and the nested time slice is built through its own
            // GetInstance so its two buffers are allocated as well.
            return new UNITED_GET_URL_INFO_S()
            {
                szCamCode = new byte[48],
                szFileName = new byte[256],
                stRecTimeSlice = TIME_SLICE_S.GetInstance(),
                szClientIp = new byte[64],
                szCaseRecCode = new byte[48],
                szReserve = new byte[76]
            };
        }
    }
    /// <summary>
    /// 20180814 定义一个标准时间为UTC时间格式
    /// </summary>
    public struct TIME_SLICE_S //时间范围
    {
        /// <summary>
        /// 回放开始时间
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szBeginTime; 
        /// <summary>
        /// 回放结束时间
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szEndTime; 

        /// <summary>
        /// κ 20180814 初始化Struct TIME_SLICE_S实例
        /// </summary>
        /// <returns>返回了初始数据的实例对象</returns>
        public static TIME_SLICE_S GetInstance()
        {
            // Both 32-byte buffers start all zero, so any bytes after written time text remain
            // zero.
            return new TIME_SLICE_S()
            {
                szBeginTime = new byte[32],
                szEndTime = new byte[32]
            };
        }
    } 
}
