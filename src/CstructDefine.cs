/*
 * Defines structures that carry recording URL requests, recording file records, paging replies and
 * device resource items across P/Invoke. Each byte array is marked ByValArray with a fixed
 * SizeConst, so it is laid out inline at exactly that length. A default struct leaves these array
 * fields null, so each struct has a GetInstance factory that allocates them at the matching
 * lengths. Obtain instances through GetInstance before passing them to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    #region 录像结构定义
    /// <summary>
    /// 申请目标地址结构体
    /// </summary>
    public struct GET_URL_INFO_S
    {
        /// <summary>
        /// Keep every SizeConst equal to the length allocated in GetInstance so the managed array
        /// and the native field agree.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray,SizeConst=48)]
        public byte[] szCamCode;            //通道编码，可以从摄像机节点查询返回结果中得到， 48字节
        [MarshalAs(UnmanagedType.ByValArray,SizeConst=64)]
        public byte[] szFileName;           //文件名称，从RecFileListQuery查询接口获得的录像文件中的szFileName，可填0长度字符串  64字节
        public TIME_SLICE_S stRecTimeSlice;       //录像文件查询的录像时间片 < 需要根据查询结果得到开始时间和结束时间,其数据类型为  TIME_SLICE_S > 32字节
        [MarshalAs(UnmanagedType.ByValArray,SizeConst=64)]
        public byte[] szClientIp;           //录像访问者ip,可填0  64字节
/// <summary>
/// Returns a request with all arrays zero-filled; callers copy the camera code and other text into
/// these buffers rather than replacing them with arrays of another length.
/// </summary>
public static GET_URL_INFO_S GetInstance()
{
	GET_URL_INFO_S stTmp = new GET_URL_INFO_S();
	// The nested time slice needs its own factory, because its arrays would otherwise stay null.
	stTmp.stRecTimeSlice = TIME_SLICE_S.GetInstance();
	stTmp.szCamCode = new byte[48];
	stTmp.szClientIp = new byte[64];
	stTmp.szFileName = new byte[64];

	return stTmp;
}
    }

    /// <summary>
    /// 录像文件，至少24个小时，不能断开
    /// </summary>
    public struct UNITED_REC_FILE_INFO_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szFileName;		//录像文件名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szStartTime;	    //录像起始时间
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szEndTime;		//录像结束时间
        public uint ulSize;				//录像文件大小
        public UInt32 ulDomainLevel;    //PU_DOMAIN_LEVEL
        [MarshalAs(UnmanagedType.ByValArray,SizeConst=384)]
        public byte[] szSpec;		//本平台内部扩展字段，用于录像下载时外域平台信息透传
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] szReserved;  // 保留位
/// <summary>
/// Allocates each array at its declared SizeConst; the explicit zeroing of ulSize and ulDomainLevel
/// only restates the default.
/// </summary>
public static UNITED_REC_FILE_INFO_S GetInstance()
{
	UNITED_REC_FILE_INFO_S stTmp = new UNITED_REC_FILE_INFO_S();	
	stTmp.szFileName = new byte[256];
	stTmp.szStartTime = new byte[32];
	stTmp.szEndTime = new byte[32];
	stTmp.ulSize = 0;
	stTmp.ulDomainLevel = 0;
	stTmp.szSpec = new byte[384];
	stTmp.szReserved = new byte[128];
	
	return stTmp;
}
    }

    /// <summary>
    /// 录像服务器查询录像文件下一批数据接口【版本2】录像服务器响应反馈信息
    /// </summary>
    public struct REC_RSP_ROW_INFO_S
    {
        public uint ulRowNum;           //返回的行数and实际个数<ulRowNum>; 当且仅当4时一定有下一页
        public uint bHasMoreRow;        //是否还有下一行结果可查询
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szEndTime;        //最后一条查询结果中的录像文件结束时间，作为下次再查时的querytime，如果没有返回结果则填入上次查询时传入的querytime
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szReserve;        //预留字段
public static REC_RSP_ROW_INFO_S GetInstance()
{
	// Starts with zero rows and a zero more-rows flag, so an untouched reply reads as empty.
	REC_RSP_ROW_INFO_S stTmp = new REC_RSP_ROW_INFO_S();	
	stTmp.ulRowNum = 0;
	stTmp.bHasMoreRow = 0;
	stTmp.szEndTime = new byte[32];
	stTmp.szReserve = new byte[32];

	return stTmp;
}
    }
    #endregion


    #region 设备资源信息列表结构定义

    /// <summary>
    /// 设备资源信息项
    /// </summary>
    public struct RES_ITEM_V2_S
    {
        public ORG_RES_QUERY_ITEM_S stResItemV1;    //V1版本的设备信息项
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szOrgName;			        //设备所属组织名称
        public UInt32 ulResAttribute;               //资源属性位图
        public UInt32 ulDevEncodeSet;               //编码中心标识
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 184)]
        public byte[] szReserve;			        //预留字段
/// <summary>
/// Wraps a supplied V1 item, leaving the V2-only numeric fields zero and allocating its two arrays
/// at 64 and 184 bytes.
/// </summary>
public static RES_ITEM_V2_S GetInstance(ORG_RES_QUERY_ITEM_S stRes)
{
	RES_ITEM_V2_S stTmp = new RES_ITEM_V2_S();	
	stTmp.stResItemV1 = stRes;
	stTmp.szOrgName = new byte[64];
	stTmp.szReserve = new byte[184];
	stTmp.ulDevEncodeSet = 0;
	stTmp.ulResAttribute = 0;

	return stTmp;
}
    }
    #endregion

}
