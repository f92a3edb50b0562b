namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// NAT类型
    /// </summary>
    public enum NAT_CONFIG_E
    {
        NAT_SELF_ADAPTION = 0x0, /*自适应*/
        NAT_NO = 0x1, /*不使用NAT*/
        NAT_INNER_CLIENT = 0x2, /*服务器出外网，点在内网*/
        NAT_OUT_CLIENT = 0x3, /*点出外网，服务器在内网*/
        /// <summary>
        /// Last member, value 4; every value here is explicit, so inserting members cannot renumber
        /// them.
        /// </summary>
        NAT_DIFF_DOMAIN_CLIENT = 0x4
    };
}
