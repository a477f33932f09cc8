namespace Melvimex.Legacy
{
    /// <summary>
    /// Interface that defines <see cref="Melvimex.Core.SecureDataEncryptor"/> functionality
    /// </summary>
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface ISecureDataEncryptorFacade
    {
        /// <summary>
        /// Takes key material and data as strings and returns a string.
        /// </summary>
        string Encrypt(string key, string data);

        string GetKey(string keyOwner, string keyName);
    }
}
