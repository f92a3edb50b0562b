/*
 * Names stream preferences 0 through 7. IMOS_FAVORITE_STREAM_BUTT is one past the last valid
 * value, and IMOS_FAVORITE_STREAM_INVALID is a separate marker at 0xffff (65535).
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum IMOS_FAVORITE_STREAM_E
    {
        IMOS_FAVORITE_STREAM_ANY = 0,   /**< 任意码流  */
        IMOS_FAVORITE_STREAM_PRIMARY = 1,   /**<主码流  */
        IMOS_FAVORITE_STREAM_SECONDERY = 2,	 /**<从码流1  */
        IMOS_FAVORITE_STREAM_THIRD = 3,	 /**<从码流2  */
        IMOS_FAVORITE_STREAM_FOURTH = 4,	 /**<从码流3  */
        IMOS_FAVORITE_STREAM_FIFTH = 5, 	 /**<从码流4  */
        IMOS_FAVORITE_STREAM_BI_AUDIO = 6,	 /**<双向音频  */
        IMOS_FAVORITE_STREAM_VOICE_BR = 7,	 /**<语音广播  */

        /// <summary>
        /// A bound check of value &lt; IMOS_FAVORITE_STREAM_BUTT rejects both 8 and 0xffff.
        /// </summary>
        IMOS_FAVORITE_STREAM_BUTT = 8,   /**< 无效 */
        IMOS_FAVORITE_STREAM_INVALID = 0xffff	  /**< 无效码流 */

    }
}
