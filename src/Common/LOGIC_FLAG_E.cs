/*
 * Lists comparison, pattern, ordering and set operators. The codes are sparse, jumping from 8 to
 * 13 and then to 99, with 100 as the upper bound.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum LOGIC_FLAG_E
    {
        EQUAL_FLAG = 0,
        GREAT_FLAG = 1,
        LITTLE_FLAG = 2,
        GEQUAL_FLAG = 3,
        LEQUAL_FLAG = 4,
        LIKE_FLAG = 5,
        ASCEND_FLAG = 6,
        DESCEND_FLAG = 7,
        NEQUAL_FLAG = 8,
        NLIKE_FLAG = 13,
        IN_FLAG = 99,
        LOGIC_FLAG_MAX = 100
    }
}
