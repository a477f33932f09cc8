/*
 * Extends the Recipients interface of the same name with access-control data for one recipient.
 * That data covers the access code, phone and password, access-right setups, verifications and the
 * selected one, lock and removal flags, and validity checks. Through IMelvimexViolationBase it
 * also carries validation actions and a violation result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Melvimex.Common.Model.Contracts;
using Melvimex.Communication.Api.Models;
using Melvimex.Recipients;

namespace Melvimex.Internal.Models.Interfaces
{
  /// <summary>
  /// Extends the Melvimex.Recipients interface of the same name, so it uses the fully qualified name
  /// to avoid referring to itself.
  /// </summary>
  public interface IMelvimexRecipient : Melvimex.Recipients.IMelvimexRecipient, IMelvimexViolationBase
  {
    string AccessCode { get; set; }
    string AccessPhoneNumber { get; set; }
    bool AccessRightNotNone { get; }
    ICollection<AccessRightSetup> AccessRightSetup { get; }
    bool AutoFilledPhone { get; set; }
    bool CanAutoChange { get; set; }
    bool CanUseMelvimexAccessRight { get; }
    IMelvimexContact Contact { get; set; }
    string EffectiveAccessPassword { get; }
    bool IsLocked { get; set; }
    bool IsRemovable { get; set; }
    bool IsValidEmailAddress { get; }
    RecipientType RecipientType { get; set; }
    bool RequiresPassword { get; }
    bool RequiresPhonenumber { get; }
    EntityVerification SelectedVerification { get; }
    bool TriedAutoFilledPhone { get; set; }
    string UsersRegion { get; set; }
    bool ValidAccessCode { get; }
    /// <summary>
    /// Unlike the other validity flags this one is nullable. null is a third state besides valid
    /// and invalid, so comparing with true or with false both skip it.
    /// </summary>
    bool? ValidPhoneNumber { get; }
    bool ValidSecurity { get; }
    IList<EntityVerification> Verifications { get; }
    string VerificationsId { get; set; }
    bool IsEmailVerificationSelected { get; }
    string SelectedVerificationDescription { get; }

    void DoNotUseAccessRight();
    Task RemoveFromMessageAsync();
    void ReOpen(bool updateContact);
  }
}
