using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum IMOS_STREAM_RELATION_SET_E
    {
        IMOS_SR_MPEG4_MPEG4 = 0,   /**<三个码流都可选择MPEG4   */
        IMOS_SR_H264_SHARE = 1,    /**<码流1可选择 H264  */
        IMOS_SR_MPEG2_MPEG4 = 2,    /**<码流1可选择 MPEG2  */
        IMOS_SR_H264_MJPEG = 3,    /**<码流1可选择 H264；码流2可选择MPEG4；码流3可选择MJPEG   */
        IMOS_SR_MPEG4_SHARE = 4,    /**<码流1可选择 MPEG4 */
        IMOS_SR_MPEG2_SHARE = 5,    /**<码流1可选择 MPEG2 */
        /// <summary>
        /// Values 6, 7 and 10 are skipped. Values sent to native code must stay as they are, not be
        /// made consecutive.
        /// </summary>
        IMOS_SR_STREAM_MPEG4_8D1 = 8,    /**<码流1可选择 MPEG4 8D1    */
        IMOS_SR_MPEG2_MPEG2 = 9,    /**<3个码流都可选择 MPEG2 */
        IMOS_SR_H264_H264 = 11,   /**<码流1 码流2都可选择 H264 */

        /// <summary>
        /// BUTT (12) marks the end of the range, not a usable relation set.
        /// </summary>
        IMOS_SR_BUTT = 12       		/**<无效  */
    }
}
