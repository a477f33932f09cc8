/*
 * Manages a draft's recipients through a read-only Recipients list, the required addresses, lookup
 * by email, add and remove, and moves to BCC. ToModel converts them into API Recipient models. The
 * interface extends IMelvimexRecipients alongside the shared property-change interfaces.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Models;
using Melvimex.Mail;
using Melvimex.Recipients;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexMessageRecipients : IMelvimexRecipients, IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    bool AllRecipientDataLoaded { get; }
    bool OnlyRequired { get; set; }
    IReadOnlyList<IMelvimexRecipient> Recipients { get; }
    List<string> RequiredRecipients { get; }

    /// <summary>
    /// updateWithSecureEmailData has no default and must be given. type falls back to
    /// default(RecipientType) when omitted.
    /// </summary>
    void AddRecipient(Mail.EmailAddress emailAdress, bool updateWithSecureEmailData, bool skipUpdate = false, RecipientType type = default);
    void Clear();
    IMelvimexRecipient Find(string email);
    bool RecipientsInBCC();
    Task RemoveRecipientAsync(IMelvimexRecipient recipient);
    Task RemoveRecipientAsync(EmailAddress email);
    void SetParticipants(IEnumerable<ConversationParticipant> participants);
    IEnumerable<EmailAddress> SetRecipients(IEnumerable<MelvimexAddresseeBase> addresses);
    ICollection<Recipient> ToModel();
    void MoveRecpientsToBCC();
  }
}
