/*
 * Queries the Uniview platform for the cameras in the logged-in account's organization, one page
 * at a time, and turns each native record into a PlayerCameraInfo. GetCameraList reads the current
 * GG_UNI_VIEW login and calls IMOS_QueryResourceList repeatedly, using two unmanaged buffers for
 * every page. It then unmarshals each row, and GetString converts the fixed-size byte fields into
 * strings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 宇视SDK处理类
    /// </summary>
    internal class UniSdkManager
    {
        /// <summary>
        /// Rows requested per page; resList is sized for exactly this many items, so both uses must
        /// agree.
        /// </summary>
        private const uint PageRowNum = 30;

        /// <summary>
        /// 获取宇视平台(GG_UNI_VIEW 登录账号所属组织)的摄像头列表, 未登录时返回空列表
        /// </summary>
        /// <returns>摄像头列表</returns>
        public List<PlayerCameraInfo> GetCameraList()
        {
            var result = new List<PlayerCameraInfo>();
            var loginInfo = UniManage.GetCurrentLoginInfoWithUni(CameraCatetory.GG_UNI_VIEW);
            // A missing login or nonzero login error yields an empty list, not null.
            if (loginInfo == null || loginInfo.UniLoginErrorCode != 0)
            {
                return result;
            }

            var userLoginId = loginInfo.UniCurrentLoginInfo.stUserLoginIDInfo;
            var condition = new COMMON_QUERY_CONDITION_S { ulItemNum = 0, astQueryConditionList = new QUERY_CONDITION_ITEM_S[16] };
            var pageInfo = new QUERY_PAGE_INFO_S { ulPageRowNum = PageRowNum, bQueryCount = 1 };
            int itemSize = Marshal.SizeOf(typeof(ORG_RES_QUERY_ITEM_S));
            var rspPageInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RSP_PAGE_INFO_S)));
            var resList = Marshal.AllocHGlobal(itemSize * (int)PageRowNum);
            try
            {
                RSP_PAGE_INFO_S rspPage;
                do
                {
                    uint ret = UniViewSDK.IMOS_QueryResourceList(ref userLoginId, loginInfo.UniCurrentLoginInfo.szOrgCode, (uint)IMOS_TYPE_E.IMOS_TYPE_CAMERA,
                        ref condition, ref pageInfo, rspPageInfo, resList);
                    // On a failed call the loop stops, and cameras already collected are still
                    // returned.
                    if (ret != 0)
                    {
                        LogProvider.LogError("查询宇视摄像头列表失败! 错误代码: " + ret);
                        break;
                    }
                    rspPage = (RSP_PAGE_INFO_S)Marshal.PtrToStructure(rspPageInfo, typeof(RSP_PAGE_INFO_S));
                    for (int i = 0; i < rspPage.ulRowNum; i++)
                    {
                        // Rows lie back to back in resList, so row i starts itemSize * i bytes in.
                        var item = (ORG_RES_QUERY_ITEM_S)Marshal.PtrToStructure(resList + itemSize * i, typeof(ORG_RES_QUERY_ITEM_S));
                        result.Add(new PlayerCameraInfo
                        {
                            CameraCode = GetString(item.szResCode),
                            CameraName = GetString(item.szResName),
                            CameraType = (int)item.ulResSubType,
                            CameraStatus = item.ulResStatus == 1 ? 1 : 0
                        });
                    }
                    // Example: 65 cameras give pages starting at 0, 30 and 60, then 65 reaches the
                    // total and the loop ends. An empty page also ends it.
                    pageInfo.ulPageFirstRowNumber += rspPage.ulRowNum;
                } while (rspPage.ulRowNum > 0 && pageInfo.ulPageFirstRowNumber < rspPage.ulTotalRowNum);
            }
            finally
            {
                // Freed in finally, so the buffers are released even if a call throws.
                Marshal.FreeHGlobal(rspPageInfo);
                Marshal.FreeHGlobal(resList);
            }
            return result;
        }

        private static string GetString(byte[] bytes)
        {
            // Keeps only the text before the first NUL padding, decoded with the system default
            // code page.
            return Encoding.Default.GetString(bytes).Split('\0')[0];
        }
    }
}
