using System.Drawing;

namespace Melvimex.OfficePlugin.Properties
{
    /// <summary>
    /// The add-in's ribbon images. The image files are missing, so each one is a blank, transparent
    /// placeholder of the small ribbon size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap icn_feedback_s => Blank();
        internal static Bitmap icn_logo_s => Blank();
        internal static Bitmap icn_manage_accounts_s => Blank();
        internal static Bitmap icn_melvimex_addressbook_s => Blank();
        internal static Bitmap icn_melvimex_attachements_s => Blank();
        internal static Bitmap icn_melvimex_help_s => Blank();
        internal static Bitmap icn_melvimex_outdated_s => Blank();
        internal static Bitmap icn_melvimex_sign_s => Blank();
        internal static Bitmap icn_melvimex_start_s => Blank();
        internal static Bitmap icn_melvimex_update_s => Blank();
        internal static Bitmap icn_melvimex_updated_s => Blank();
        internal static Bitmap icn_settings_s => Blank();
        internal static Bitmap icn_signin_s => Blank();
        internal static Bitmap icn_signout_s => Blank();

        private static Bitmap Blank() => new Bitmap(16, 16);
    }
}
