/*
 * Validation contract whose two members are both marked obsolete, so any call to either compiles
 * with a warning.
 */
using System;
using Melvimex.Messages;
using Melvimex.Security;

namespace Melvimex.Validation;

public interface IMelvimexMessageValidation
{
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    DisposableAction<bool> NoValidating();

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    void ValidateEnvelopeIfNotValidated();
}
