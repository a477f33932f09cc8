/*
 * Holds the legacy API connection settings as read from an old XML profile. The key can be stored
 * in three forms. The ApiKey getter resolves it from the first non-blank form, in this order:
 * ApiKeyEncrypted (recovered with SecureData and ApiKeyUUID), ApiKeyEncryptedV2, then
 * ApiKeyUnencrypted. The result is cached in _apiKey. Members whose value matches their
 * DefaultValue attribute are omitted by XmlSerializer when written.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0;

public class ApiSettings
{
    /// <summary>
    /// Cached plain key. Once non-null, the stored forms are no longer consulted.
    /// </summary>
    private string _apiKey;
    private string _apiKeyUUID;

    public static string DefaultMelvimexApiUrl { get; } = "https://app.example/api/";

    [DefaultValue(null)]
    [XmlIgnore]
    public string ApiKey
    {
        get
        {
            // A null cache means either nothing has been resolved yet or the last attempt produced
            // nothing, so each such read tries again.
            if (_apiKey is not null)
            {
                return _apiKey;
            }

            if (!string.IsNullOrWhiteSpace(ApiKeyEncrypted))
            {
                using (var secure = new SecureData(ApiKeyUUID))
                {
                    // If Recover fails, _apiKey stays null and the getter returns null.
                    if (!string.IsNullOrWhiteSpace(ApiKeyEncrypted) &&
                        secure.Recover(ApiKeyEncrypted))
                    {
                        _apiKey = secure.StringData;
                    }
                }
            }
            else if (!string.IsNullOrWhiteSpace(ApiKeyEncryptedV2))
            {
                _apiKey = EncryptionUtils.Decrypt(ApiKeyEncryptedV2);
            }
            else if (!string.IsNullOrWhiteSpace(ApiKeyUnencrypted))
            {
                _apiKey = ApiKeyUnencrypted;
            }

            return _apiKey;
        }

		// Setting the key also mirrors it into ApiKeyUnencrypted, with null mapped to an empty
		// string, so the plain form serializes alongside the cache.
		set
		{
			_apiKey = value;

            ApiKeyUnencrypted = !string.IsNullOrEmpty(_apiKey) ? _apiKey : string.Empty;
		}
	}
	[DefaultValue(null)]
    public string ApiKeyEncrypted
	{ get; set; }
	[DefaultValue(null)]
	public string ApiKeyEncryptedV2 { get; set; }
	[DefaultValue(null)]
	public string ApiKeyUnencrypted { get; set; }

	[DefaultValue(null)]
	public string ApiKeyUUID
	{
        // A blank identifier is replaced by a fresh GUID on first read and kept from then on.
        get
        {
            if (string.IsNullOrWhiteSpace(_apiKeyUUID))
            {
                _apiKeyUUID = Guid.NewGuid().ToString();
            }
            return _apiKeyUUID;
        }
        set
        {
            _apiKeyUUID = value;
        }
    }

    [DefaultValue(null)]
    public string ApiURI { get; set; } = DefaultMelvimexApiUrl;

    public bool ApplyFilter { get; set; }
    public bool AsPositiveFilter { get; set; } = true;
    public string FilterText { get; set; }
    public string FilterVariable { get; set; }
}
