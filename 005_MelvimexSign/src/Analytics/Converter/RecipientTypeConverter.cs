using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Interop.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Converter;

/// <summary>
/// Gives back the mail recipient type a Sign recipient came from: signers are To recipients,
/// reviewers that may not sign are CC and reviewers that may sign are BCC (see RecipientViewModelFactory).
/// </summary>
public static class RecipientTypeConverter
{
    public static RecipientContext.ERecipientType ConvertToERecipientType(RecipientViewModel recipient)
    {
        if (recipient.Type == RecipientType.Signer)
        {
            return RecipientContext.ERecipientType.TO;
        }

        return recipient.CanSign ? RecipientContext.ERecipientType.BCC : RecipientContext.ERecipientType.CC;
    }

    public static OutlookRecipientType ConvertToOutlookRecipientType(RecipientViewModel recipient)
    {
        if (recipient.Type == RecipientType.Signer)
        {
            return OutlookRecipientType.To;
        }

        return recipient.CanSign ? OutlookRecipientType.Bcc : OutlookRecipientType.Cc;
    }
}
