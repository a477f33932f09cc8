/*
 * Carries the inputs for a document-updated context; the logger fills only instance id, account
 * and the documents other than the updated one.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Analytics.Model;

public class DocumentUpdatedEventContextualData
{
    public string InstanceId { get; set; }
    public IEnumerable<Document.Model.Document> Documents { get; set; }
    public string ConversationId { get; set; }
    public string BccOfConversationUuid { get; set; }
    public IAccount Account { get; set; }
}
