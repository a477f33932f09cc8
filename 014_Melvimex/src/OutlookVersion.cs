namespace Melvimex
{
    /// <summary>
    /// NotOutlook is member 0, so an unassigned OutlookVersion field reads as NotOutlook. Inserting
    /// a member shifts the numbers of all later members.
    /// </summary>
    public enum OutlookVersion
    {
        /// <summary>
        /// Used to identify a non outlook hoster
        /// </summary>
        NotOutlook,

        /// <summary>
        /// Used to identify the 2013 version of outlook
        /// </summary>
        Outlook_2013,

        /// <summary>
        /// Used to identify the 2016 version of outlook
        /// </summary>
        Outlook_2016,

        /// <summary>
        /// Used to identify the 2019 version of outlook
        /// </summary>
        Outlook_2019,

        /// <summary>
        /// Used to identify the 0365 version of outlook
        /// </summary>
        Outlook_0365
    }
}
