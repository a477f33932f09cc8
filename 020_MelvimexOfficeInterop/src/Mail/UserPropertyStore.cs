/*
 * Reads and writes custom properties on Outlook mail items, keyed by a per-message id, with a
 * value cache in front and two optional side stores: mail headers and per-message JSON files on
 * disk. Reads go through Get, which on the first call for an id loads every string property from
 * the mail and from the disk file into the cache and marks the id as loaded; later calls are
 * answered from the cache and, if asked, from the headers. Writes go through the Set overloads,
 * which turn values into typed tuples, update the cache, send string properties either to disk or
 * to the mail according to configuration, can copy text values into headers, and can save the
 * item. The message id and its footer, attachment-icon and secure-icon flags are stored encoded in
 * one property named X-Melvimex-MessageId. GetMelvimexMessageId resolves or creates that id and
 * remembers it by the item's EntryID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Redemption;
using Melvimex.Configuration;
using Melvimex.Messages;
using Melvimex.Office.Interop.Messages;

namespace Melvimex.Office.Interop.Mail
{
	class UserPropertyStore : IUserPropertyStore
	{
		readonly IMailHeaderStore _mailHeaderStore;
		readonly IUserPropertyValueCacheProvider _valueCache;
		readonly IComObjectManager _com;
		readonly IMailSaveProvider _mailSaveProvider;
		readonly SystemConfiguration _systemConfiguration;
		readonly ILogger<UserPropertyStore> _logger;

		/// <summary>
		/// True when at least one pattern was configured; it gates the lower-casing of names in
		/// ShouldUserPropertyBeLoweredCase.
		/// </summary>
		readonly bool _isUserPropertiesCorrectionEnabled;
		/// <summary>
		/// Anchored, case-folded patterns built once in the constructor from the
		/// LoweredCaseUserProperties setting.
		/// </summary>
		readonly List<Regex> _userPropertyPatterns;

		/// <summary>
		/// Filled lazily by PropertiesFolderPath on first use.
		/// </summary>
		string _propertiesFolderPath;

		/// <summary>
		/// Cache key under which a time string is stored once every property of a message has been
		/// copied from the mail and disk into the value cache. Get reads the mail again only while
		/// this key is empty.
		/// </summary>
		readonly string _userPropertiesLoadedFromMailString = "userPropertiesLoadedFromMail";

		/// <summary>
		/// Maps a mail item's EntryID to the id resolved for it, so GetMelvimexMessageId reads the
		/// user property only once per EntryID.
		/// </summary>
		readonly Dictionary<string, MelvimexMessageId> _melvimexMessageIdCache = new Dictionary<string, MelvimexMessageId>();
		readonly object _lock = new object();

		public UserPropertyStore(IMailHeaderStore mailHeaderStore, IUserPropertyValueCacheProvider valueCache, IComObjectManager comObjectManager, IMailSaveProvider mailSaveProvider, IOptions<SystemConfiguration> systemConfiguration, ILogger<UserPropertyStore> logger)
		{
			_mailHeaderStore = mailHeaderStore;
			_valueCache = valueCache;
			_com = comObjectManager;
			_mailSaveProvider = mailSaveProvider;
			_systemConfiguration = systemConfiguration?.Value ?? throw new ArgumentNullException(nameof(systemConfiguration));
			_logger = logger;

			// The patterns depend on _systemConfiguration, so this line must stay after that field
			// is assigned.
			_userPropertyPatterns = GetUserPropertyPatterns();
			_isUserPropertiesCorrectionEnabled = _userPropertyPatterns.Count > 0;
		}

		/// <summary>
		/// Lookup order: mail and disk (only while the loaded marker is absent or the id is null),
		/// then the value cache, then headers if checkInHeaderToo is set. Only a value found in the
		/// headers is written back to the cache here; GetProperty already cached everything it
		/// read.
		/// </summary>
		public string Get(string propertyName, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool checkInHeaderToo = false)
		{
			string? foundPropertyValue = null;

			string? userPropertiesLoadedTicks = _valueCache.Get(melvimexMessageId, _userPropertiesLoadedFromMailString);
			bool userPropertiesLoadedFromMail = !string.IsNullOrWhiteSpace(userPropertiesLoadedTicks);

			// With a null id the marker cannot be tracked, so every call reads the mail item
			// directly.
			if (melvimexMessageId == null || !userPropertiesLoadedFromMail)
			{
				foundPropertyValue = GetProperty(propertyName, mailItem, melvimexMessageId);
			}

			// A null or blank value from the mail falls through to the cache, which may hold a
			// value set earlier in this session or loaded from disk.
			if (string.IsNullOrWhiteSpace(foundPropertyValue))
			{
				foundPropertyValue = _valueCache.Get(melvimexMessageId, propertyName);
			}

			if (!string.IsNullOrEmpty(foundPropertyValue))
			{
				return foundPropertyValue;
			}

			if (checkInHeaderToo )
			{
				foundPropertyValue = GetFromHeaders(propertyName, mailItem, melvimexMessageId);
			}

			if (!string.IsNullOrWhiteSpace(foundPropertyValue))
			{
				_valueCache.Set(melvimexMessageId, propertyName, foundPropertyValue);
			}

			return foundPropertyValue;
		}

		/// <summary>
		/// Resolves the id first, which may create and write a new id property on the item, and
		/// then runs the full lookup.
		/// </summary>
		public string Get(string propertyName, MailItem mailItem, bool checkInHeaderToo = false)
		{
			MelvimexMessageId melvimexMessageId = GetMelvimexMessageId(mailItem);
			return Get(propertyName, mailItem, melvimexMessageId, checkInHeaderToo);
		}

		public bool Set(string propertyName, string propertyValue, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false)
		{
			return Set(new List<(string, string)> { (propertyName, propertyValue) }, mailItem, melvimexMessageId, doSave, appendValueIfPropertyAlreadyExists, storeInHeaderToo);
		}

		/// <summary>
		/// Every value in this overload is treated as text, so it takes the string branch of the
		/// typed Set below.
		/// </summary>
		public bool Set(List<(string PropertyName, string PropertyValue)> propertiesToAdd, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false)
		{
			var propertiesToAddWithOutlookPropertyType = new List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)>();
			foreach ((string PropertyName, string PropertyValue) propertyToSet in propertiesToAdd)
			{
				propertiesToAddWithOutlookPropertyType.Add((propertyToSet.PropertyName, propertyToSet.PropertyValue, OlUserPropertyType.olText));
			}

			return Set(propertiesToAddWithOutlookPropertyType, mailItem, melvimexMessageId, doSave, appendValueIfPropertyAlreadyExists, storeInHeaderToo);
		}

		/// <summary>
		/// Returns false for a null or standalone item without touching any store. A failure on one
		/// property is logged and only that property is skipped. The result is true when the mail
		/// write or the header write succeeded, and false if saving throws.
		/// </summary>
		public bool Set(List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)> propertiesToAdd, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false)
		{
			if (mailItem == null || mailItem.IsStandalone())
			{
				return false;
			}

			bool success = false;

			try
			{
				var modifiedUserProperties = new List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)>();

				foreach ((string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType) propertyToSet in propertiesToAdd)
				{
					try
					{
						string propertyName = propertyToSet.PropertyName;
						OlUserPropertyType type;

						if (propertyToSet.OlUserPropertyType == OlUserPropertyType.olText)
						{
							string value;
							if (appendValueIfPropertyAlreadyExists)
							{
								// Append mode reads the current value with the same header
								// fallback that the write uses. If the value is blank the new
								// value replaces it; otherwise the two are joined with a pipe,
								// e.g. existing "a" plus new "b" gives "a|b".
								string propertyValue = Get(propertyName, mailItem, melvimexMessageId, storeInHeaderToo);
								value = string.IsNullOrWhiteSpace(propertyValue) ? propertyToSet.PropertyValue.ToString() ?? "" : propertyValue + "|" + propertyToSet.PropertyValue; //Only overwrite if our property is empty
							}
							else
							{
								value = propertyToSet.PropertyValue.ToString() ?? "";
							}

							modifiedUserProperties.Add((propertyName, value, propertyToSet.OlUserPropertyType));
						}
						else
						{
							modifiedUserProperties.Add((propertyName, propertyToSet.PropertyValue, propertyToSet.OlUserPropertyType));
						}
					}
					catch (Exception exception)

					{
						_logger.LogError(exception);
					}
				}

				// The return value reflects only properties written to the mail item; properties
				// routed to disk do not count, so a call whose properties all went to disk yields
				// false unless the header write succeeds.
				success = SetUserProperties(melvimexMessageId, mailItem, modifiedUserProperties);

				if (storeInHeaderToo)
				{
					if (_isUserPropertiesCorrectionEnabled)
					{
						_logger.LogDebug("Storing user properties in header while correction process is enabled.");
					}

					// Headers only take text, so properties of other Outlook types are left out of
					// the header copy.
					var header = modifiedUserProperties
						.Where(item => item.OlUserPropertyType == OlUserPropertyType.olText)
						.Select(item => (item.PropertyName, item.PropertyValue.ToString())).ToList();
					bool inHeader = _mailHeaderStore.Set(header, mailItem, melvimexMessageId);
					success |= inHeader;
				}

				// The item is saved only when something was written; without success, doSave has
				// no effect.
				if (doSave && success)
				{
					try
					{
						if (_isUserPropertiesCorrectionEnabled)
						{
							_logger.LogDebug("Saving user properties while correction process is enabled.");
						}

						_mailSaveProvider.Save(mailItem);
					}
					catch (Exception ex)
					{
						_logger.LogError(ex);
						return false;
					}
				}
			}
			catch (Exception e)
			{
				_logger.LogError(e);
				return false;
			}

			return success;
		}

		/// <summary>
		/// Splits the setting on ';', drops blank entries, lower-cases and trims each one, escapes
		/// it, and turns '*' into '.*'. For example "X-Foo*" becomes ^x-foo.*$.
		/// </summary>
		List<Regex> GetUserPropertyPatterns()
		{
			if (!string.IsNullOrWhiteSpace(_systemConfiguration.LoweredCaseUserProperties))
			{
				return _systemConfiguration.LoweredCaseUserProperties
					.Split(';')
					.Where(pattern => !string.IsNullOrWhiteSpace(pattern))
					.Select<string, Regex>(pattern => new Regex(pattern: "^" + Regex.Escape(GetPatternFromValue(pattern)).Replace(@"\*", ".*") + "$", options: RegexOptions.Compiled))
					.ToList();
			}

			return new List<Regex>();
		}

		string GetPatternFromValue(string value)
		{
			return value.ToLower().Trim();
		}

		/// <summary>
		/// The name is lower-cased and trimmed before matching, so matching ignores case and
		/// surrounding spaces, just as the patterns were built.
		/// </summary>
		bool ShouldUserPropertyBeLoweredCase(string originalUserPropertyName)
		{
			if (!_isUserPropertiesCorrectionEnabled)
			{
				return false;
			}

			bool shouldBeLoweredCase = _userPropertyPatterns.Any(pattern => pattern.IsMatch(GetPatternFromValue(originalUserPropertyName)));
			if (shouldBeLoweredCase)
			{
				_logger.LogDebug($"The user property with name '{originalUserPropertyName}' has been detected to be lowered case.");
			}

			return shouldBeLoweredCase;
		}
		/// <summary>
		/// The two id properties always stay on the mail. Otherwise the name matches when the
		/// setting is "*" or when the name occurs anywhere in the setting string, ignoring case;
		/// with "Foo;Bar", the names "Bar" and "Fo" both match.
		/// </summary>
		bool ShouldBeSavedToDisk(string propertyName)
		{
			return !(string.IsNullOrWhiteSpace(propertyName)) &&
				!string.Equals(propertyName, "X-Melvimex-MessageId", StringComparison.InvariantCultureIgnoreCase) &&
				!string.Equals(propertyName, "X-Melvimex-ConversationId", StringComparison.InvariantCultureIgnoreCase) &&
				!string.IsNullOrEmpty(_systemConfiguration.UserPropertiesToSaveToDisk) &&
				(_systemConfiguration.UserPropertiesToSaveToDisk == "*" || _systemConfiguration.UserPropertiesToSaveToDisk.IndexOf(propertyName, StringComparison.InvariantCultureIgnoreCase) >= 0);
		}

		/// <summary>
		/// Every string value is cached first, so Get can find it whether it lands on the mail or
		/// on disk. Non-string values are never sent to disk and are not cached here.
		/// </summary>
		bool SetUserProperties(MelvimexMessageId? melvimexMessageId, MailItem mailItem, List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)> propertiesToAdd)
		{
			bool result = false;
			var propertiesToSetToMail = new List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)>();
			var propertiesToSaveToDisk = new List<(string PropertyName, string PropertyValue)>();

			foreach (var propertyToAdd in propertiesToAdd)
			{
				if (propertyToAdd.PropertyValue is string)
				{
					_valueCache.Set(melvimexMessageId, propertyToAdd.PropertyName, propertyToAdd.PropertyValue.ToString());
				}


				if (
					propertyToAdd.PropertyValue is string propertyValueAsString &&
					ShouldBeSavedToDisk(propertyToAdd.PropertyName))
				{
					propertiesToSaveToDisk.Add((propertyToAdd.PropertyName, propertyValueAsString));
				}
				else
				{
					propertiesToSetToMail.Add((propertyToAdd.PropertyName, propertyToAdd.PropertyValue, propertyToAdd.OlUserPropertyType));
				}

			}

			if (propertiesToSetToMail.Count > 0)
			{
				result = SetUserPropertiesToMail(mailItem, propertiesToSetToMail);
			}

			if (propertiesToSaveToDisk.Count > 0)
			{
				SavePropertiesToDisk(melvimexMessageId, propertiesToSaveToDisk);
			}


			return result;
		}

		/// <summary>
		/// Returns true when at least one property was written. Each UserProperty is released in
		/// its own finally block, and the collection is released once all are processed.
		/// </summary>
		bool SetUserPropertiesToMail(MailItem mailItem, List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)> propertiesToAdd)
		{
			bool success = false;

			if (!(propertiesToAdd?.Count > 0))
			{
				return success;
			}

			UserProperties? mailItemUserProperties = null;
			try
			{
				mailItemUserProperties = mailItem.UserProperties;

				if (mailItemUserProperties == null)
				{
					_logger.LogError("failed to get user properties from mail item, unexpected null result. Not setting user properties");
					return false;
				}

				foreach ((string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType) in propertiesToAdd)
				{
					UserProperty? userProperty = null;
					try
					{
						// Names that match a configured pattern are stored in lower case; the
						// original casing is still used for the cache and the headers.
						string propertyName = ShouldUserPropertyBeLoweredCase(PropertyName) ? PropertyName.ToLower() : PropertyName;

						// Passing true as the third argument also adds the field to the folder.
						userProperty = mailItemUserProperties.Add(propertyName, OlUserPropertyType, true, Type.Missing);

						userProperty.Value = PropertyValue;

						DisablePropertyPrint(userProperty);

						success = true;
					}
					catch (Exception exception)
					{
						_logger.LogError(exception);
					}
					finally
					{
						_com.Releaser.TryRelease(userProperty);
					}
				}
			}
			catch (Exception exception)
			{
				_logger.LogError(exception);
			}
			finally
			{
				_com.Releaser.TryRelease(mailItemUserProperties);
			}

			return success;
		}

		/// <summary>
		/// Redemption counterpart of the typed Set. Only text values are cached and marked
		/// non-printable; other types are stored as given. Nothing goes to disk or headers, and the
		/// item is saved only when doSave is set and a property was written.
		/// </summary>
		public bool Set(List<(string PropertyName, object PropertyValue, rdoUserPropertyType PropertyType)> propertiesToAdd, IRDOMail rdoMailItem, MelvimexMessageId melvimexMessageId, bool doSave = false)
		{
			if (rdoMailItem == null)
			{
				return false;
			}

			bool success = false;

			RDOUserProperties? rdoUserProperties = null;
			try
			{
				rdoUserProperties = rdoMailItem.UserProperties;

				foreach (var propertyToAdd in propertiesToAdd)
				{

					string propertyName = propertyToAdd.PropertyName;
					object propertyValue = propertyToAdd.PropertyValue;
					rdoUserPropertyType propertyType = propertyToAdd.PropertyType;

					RDOUserProperty? rdoUserProperty = null;
					try
					{
						rdoUserProperty = rdoMailItem.UserProperties.Add(propertyName, propertyType, true, Type.Missing);

						if (propertyType == rdoUserPropertyType.olText)
						{
							var value = propertyValue.ToString();

							rdoUserProperty.Value = value;

							_valueCache.Set(melvimexMessageId, propertyName, value);

							rdoUserProperty.Printable = false;
						}
						else
						{
							rdoUserProperty.Value = propertyValue;
						}

						success = true;
					}
					catch (Exception exception)
					{
						_logger.LogError(exception);
					}
					finally
					{
						_com.Releaser.TryRelease(rdoUserProperty);
					}
				}
			}
			finally
			{
				_com.Releaser.TryRelease(rdoUserProperties);
			}

			if (doSave && success)
			{
				rdoMailItem.Save();
			}

			foreach (RDOUserProperty badgeUserProperty in rdoMailItem.UserProperties)
			{
			}

			return success;
		}

		/// <summary>
		/// Removes properties from the mail, from the disk file and from the cache. With
		/// propertyNameMustBeExactMatch false, any name containing one of the given strings,
		/// ignoring case, is removed as well. The disk file and the cache are updated only when a
		/// non-empty id is supplied.
		/// </summary>
		public void Remove(IEnumerable<string> propertiesToRemove, MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false, bool propertyNameMustBeExactMatch = true)
		{
			if (mailItem == null)
			{
				return;
			}

			List<string> removed = new List<string>();

			bool removedProperty = false;

			UserProperties? properties = null;
			try
			{
				properties = mailItem.UserProperties;

				// Walks the 1-based collection from the end, so removing index i does not shift
				// the indexes still to be visited.
				for (int i = properties.Count; i > 0; i--)
				{
					UserProperty? userProperty = null;
					try
					{
						userProperty = properties[i];

						// The exact-match test is case-sensitive, unlike the substring test below.
						if (propertiesToRemove.Contains(userProperty.Name))
						{
							properties.Remove(i);
							removed.Add(userProperty.Name);
							removedProperty = true;
						}
						else if (!propertyNameMustBeExactMatch)
						{
							foreach (string stringToRemove in propertiesToRemove)
							{
								if (userProperty.Name.IndexOf(stringToRemove, StringComparison.OrdinalIgnoreCase) >= 0)
								{
									properties.Remove(i);
									removed.Add(userProperty.Name);
									removedProperty = true;
									break;
								}
							}
						}
					}
					finally
					{
						_com.Releaser.TryRelease(userProperty);
					}
				}

				// Only the mail removal triggers a save; changes to the disk file do not need one.
				if (removedProperty && doSave)
				{
					_mailSaveProvider.Save(mailItem);
				}
			}
			catch (Exception exception)
			{
				_logger.LogError(exception);
			}
			finally
			{
				_com.Releaser.TryRelease(properties);
			}

			if (melvimexMessageId != null && !melvimexMessageId.IsEmpty())
			{
				var onDisk = GetPropertiesFromDisk(melvimexMessageId);
				// Keeps disk entries that have a null name or that match none of the removal
				// rules. The same exact/substring rules are applied as on the mail.
				var keptOnDisk = onDisk.Where(p => p.PropertyName == null || !(propertiesToRemove.Contains(p.PropertyName) || (!propertyNameMustBeExactMatch && propertiesToRemove.Any(r => p.PropertyName.IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0)))).ToList();
				if (keptOnDisk.Count < onDisk.Count)
				{
					// Names removed from disk are added to the list, so the cache drops them too.
					removed.AddRange(onDisk.Where(p => !keptOnDisk.Contains(p)).Select(p => p.PropertyName));
					// The file name must be built the same way as in GetPropertiesFromDisk and
					// SavePropertiesToDisk, or this rewrite would target a different file.
					string diskFilePath = Path.Combine(PropertiesFolderPath, GetSafeFileName($"{melvimexMessageId}.json"));
					try
					{
						File.WriteAllText(diskFilePath, JsonConvert.SerializeObject(keptOnDisk.Select(p => new PropertyData(p.PropertyName, p.PropertyValue)).ToList(), Formatting.Indented));
					}
					catch (Exception ex)
					{
						_logger.LogError(ex, $"Failed to save properties to file {diskFilePath}");
					}
				}

				foreach (string removedPropertyName in removed)
				{
					_valueCache.Remove(melvimexMessageId, removedPropertyName);
				}
			}
		}

		/// <summary>
		/// Removes every property whose name contains "melvimex" in any casing, which includes the
		/// X-Melvimex-MessageId property itself.
		/// </summary>
		public void RemoveMelvimexProperties(MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false)
		{
			Remove(
			new List<string>
			{
					"melvimex",
			}, mailItem, melvimexMessageId, doSave, false);
		}

		string GetFromHeaders(string propertyName, MailItem mailItem, MelvimexMessageId melvimexMessageId)
		{
			return _mailHeaderStore.Get(propertyName, mailItem, melvimexMessageId);
		}

		/// <summary>
		/// With an id, this loads every string property from the mail and from disk into the cache
		/// and returns the one named propertyName, compared ignoring case. Without an id, it looks
		/// up that single property on the mail.
		/// </summary>
		string GetProperty(string propertyName, MailItem mailItem, MelvimexMessageId? melvimexMessageId)
		{
			if (mailItem == null)
			{
				return null;
			}

			if (melvimexMessageId == null)
			{
				// Cannot use the persisted value logic if we don't have a melvimexMessageId
				return GetProperty(propertyName, mailItem);
			}

			// The marker is set before reading, so a failure while loading still stops the next
			// Get from reading the mail again.
			_valueCache.Set(melvimexMessageId, _userPropertiesLoadedFromMailString, DateTime.Now.ToLongTimeString());

			string? property = null;
			foreach (var fromPersistentStorage in GetPropertiesFromPersistentStorage(mailItem, melvimexMessageId))
			{
				// Disk entries follow mail entries in the list, and the last match wins, so a disk
				// value overrides a mail value with the same name, both as the result and in the
				// cache.
				if (propertyName.Equals(fromPersistentStorage.PropertyName, StringComparison.OrdinalIgnoreCase))
				{
					property = fromPersistentStorage.PropertyValue;
					_logger.LogDebug($"Getting value from property '{fromPersistentStorage.PropertyName}' succeeded!");
				}

				_valueCache.Set(melvimexMessageId, fromPersistentStorage.PropertyName, fromPersistentStorage.PropertyValue);
			}

			return property;
		}

		private List<(string PropertyName, string PropertyValue)> GetPropertiesFromPersistentStorage(MailItem mailItem, MelvimexMessageId melvimexMessageId)
		{
			var fromPersistentStorage = GetPropertiesFromMail(mailItem, melvimexMessageId);

			// Disk is consulted whenever the setting is not null, even if it is empty.
			if (_systemConfiguration.UserPropertiesToSaveToDisk != null)
			{
				fromPersistentStorage.AddRange(GetPropertiesFromDisk(melvimexMessageId));
			}

			return fromPersistentStorage;
		}

		/// <summary>
		/// Reads each entry by its 1-based index and keeps only entries that have a name and a
		/// string value. A failure on one entry is logged and the loop goes on.
		/// </summary>
		List<(string PropertyName, string PropertyValue)> GetPropertiesFromMail(MailItem mailItem, MelvimexMessageId? melvimexMessageId)
		{
			List<(string PropertyName, string PropertyValue)> properties = new List<(string PropertyName, string PropertyValue)>();

			UserProperties? mailItemUserProperties = null;
			try
			{
				mailItemUserProperties = mailItem.UserProperties;

				for (int i = 1; i <= mailItemUserProperties.Count; i++)
				{
					try
					{
						_com.Managed(() => mailItemUserProperties![i], (UserProperty userProperty) =>
						{
							if (userProperty != null && userProperty.Name != null)
							{
								if (userProperty.Value is string stringValue)
								{
									properties.Add((userProperty.Name, stringValue));
								}
								// Ignore non-string values
							}
						});

					}
					catch (Exception ex)
					{
						_logger.LogError(ex);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
			}
			finally
			{
				_com.Releaser.TryRelease(mailItemUserProperties);
			}

			return properties;
		}

		/// <summary>
		/// Uses Find with true for the custom flag, so only custom properties are searched. It
		/// returns the value only when it is a string and the property reports itself as a user
		/// property; otherwise it returns null.
		/// </summary>
		string GetProperty(string propertyName, MailItem mailItem)
		{
			try
			{
				return _com.Managed(
					() => mailItem.UserProperties,
					(UserProperties up) => up.Find(propertyName, true),
					(UserProperty userProperty) =>
							userProperty != null
							&& userProperty.IsUserProperty
							&& userProperty.Value != null
							&& userProperty.Value is string stringValue ? stringValue : null
				);
			}
			catch (Exception exception)
			{
				_logger.LogError(exception);
				return null;
			}
		}

		/// <summary>
		/// Reads the numeric value of dispatch property 107 late-bound, clears the bit with value 4
		/// and writes the result back. Any failure is only logged, so the property stays written
		/// even if this step fails.
		/// </summary>
		void DisablePropertyPrint(UserProperty property)
		{
			Type type = ((object)property).GetType();
			try
			{
				object value = type.InvokeMember("[DispID=107]", BindingFlags.GetProperty, null, property, null);
				var flags = long.Parse(value.ToString());
				flags &= ~4L;
				object[] args = new object[] { flags };
				type.InvokeMember("[DispID=107]", BindingFlags.SetProperty, null, property, args);
			}
			catch (Exception exception)
			{
				_logger.LogError(exception);
			}
		}

		/// <summary>
		/// Returns the index decoded from the X-Melvimex-MessageId property, which
		/// GetMelvimexUserProperty fills only from the legacy plain-number format; null if there is
		/// none.
		/// </summary>
		public long? GetMelvimexMessageIndex(MailItem mailItem, MelvimexMessageId? melvimexMessageId = null)
		{
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			return userProperty?.MessageIndex;
		}

		[return: NotNullIfNotNull("mailItem")]
		public MelvimexMessageId GetMelvimexMessageId(MailItem mailItem)
		{
			if (mailItem == null)
			{
				return null;
			}

			if (!string.IsNullOrWhiteSpace(mailItem.EntryID))
			{
				_melvimexMessageIdCache.TryGetValue(mailItem.EntryID, out var cachedMelvimexMessageId2);
				if (cachedMelvimexMessageId2 != null)
				{
					// Mailitem was in the cache by entryId. Return mailId if we have one.
					return cachedMelvimexMessageId2;
				}
			}

			// Get- and check the user property first. We will not create a new mailId if there is an invalid id.
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId: null);
			// An id that GetMelvimexUserProperty marked as inherited from a parent is ignored
			// here, so a draft that copied its parent's property gets its own id.
			string? messageIdInProperties = userProperty?.PropertiesInheritedFromParent == true ? null : userProperty?.MelvimexMessageId;
			MelvimexMessageId? melvimexMessageId = MakeValidMelvimexMessageId(messageIdInProperties, mailItem, false);

			if (melvimexMessageId == null)
			{
				// We have nothing useful in the user properties. Either no id at all, or invalid, or from the parent,
				// Check if we have some logical identifier to hook us to.
				// Finally use newly generated guid as new mailId
				if (!string.IsNullOrWhiteSpace(mailItem.EntryID))
				{
					melvimexMessageId = new MelvimexMessageId(mailItem.EntryID);
				}
				else
				{
					// Generating the id and writing it to the item happen together under the lock.
					lock (_lock)
					{
						melvimexMessageId = new MelvimexMessageId()
						{
							BelongsToDraft = mailItem.IsMailDraft()
						};

						SetMelvimexUserProperty(mailItem, melvimexMessageId, userProperty, false);
					}
				}
			}

			// These fields are set on every path that reaches here, including ids built from the
			// EntryID.
			melvimexMessageId.InheritedPropertiesFromParent = userProperty?.PropertiesInheritedFromParent ?? false;
			melvimexMessageId.DebugInfo = mailItem.GetDebugInfo() ?? "";

			// Items without an EntryID, such as unsaved new items, are not cached and are resolved
			// again on each call.
			if (!string.IsNullOrWhiteSpace(mailItem.EntryID))
			{
				_melvimexMessageIdCache.Add(mailItem.EntryID, melvimexMessageId);
			}

			return melvimexMessageId;
		}

		/// <summary>
		/// The flag in the encoded id property takes priority. After it, a separate property or
		/// header named X-MelvimexFooterPlaced is checked, and it must parse as a true boolean.
		/// </summary>
		public bool IsMelvimexFooterPlaced(MailItem mailItem, MelvimexMessageId melvimexMessageId)
		{
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty?.IsFooterSet == true)
			{
				return true;
			}

			string? propertyValue = Get("X-MelvimexFooterPlaced", mailItem, melvimexMessageId, true);
			return bool.TryParse(propertyValue, out bool result) && result;
		}

		public bool SetMelvimexMessageId(MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false)
		{
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			return SetMelvimexUserProperty(mailItem, melvimexMessageId, userProperty, doSave);
		}

		/// <summary>
		/// When the id property cannot be read, a fresh property holding only the id is written,
		/// without the footer flag.
		/// </summary>
		public bool SetMelvimexFoorterPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false)
		{
			if (melvimexMessageId == null)
			{
				return false;
			}

			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty == null)
			{
				_logger.LogInformation("User property for MelvimexMessageId {melvimexMessageId} on mail item entry {mailItemEntryId} is null unexpectedly", melvimexMessageId, mailItem.EntryID);
			}
			else
			{
				userProperty.IsFooterSet = true;
			}

			return SetMelvimexUserProperty(mailItem, melvimexMessageId, userProperty, doSave);
		}

		/// <summary>
		/// Returns the GUID parsed from the property value, or null unless createNewIfError asks
		/// for a new id. In either case BelongsToDraft is recomputed from the item rather than
		/// taken from the stored value.
		/// </summary>
		MelvimexMessageId? MakeValidMelvimexMessageId(string? messageIdInProperties, MailItem mailItem, bool createNewIfError)
		{
			var melvimexMessageId = MelvimexMessageId.FromGuidString(messageIdInProperties);

			if (melvimexMessageId == null && !createNewIfError)
			{
				return null;
			}

			if (melvimexMessageId == null)
			{
				melvimexMessageId = new MelvimexMessageId();
			}

			melvimexMessageId.BelongsToDraft = mailItem.IsMailDraft();
			return melvimexMessageId;
		}

		/// <summary>
		/// A missing or inherited property is replaced by an empty one, so flags copied from a
		/// parent are dropped. The encoded value is then written as text, not appended, and copied
		/// into the headers. By ShouldBeSavedToDisk's rule it always stays on the mail.
		/// </summary>
		bool SetMelvimexUserProperty(MailItem mailItem, MelvimexMessageId? melvimexMessageId, MelvimexMessageUserProperty? melvimexMessageUserProperty, bool doSave = false)
		{
			if (melvimexMessageUserProperty?.PropertiesInheritedFromParent ?? true)
			{
				// Clean this new one because signature will be set in the middle of a few existing ones which might prevent us fro getting valid one
				melvimexMessageUserProperty = new MelvimexMessageUserProperty();
			}

			melvimexMessageUserProperty.MelvimexMessageId = melvimexMessageId.ToString();
			string customPropertiesEncodedString = melvimexMessageUserProperty.Encode();

			return Set("X-Melvimex-MessageId", customPropertiesEncodedString, mailItem, melvimexMessageId, doSave, false, true);
		}

		MelvimexMessageUserProperty? GetMelvimexUserProperty(MailItem mailItem, MelvimexMessageId? melvimexMessageId)
		{
			try
			{
				// Reading with header fallback lets an id survive in headers when the user
				// property is missing. A null id here makes Get read the mail item directly.
				string? messageIdInProperties = Get("X-Melvimex-MessageId", mailItem, melvimexMessageId, true);
				MelvimexMessageUserProperty? melvimexMessageUserProperty = null;

				if (!string.IsNullOrWhiteSpace(messageIdInProperties))
				{
					melvimexMessageUserProperty = MelvimexMessageUserProperty.Decode(messageIdInProperties);
					if (melvimexMessageUserProperty != null)
					{
						// Mail item belongs to a draft but the melvimexMessageId does not.
						if (mailItem.IsMailDraft() && MelvimexMessageId.FromGuidString(melvimexMessageUserProperty.MelvimexMessageId)?.BelongsToDraft == false)
						{
							melvimexMessageUserProperty.PropertiesInheritedFromParent = true;
						}
					}
					else
					{
						// We have something in the property, but we failed decoding it. Let's think that it might still be a valid guid which we can use.
						// The value is something else than a GUID - probably legacy mailId stored as unencoded
						var possibleGuid = MelvimexMessageId.FromGuidString(messageIdInProperties);
						if (possibleGuid != null)
						{
							// A raw GUID takes the place of the caller's id for building the
							// property below.
							melvimexMessageId = possibleGuid;
						}
					}
				}

				// This is for a class with no propertybag at all or a specific customPropertyBag which was inherited from a parent!
				if (melvimexMessageUserProperty == null && melvimexMessageId != null)
				{
					melvimexMessageUserProperty = new MelvimexMessageUserProperty()
					{
						MelvimexMessageId = melvimexMessageId.ToString()
					};

					// Old data format was just a number (index in created mails list) Try to decode from that
					if (!string.IsNullOrWhiteSpace(messageIdInProperties))
					{
						// Example: a stored value of "42" is not a GUID, so the caller's id is
						// used and MessageIndex becomes 42.
						if (long.TryParse(messageIdInProperties.Trim(), out var value))
						{
							melvimexMessageUserProperty.MessageIndex = value;
						}
					}
				}

				return melvimexMessageUserProperty;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
			}

			return null;
		}

		/// <summary>
		/// Checks the encoded flag first, then the separate property or header
		/// x-melvimex-AddedPlaceholderAttachment.
		/// </summary>
		public bool IsFakeAttachmentIconPlaced(MailItem mailItem, MelvimexMessageId melvimexMessageId)
		{
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty?.FakeAttachmentIconPlaced == true)
			{
				return true;
			}

			string? propertyValue = Get("x-melvimex-AddedPlaceholderAttachment", mailItem, melvimexMessageId, true);
			return bool.TryParse(propertyValue, out bool result) && result;
		}

		/// <summary>
		/// As with the footer flag, a null property still leads to a write of a fresh property
		/// holding only the id.
		/// </summary>
		public bool SetFakeAttachmentIconPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false)
		{
			if (melvimexMessageId == null)
			{
				return false;
			}

			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty == null)
			{
				_logger.LogInformation("Can't set fake attachment icon: User property for MelvimexMessageId {melvimexMessageId} on mail item entry {mailItemEntryId} is null unexpectedly", melvimexMessageId, mailItem.EntryID);
			}
			else
			{
				userProperty.FakeAttachmentIconPlaced = true;
			}

			return SetMelvimexUserProperty(mailItem, melvimexMessageId, userProperty, doSave);
		}

		/// <summary>
		/// Checks the encoded flag first, then the separate property or header
		/// MelvimexSecuredIconPlaced.
		/// </summary>
		public bool IsSecureMailIconSet(MailItem mailItem, MelvimexMessageId melvimexMessageId)
		{
			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty?.IsSecureMailIconSet == true)
			{
				return true;
			}

			string? propertyValue = Get("MelvimexSecuredIconPlaced", mailItem, melvimexMessageId, true);
			return bool.TryParse(propertyValue, out bool result) && result;
		}

		/// <summary>
		/// Unlike the footer and attachment-icon setters, this returns false without writing when
		/// the id property cannot be read.
		/// </summary>
		public bool SetSecureMailIconPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false)
		{
			if (melvimexMessageId == null)
			{
				return false;
			}

			var userProperty = GetMelvimexUserProperty(mailItem, melvimexMessageId);
			if (userProperty == null)
			{
				_logger.LogInformation("Can't set secure mail icon: User property for MelvimexMessageId {melvimexMessageId} on mail item entry {mailItemEntryId} is null unexpectedly", melvimexMessageId, mailItem.EntryID);
				return false;
			}

			userProperty.IsSecureMailIconSet = true;

			return SetMelvimexUserProperty(mailItem, melvimexMessageId, userProperty, doSave);
		}

		/// <summary>
		/// Folder named UserMailProperties under PathProvider.UserPluginPath. It is computed on
		/// first use and kept afterwards.
		/// </summary>
		private string PropertiesFolderPath
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_propertiesFolderPath))
				{
					_propertiesFolderPath = Path.Combine(PathProvider.UserPluginPath, "UserMailProperties");
				}

				return _propertiesFolderPath;
			}
		}

		/// <summary>
		/// Reads the JSON list stored in "&lt;id&gt;.json". A missing file, a null id or a read or
		/// parse error gives an empty list; errors are logged.
		/// </summary>
		private List<(string PropertyName, string PropertyValue)> GetPropertiesFromDisk(MelvimexMessageId? melvimexMessageId)
		{
			List<(string PropertyName, string PropertyValue)> result = new List<(string PropertyName, string PropertyValue)>();

			if (melvimexMessageId == null)
			{
				return result;
			}

			string fileName = GetSafeFileName($"{melvimexMessageId}.json");
			string filePath = Path.Combine(PropertiesFolderPath, fileName);

			if (File.Exists(filePath))
			{
				try
				{
					string fileContent = File.ReadAllText(filePath);
					List<PropertyData>? deserializedProperties = JsonConvert.DeserializeObject<List<PropertyData>>(fileContent);
					if (deserializedProperties != null)
					{
						result = deserializedProperties.Select(p => (p.PropertyName, p.PropertyValue)).ToList();
					}
				}
				catch (Exception ex)
				{
					_logger.LogError(ex, $"Failed to read properties from file {filePath}");
				}
			}

			return result;
		}

		/// <summary>
		/// Merges into the existing file: stored entries whose name matches a new one, ignoring
		/// case, are dropped and the new ones are appended. For example, [A=1, B=2] saved with
		/// [b=3] becomes [A=1, b=3]. A failure to create the folder stops the save.
		/// </summary>
		private void SavePropertiesToDisk(MelvimexMessageId? melvimexMessageId, List<(string PropertyName, string PropertyValue)> propertiesToSave)
		{
			if (melvimexMessageId == null || !(propertiesToSave?.Count > 0))
			{
				return;
			}

			string fileName = GetSafeFileName($"{melvimexMessageId}.json");
			if (!Directory.Exists(PropertiesFolderPath))
			{
				try
				{
					Directory.CreateDirectory(PropertiesFolderPath);
				}
				catch (Exception ex)
				{
					_logger.LogError(ex, $"Failed to create directory {PropertiesFolderPath}");
					return;
				}
			}

			string fullPathToFile = Path.Combine(PropertiesFolderPath, fileName);

			try
			{
				var propertyDataList = GetPropertiesFromDisk(melvimexMessageId)
					.Where(existing => !propertiesToSave.Any(p => string.Equals(p.PropertyName, existing.PropertyName, StringComparison.OrdinalIgnoreCase)))
					.Concat(propertiesToSave)
					.Select(p => new PropertyData(p.PropertyName, p.PropertyValue)).ToList();
				string jsonString = JsonConvert.SerializeObject(propertyDataList, Formatting.Indented);
				File.WriteAllText(fullPathToFile, jsonString);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"Failed to save properties to file {fullPathToFile}");
			}
		}

		/// <summary>
		/// Replaces each character that is invalid in a file name with '_', e.g. "a:b.json" becomes
		/// "a_b.json", so any id text maps to a usable file name.
		/// </summary>
		private string GetSafeFileName(string fileName)
		{
			var invalidChars = Path.GetInvalidFileNameChars();

			StringBuilder result = new StringBuilder();
			foreach (var c in fileName)
			{
				result.Append(invalidChars.Contains(c) ? '_' : c);
			}

			return result.ToString();
		}

		/// <summary>
		/// Shape of one entry in the per-message JSON file, as written by SavePropertiesToDisk and
		/// Remove and read by GetPropertiesFromDisk.
		/// </summary>
		class PropertyData
		{
			public PropertyData(string name, string value)
			{
				PropertyName = name;
				PropertyValue = value;
			}

			public string PropertyName { get; set; }
			public string PropertyValue { get; set; }
		}
	}
}
