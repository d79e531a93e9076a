namespace PageLorString
{
    internal static class PageLor
    {
        /// <summary>
        /// Each property calls Get anew on every read; nothing is cached here.
        /// </summary>
        internal static string Driller_TableType_Both => ResourceStrings.Get();
        internal static string Driller_TableType_Left => ResourceStrings.Get();
        internal static string Driller_TableType_Right => ResourceStrings.Get();
        internal static string PageDataMergeTitleButIs_Format_Suffix => ResourceStrings.Get();
        internal static string PageDataMerge_IdentityTextEnabled => ResourceStrings.Get();
        internal static string PageDataMerge_IdentityTextDisabled => ResourceStrings.Get();
        internal static string PageDataMerge_IdentityTextEnabledComment => ResourceStrings.Get();
        internal static string PageDataMerge_IdentityTextDisabledComment => ResourceStrings.Get();
    }

#pragma warning disable CS8981 // the name is the one its callers use
    internal static class m_lor
#pragma warning restore CS8981
    {
        internal static string DataMergeConfirm_IdRemapAutoIncTitle => ResourceStrings.Get();
    }
}
