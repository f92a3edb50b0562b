/*
 * Holds a rectangle as four unsigned 32-bit edges in left, top, right, bottom order, 16 bytes with
 * no padding, so coordinates cannot be negative.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CRect
    {
        /// UINT->unsigned int
        public uint left;

        /// UINT->unsigned int
        public uint top;

        /// UINT->unsigned int
        public uint right;

        /// UINT->unsigned int
        public uint bottom;
    }
}
