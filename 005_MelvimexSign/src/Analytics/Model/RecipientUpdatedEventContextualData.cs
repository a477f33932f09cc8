/*
 * Carries the inputs for a recipient-updated context; the logger sets BccOfConversationUuid to
 * null and passes the previous recipient list as Recipients.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Model;

public class RecipientUpdatedEventContextualData
{
    public string InstanceId { get; set; }
    public IEnumerable<Document.Model.Document> Documents { get; set; }
    public IEnumerable<RecipientViewModel> Recipients { get; set; }
    public string BccOfConversationUuid { get; set; }
    public IAccount Account { get; set; }
}
