/*
 * Carries the inputs for a recipient-role-updated context, which has no conversation fields, only
 * instance id, documents, recipients and the acting account.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Model;

public class SignRecipientRoleUpdatedEventContextualData
{
    public string InstanceId { get; set; }
    public IEnumerable<Document.Model.Document> Documents { get; set; }
    public IEnumerable<RecipientViewModel> Recipients { get; set; }
    public IAccount Account { get; set; }
}
