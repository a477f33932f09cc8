/*
 * Contract for a recipient set that reports confidentiality flags and moves its settings to and
 * from MelvimexRecipientsModulePreferences.
 */
using System.Collections.Generic;
using Melvimex.Preferences;

namespace Melvimex.Recipients;

public interface IMelvimexRecipients
{
    /// <summary>
    /// Marked obsolete without the error flag, so any call compiles with a warning.
    /// </summary>
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    IReadOnlyList<IMelvimexRecipient> GetRecipients();

    bool AnyDomainIsConfidential { get; }

    bool AllRecipientsAreConfidential { get; }

    bool ConsiderAsHighlyConfidential { get; }

    void ApplyPreferences(MelvimexRecipientsModulePreferences preferences);

    void FillPreferences(MelvimexRecipientsModulePreferences preferences);
}
