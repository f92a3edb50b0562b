using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// Values are grouped in blocks by device series: 0-12, 200-206, 500-503, 1000-1005,
    /// 10003-11003 and 12001-12002. Gaps between blocks are unassigned.
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum IMOS_DEVICE_TYPE_E
    {
        /* E1000 设备 */
        IMOS_DT_EC1001_HF = 0,	/** <  E1000系列 1路数字设备   */
        IMOS_DT_EC1002_HD = 1,	/** <  E1000系列 2路数字设备   */
        IMOS_DT_EC1004_HC = 2,	/** <  E1000系列 4路数字设备   */
        IMOS_DT_EC2004_HF = 3,	/** <  E1000系列 4路数字设备   */
        IMOS_DT_ER3304_HF = 4,  /** <  E1000系列 4路数字设备   */
        IMOS_DT_ER3308_HD = 5,  /** <  E1000系列 8路数字设备   */
        IMOS_DT_ER3316_HC = 6,  /** <  E1000系列 16路数字设备   */
        IMOS_DT_DC1001_FF = 7,	/** <  E1000系列 1路解码设备   */
        IMOS_DT_EC3016_HF = 8,	/** <  E1000系列 16路数字设备， 兼容网络接入 */
        IMOS_DT_ISC3100_ER = 9,	/** <  视频分析服务器 */
        IMOS_DT_EC1001_EF = 10,	/** <  E1001-EF单路嵌入式编码器 */
        IMOS_DT_EC3004_HF_ER = 11, /** <  E3004-HF-ER设备，不支持级联 */
        IMOS_DT_EC3008_HD_ER = 12, /** <  E3008-HD-ER设备，不支持级联 */

        /* VX500 设备 */
        IMOS_DT_EC2016_HC = 200,	/** <  VX500系列 16路模拟编码器 */
        IMOS_DT_EC2016_HC_8CH = 201,/** <  VX500系列 16路模拟编码器 8M流*/
        IMOS_DT_EC2016_HC_4CH = 202,/** <  VX500系列 16路模拟编码器 4M流*/
        IMOS_DT_EC1501_HF = 203,	/** <  VX500系列 1路模拟编码器*/
        IMOS_DT_EC1004_MF = 204,	/** <  HD系列 4路编码器 */
        IMOS_DT_ECR2216_HC = 205,	/** <  VX500系列16路编码器解码器(RecvX 2216) ， 兼容网络接入*/
        IMOS_DT_EC1304_HC = 206,	/** <  VX500系列 16路模拟编码器，不支持级联 */

        /* DVS2000 设备 */
        IMOS_DT_DC3016_FC = 500,	/** <  DVS2000系列 16路解码设备 */
        IMOS_DT_DC2016_FC = 501,	/** <  DVS2000系列 16路解码设备 */
        IMOS_DT_DC1016_MF = 502,	/** <  HD系列 16路解码设备 */
        IMOS_DT_DC2004_FF = 503,	/** <  DVS2000系列 4路解码设备 */

        /* 其他设备 */
        IMOS_DT_EC1001 = 1000,	/** <  普通编码器 */
        IMOS_DT_DC1001 = 1001,	/** <  普通解码器 */

        IMOS_DT_EC1101_HF = 1002,  /* EC1101-HF  */

        IMOS_DT_EC1102_HF = 1003,  /* EC1102-HF  */

        IMOS_DT_EC1801_HH = 1004,  /* EC1801-HH  */

        IMOS_DT_DC1801_FH = 1005,  /* DC1801-FH  */

        /* UniView 设备 */
        IMOS_DT_VR2004 = 10003,
        IMOS_DT_R1000 = 10203,	   /* flora显控终端 */
        IMOS_DT_VL2004 = 10503,

        IMOS_DT_VR1102 = 11003,

        /* HIS5200视频服务器和解码器。其属性信息为 HIS_VIXD */
        IMOS_DT_HIC5201 = 12001,	/** < HIS5201 视频服务器 */
        IMOS_DT_HIC5221 = 12002,	/** < HIS5221 视频解码器 */

        /// <summary>
        /// BUTT is one past the highest code, 12002. A value below BUTT is not proof of a named
        /// type, because the gaps are unassigned.
        /// </summary>
        IMOS_DT_BUTT = 12003
    }
}
