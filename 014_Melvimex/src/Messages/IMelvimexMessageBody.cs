using Melvimex.Mail;
using Melvimex.Preferences;

namespace Melvimex.Messages;

/// <summary>
/// Body of a message; preferences move between it and MelvimexBodiesModulePreferences in both
/// directions.
/// </summary>
public interface IMelvimexMessageBody
{
    string BodyText { get; set; }

    /// <summary>
    /// Kept apart from BodyText, so validation can check a text other than the one sent.
    /// </summary>
    string BodyTextForValidation { get; set; }

    BodyType BodyType { get; set; }

    bool BodyHasBeenSet { get; }

    string ContentType { get; }
    
    string OriginalSubject { get; set; }

    string OriginalRecipients { get; set; }

    bool ForwardCurrentOnly { get; set; }

    bool ForwardLatestOnly { get; set; }

    void ApplyPreferences(MelvimexBodiesModulePreferences preferences);

    void FillPreferences(MelvimexBodiesModulePreferences preferences);

    void Validate();
}
