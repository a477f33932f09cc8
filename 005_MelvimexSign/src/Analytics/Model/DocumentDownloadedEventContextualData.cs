/*
 * Carries the inputs for a document-downloaded context: document view models whose Document is
 * unwrapped, and the recipients of the downloaded document.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Model;

public class DocumentDownloadedEventContextualData
{
    public string InstanceId { get; set; }
    public IEnumerable<DocumentViewModel> Documents { get; set; }
    public IEnumerable<RecipientViewModel> Recipients { get; set; }
    public string ConversationId { get; set; }
    public string BccOfConversationUuid { get; set; }
    public IAccount Account { get; set; }
}
