/*
 * Preset record pairing a numeric value with a fixed 384-byte inline description buffer for native
 * interop.
 */
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PRESET_INFO_S
    {
        public uint ulPresetValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] szPresetDesc;
    }
}
