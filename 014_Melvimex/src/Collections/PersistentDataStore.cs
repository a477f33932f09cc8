/*
 * Reads, writes and removes named string properties per message in persistent data, keyed by the
 * string form of the message id. Every operation returns early with a warning when the id is null.
 * Each also catches any exception from the underlying store, so such exceptions do not reach
 * callers. A failed read logs at information level and yields null, while failed writes and
 * removals log an error.
 */
namespace Melvimex.Collections
{
    using System;

    using Microsoft.Extensions.Logging;

    using Melvimex.Accounts;
    using Melvimex.Extensions;
    using Melvimex.Messages;

    internal class PersistentDataStore : IPersistentDataStore
    {
        private readonly IPersistentData _persistentData;
        private readonly ILogger<PersistentDataStore> _logger;

        public PersistentDataStore(IPersistentData persistentData, ILogger<PersistentDataStore> logger)
        {
            _persistentData = persistentData;
            _logger = logger;
        }

        public string GetPropertyValue(MelvimexMessageId melvimexMessageId, string propertyName)
        {
            // Stays null if the read throws.
            string result = null;
            if (melvimexMessageId is null)
            {
                _logger.LogWarning($@"Could not get '{propertyName}' for an empty melvimexMessageId in persistent data.");
                return null;
            }

            try
            {
                // The key is melvimexMessageId.ToString(), so ids with the same string form share
                // entries.
                result = _persistentData.Get(melvimexMessageId.ToString(), propertyName);
                _logger.LogDebug($@"Retrieved '{propertyName}' from persisted data for melvimexMessageId {melvimexMessageId}.");
            }
            catch (Exception exception)
            {
                _logger.LogInformation(exception, $@"Getting property '{propertyName}' failed.");
            }

            return result;
        }

        public void SetPropertyValue(MelvimexMessageId melvimexMessageId, string propertyName, string propertyValue)
        {
            if (melvimexMessageId is null)
            {
                _logger.LogWarning($@"Could not save '{propertyName}' for an empty melvimexMessageId in persistent data.");
                return;
            }

            try
            {
                _persistentData.Set(melvimexMessageId.ToString(), propertyName, propertyValue);
                _logger.LogDebug($@"Saved '{propertyName}' for message with id {melvimexMessageId} in persistent data.");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception);
            }
        }

        public void RemoveProperty(MelvimexMessageId melvimexMessageId, string propertyName)
        {
            if (melvimexMessageId is null)
            {
                _logger.LogWarning($@"Could not remove '{propertyName}' for an empty melvimexMessageId in persistent data.");
                return;
            }

            try
            {
                _persistentData.Remove(melvimexMessageId.ToString(), propertyName);
                _logger.LogDebug($@"Removed '{propertyName}' for message with id {melvimexMessageId} in persistent data.");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception);
            }
        }
    }
}
