namespace Melvimex.Synctool.App
{
    /// <summary>
    /// The pages of the "SettingDetails" region, under the names they are registered for navigation
    /// (and that help pages give as their View). SourceViews are the pages of one source: they are
    /// navigated to with the source as the "source" parameter.
    /// </summary>
    static class ViewNames
    {
        public static readonly string[] SourceViews =
        {
            "ExcelFileSelection",
            "ExchangeConnection",
            "ExchangeFilter",
            "ExchangeGroups",
            "ExchangeUsers",
            "LDAPConnection",
            "LDAPFilter",
            "LDAPGroups",
            "LDAPUsers",
            "OrganizationalUnits",
            "RandomSettings",
            "Source",
            "SourceDataPreview",
            "SourceMerge",
        };

        public static readonly string[] All = SourceViews.Concat(new[]
        {
            "DomainFilter",
            "Emailreporting",
            "Eventlogging",
            "NetworkProxy",
            "PreviewChanges",
            "PreviewUpdates",
            "ProfileDetails",
            "RecentEvents",
            "RecentLogs",
            "ReviewUpdates",
            "Sources",
            "SourcesPreview",
            "SyncActions",
            "SyncMapping",
            "Synchronize",
            "TargetConnection",
            "TargetDataPreview",
            "TargetFilter",
        }).ToArray();
    }
}
