/*
 * Legacy lookup of a string resource by key, optionally for a named culture.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IResourceProviderFacade
    {
        string GetString(string key, bool showLabelWhenNull = true, string cultureName = "");
    }
}
