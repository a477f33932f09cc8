/*
 * Obsolete instance wrapper that forwards Encrypt and GetKey to the static SecureDataEncryptor for
 * consumers of ISecureDataEncryptorFacade. It offers no decryption.
 */
using System;
using Melvimex.Legacy;

namespace Melvimex.Core.Security.Service;

[Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
internal class SecureDataEncryptorFacade : ISecureDataEncryptorFacade
{
    public string Encrypt(string key, string data)
    {
        return SecureDataEncryptor.Encrypt(key, data);
    }

    public string GetKey(string keyOwner, string keyName)
    {
        return SecureDataEncryptor.GetKey(keyOwner, keyName);
    }
}
