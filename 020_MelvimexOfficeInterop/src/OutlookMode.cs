namespace Melvimex.Office.Interop
{
    /// <summary>
    /// How Outlook runs: with explorer windows (Normal) or without any (Headless, e.g. a mail
    /// opened from another program).
    /// </summary>
    public enum OutlookMode
    {
        Unknown,
        Normal,
        Headless
    }
}
