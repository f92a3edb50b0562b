/*
 * Combines an embedded USER_LOGIN_ID_INFO_S with an organization code, domain name and domain
 * type. The three fields after the nested struct add 48 + 64 + 4 = 116 bytes.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace LanraBex.GG.PlayerControl
{
    [Serializable, ComVisible(true), StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct LOGIN_INFO_S
    {
        public USER_LOGIN_ID_INFO_S stUserLoginIDInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] szOrgCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] szDomainName;
        public UInt32 ulDomainType;
    }
}
