/*
 * Moves a draft's settings between the draft and a JSON string. Saving gathers each module's state
 * into a new MelvimexPreferences and stores its JSON in the persistent data store under the
 * message id. Applying parses such a string and pushes each section back with validation and
 * property updating suspended, then validates the envelope once. Both public methods act only on
 * drafts, catch and log every exception, and report failure as false.
 */
namespace Melvimex.Preferences
{
	using Microsoft.Extensions.Logging;
	using System;
	using Melvimex.Collections;
	using Melvimex.Mail;
	using Melvimex.Messages;

	internal class PreferencesManager : IPreferencesManager
	{
		private readonly ILogger<PreferencesManager> _logger;
		private readonly IPersistentDataStore _persistentDataStore;

		public PreferencesManager(ILogger<PreferencesManager> logger,
											  IPersistentDataStore persistentDataStore)
		{
			_logger = logger;
			_persistentDataStore = persistentDataStore;
		}

		public bool ApplyPreferences(IMelvimexMessageBase melvimexMessage, string preferences)
		{
			Melvimex.Accounts.IAccount account = null;
			try
			{
				// The account is used only by the catch block's log call; if GetAccount itself
				// throws, the account is logged as null.
				if (melvimexMessage is IMelvimexDraftMessage melvimexDraftMessage)
				{
					account = melvimexDraftMessage.GetAccount();
					var melvimexPreferences = MelvimexPreferences.FromString(preferences);
					// Blank text makes FromString return null, so the result is false without
					// touching the message.
					return melvimexPreferences != null && ApplyPreferences(melvimexDraftMessage, melvimexPreferences);
				}
				else
				{
					_logger.LogError("Failed to apply preferences: melvimexMessage is not a draft message. MessageId: {MessageId}", melvimexMessage?.MelvimexMessageId);
					return false;
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, account, null);
				return false;
			}
		}

		/// <summary>
		/// Stores the draft's current preferences JSON under "MelvimexPreferences", keyed by the
		/// message id string. Non-drafts are skipped.
		/// </summary>
		public bool SavePreferencesAsUserPropertyOnPersistenData(IMelvimexMessageBase melvimexMessage)
		{
			try
			{
				if (melvimexMessage is not IMelvimexDraftMessage melvimexDraftMessage)
				{
					return false;
				}
				var preferences = GetPreferences(melvimexDraftMessage);
				if (preferences == null)
				{
					_logger.LogError("Failed to persist preferences for message: failed to get preferences for message {MessageId}", melvimexDraftMessage.MelvimexMessageId);
					return false;
				}

				// preferences.ToString() yields the JSON built by MelvimexPreferencesBase.
				_persistentDataStore.SetPropertyValue(
					melvimexDraftMessage.MelvimexMessageId,
					"MelvimexPreferences",
					preferences.ToString());
				return true;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, null, null);
				return false;
			}
		}

		private bool ApplyPreferences(IMelvimexDraftMessage melvimexMessage, MelvimexPreferences preferences)
		{
			// Both using scopes are disposed on every exit path, including the early return, so
			// the suspension never outlives this call.
			using (melvimexMessage.GetValidation().NoValidating())
			{
				using (melvimexMessage.StopPropertyUpdating())
				{
					// The conversation goes first and is the only step whose result is checked; if
					// it returns false, no other section is applied and envelope validation is
					// skipped.
					if (false == melvimexMessage.GetConversation().ApplyPreferences(preferences.Conversation))
					{
						return false;
					}

					ApplyPreferences(melvimexMessage, preferences.Message);

					melvimexMessage.GetRecipients().ApplyPreferences(preferences.Recipients);

					melvimexMessage.GetValidations().ApplyPreferences(preferences.Validation);

					melvimexMessage.Bodies.ApplyPreferences(preferences.Bodies);

					melvimexMessage.GetMessageFiles().ApplyPreferences(preferences.Files);
				}
			}

			// This runs after both scopes have closed, so validation is no longer suspended here.
			melvimexMessage.GetValidation().ValidateEnvelopeIfNotValidated();
			return true;
		}

		private void ApplyPreferences(IMelvimexDraftMessage message, MelvimexMessagePreferences preferences)
		{
			// The argument order maps enc to sendWithMelvimex, lock to isLocked, sec to
			// monitoringEnabled and the reply/forward entry id to parentMailEntryId.
			message.SetEmailAddress(new EmailAddress(preferences.EmailAddress));
			message.SetPreferences(preferences.EncryptAttachments, preferences.IsLocked, preferences.Secured, preferences.SetReplyForwardEntryId, preferences.MessageExpiration);
		}

		private MelvimexPreferences GetPreferences(IMelvimexDraftMessage melvimexMessage)
		{
			try
			{
				// Each module fills its own section of a fresh default object. A module the draft
				// returns as null leaves its section at the default, and any exception makes this
				// method return null so the caller reports false.
				var preferences = new MelvimexPreferences();
				FillPreferences(melvimexMessage, preferences.Message);
				melvimexMessage.GetConversation()?.FillPreferences(preferences.Conversation);
				melvimexMessage.GetMessageFiles()?.FillPreferences(preferences.Files);
				melvimexMessage.GetRecipients()?.FillPreferences(preferences.Recipients);
				melvimexMessage.GetValidations()?.FillPreferences(preferences.Validation);
				melvimexMessage.Bodies?.FillPreferences(preferences.Bodies);
				return preferences;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, null, null);
			}
			return null;
		}

		private void FillPreferences(IMelvimexDraftMessage message, MelvimexMessagePreferences preferences)
		{
			// This is the inverse of the private ApplyPreferences for message preferences:
			// SendWithMelvimex goes to EncryptAttachments and MonitoringEnabled to Secured, so
			// both round-trip under the keys enc and sec.
			preferences.SetReplyForwardEntryId = message.ParentMailEntryId;
			preferences.EncryptAttachments = message.SendWithMelvimex;
			preferences.IsLocked = message.IsLocked;
			preferences.Secured = message.MonitoringEnabled;
			preferences.EmailAddress = message.GetCanonicalEmailAddress();
			preferences.MessageExpiration = message.GetMessageExpiration().GetPreferences();
		}
	}
}
