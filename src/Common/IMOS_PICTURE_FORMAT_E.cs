using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum IMOS_PICTURE_FORMAT_E
    {
        IMOS_PF_PAL = 0, /** < PAL制式 */
        IMOS_PF_NTSC = 1, /** < NTSC制式 */
        IMOS_PF_720P24HZ = 2,/** < 720p 24Hz制式 */
        IMOS_PF_720P25HZ = 3,/** < 720p 25Hz制式 */
        IMOS_PF_720P30HZ = 4,/** < 720p 30Hz制式 */
        IMOS_PF_720P50HZ = 5,/** < 720p 50Hz制式 */
        IMOS_PF_720P60HZ = 6,/** < 720p 60Hz制式 */
        IMOS_PF_1080I48HZ = 7,/** < 1080i 48Hz制式 */
        IMOS_PF_1080I50HZ = 8,/** < 1080i 50Hz制式 */
        IMOS_PF_1080I60HZ = 9,/** < 1080i 60Hz制式 */
        IMOS_PF_1080P24HZ = 10,/** < 1080p 24Hz制式 */
        IMOS_PF_1080P25HZ = 11,/** < 1080p 25Hz制式 */
        IMOS_PF_1080P30HZ = 12,/** < 1080p 30Hz制式 */
        IMOS_PF_1080P50HZ = 13,/** < 1080p 50Hz制式 */
        IMOS_PF_1080P60HZ = 14,/** < 1080p 60Hz制式 */
        /// <summary>
        /// AUTO is 15 and is not a specific format.
        /// </summary>
        IMOS_PF_AUTO = 15,/** < 自动 */

        /// <summary>
        /// INVALID has no explicit value and takes 16, one past AUTO. Inserting a member before it
        /// shifts its value.
        /// </summary>
        IMOS_PF_INVALID
    }
}
