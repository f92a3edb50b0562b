/*
 * Describes one alarm record as a fixed 648-byte native block: four byte buffers, two 32-bit
 * codes, a 32-byte time buffer and a 384-byte description, placed back to back.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// Pack = 1 removes padding, so offsets simply add up; for example, ulAlarmType starts at 48 +
    /// 48 + 64 + 64 = 224. Each array must hold at least its SizeConst elements before it is
    /// marshaled.
    /// </summary>
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct AS_ALARMPUSH_UI_S
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] byAlarmEventCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] byAlarmSrcCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] byAlarmSrcName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] byActiveName;
        public UInt32 ulAlarmType;
        public UInt32 ulAlarmLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] byAlarmTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public Byte[] byAlarmDesc;
    }
}
