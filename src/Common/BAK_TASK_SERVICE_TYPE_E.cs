/*
 * Names the two backup task service kinds. BAK_TASK_SERVICE_TYPE_MAX equals their count, so valid
 * values lie in 0..1.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true)]
    public enum BAK_TASK_SERVICE_TYPE_E
    {
        BAK_TASK_SERVICE_TYPE_GENERAL = 0,
        BAK_TASK_SERVICE_TYPE_CASE = 1,

        BAK_TASK_SERVICE_TYPE_MAX = 2
    }
}
