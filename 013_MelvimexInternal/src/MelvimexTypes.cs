/*
 * Holds a localized string, looked up once through ResourceProvider when the class is first used.
 */
using Melvimex.Localization.Provider;

namespace Melvimex.Internal
{
   public static class MelvimexTypes
   {
      public static readonly string ReEnablePluginWebsiteLinkOutlook201316 =
         ResourceProvider.GetString("ReEnablePluginWebsiteLink201316", true, "");
   }
}
