/*
 * Loads, saves and maintains settings profiles stored as XML files. LoadFromFile sniffs the file's
 * second line to pick between the legacy format and the current one. Legacy files are routed
 * through ISettingsMigrator. The loaded result is then normalized and decrypted unless it uses a
 * custom password, in which case the caller must call DecryptSettings. Save encrypts the object in
 * place, writes it and decrypts it again, so the in-memory settings stay usable. File read and
 * write failures are logged as warnings rather than thrown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Settings.Migrations;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings
{
	internal class SyncSettingsLoader : WorkerBase, ISyncSettingsLoader
	{
		public SyncSettingsLoader(TypeRegistery factories) : base(null, factories)
		{ }


		/// <summary>
		/// Writes the new profile to disk immediately. The profile name is the file name without
		/// extension; for example, a path ending in "Sales.xml" yields "Sales". The default report
		/// events are copied into a new set.
		/// </summary>
		public SyncSettings CreateNewSettings(string path)
		{
			var settings = new SyncSettings() {
				CurrentPath = path,
				ProfileName = Path.GetFileNameWithoutExtension(path),
				ProfileDescription = "Synctool settings profile",
			};
			settings.ReportingSettings.EventsToReport =
				ReportingSettings._defaultEvents.ToHashSet();
			SerializeObject(settings, path);

			return settings;
		}
		/// <summary>
		/// Returns false without decrypting when the password check fails. Otherwise it decrypts in
		/// place and reports whether progress still allows continuing.
		/// </summary>
		public bool DecryptSettings(SyncSettings settings, string password, ISyncProgress progress)
		{
			var encr = _factories.Create<ISettingsEncryption>(null);
			if (!encr.CheckPassword(settings, password)) {
				return false;
			}
			encr.DecryptData(settings, progress);
			return progress.CanContinue;
		}
		public void DeleteSettingsFromCurrentFilePath(SyncSettings settings, ISyncProgress progress)
		{
			// A blank path means the profile was never saved, so nothing is deleted. A failed
			// delete is logged and not rethrown.
			if (!string.IsNullOrWhiteSpace(settings.CurrentPath)) {
				try {
					File.Delete(settings.CurrentPath);
				} catch (Exception erx) {
					_logger.LogError($"Failed deleting settings {settings.CurrentPath}", erx, ESyncLogLevel.Warning);
				}
			}
		}
		public SyncSettings LoadFromFile(string path, ISyncProgress progress)
		{
			try {
				_logger.Log($"Start loading settings file form {path}", ESyncLogLevel.Trace);
				SyncSettings ret = null;
				// The legacy path returns null when the old file cannot be deserialized. That null
				// then falls through to the parse-error report below.
				if (IsOldSettings(path)) {
					_logger.Log($"Old settings detected, start migrating {path}", ESyncLogLevel.Trace);
					var old_ret = DeSerializeObject<Migrations.Version0.MelvimexSyncSettings>(path);
					if (old_ret != null) {
						ret = _factories.Create<ISettingsMigrator>(null)
							.Migrate(old_ret, progress);
					}
				} else {
					ret = DeSerializeObject<SyncSettings>(path);
				}

				if (ret == null) {
					progress.ReportError(
						$"Cannot find or parse settings {path}",
						true, EEventId.SettingsParseError, null);
					return null;
				}
				// Sanitization runs before decryption and before CurrentPath is set. Any exception
				// in this method, including a missing Sources list, ends in the load-error report
				// and a null return.
				SanitizeSettings(ret);

				ret.CurrentPath = path;
				// Profiles with a custom password stay encrypted here and need DecryptSettings
				// with the password.
				if (!ret.EncryptWithCustomPassword) {
					_factories.Create<ISettingsEncryption>(null)
						.DecryptData(ret, progress);
				}
				_logger.Log($"Finished loading settings file form {path}", ESyncLogLevel.Trace);

				return ret;
			} catch (Exception ex) {
				progress.ReportError(
					$"Unable to load settings file from {path}",
					true, EEventId.SettingsLoadError, ex.ToString());
			}
			return null;
		}
		public void ResetPassword(SyncSettings settings)
		{
			_factories.Create<ISettingsEncryption>(null).RemoveEncryption(settings);
		}
		public void Save(SyncSettings settings, string path, ISyncProgress progress)
		{
			_logger.Log($"Saving settings to file {path}", ESyncLogLevel.Trace);
			var settingsEnc = _factories.Create<ISettingsEncryption>(null);
			// The encrypt, write, decrypt order matters. The file receives encrypted values, and
			// the object is restored afterwards. Skipping the last step would leave callers
			// holding encrypted data. A failed write is only logged, and CurrentPath is updated
			// regardless.
			settingsEnc.EncryptData(settings, progress);
			SerializeObject(settings, path);
			settings.CurrentPath = path;
			settingsEnc.DecryptData(settings, progress);
		}
		public void SaveAsTemplate(SyncSettings settings, string path, ISyncProgress progress)
		{
			// The string round-trip produces a separate copy, so nulling template-excluded members
			// does not touch the live settings. The template is written without the encrypt step
			// used by Save.
			var settings_templ = SyncSettings.DeserializeFromString(settings.SerializeToString());
			SettingsTraverser.ApplyWithAttribute(settings_templ, typeof(TemplateRemoveAttribute), (obj, name) => {
				return null;
			});
			_logger.Log($"Saving settings template to file {path}", ESyncLogLevel.Trace);
			SerializeObject(settings_templ, path);
		}

		/// <summary>
		/// Returns null for an empty or missing path, for XML that does not deserialize, and for a
		/// result that is not a T. Exceptions are logged rather than thrown.
		/// </summary>
		private T DeSerializeObject<T>(string fileName) where T : class
		{
			T objectOut = default;
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) {
				return objectOut;
			}
			try {
				_logger.Log($"Start deserializing settings {fileName}", ESyncLogLevel.Trace);
				using (FileStream fs = File.OpenRead(fileName)) {
					var dc = new XmlSerializer(typeof(T));
					objectOut = dc.Deserialize(fs) as T;
				}
			} catch (Exception ex) {
				_logger.LogError($"Failed deserializing settings {fileName}", ex, ESyncLogLevel.Warning);
			}
			return objectOut;
		}
		/// <summary>
		/// Any read error, or a file with fewer than two lines, counts as not old.
		/// </summary>
		private bool IsOldSettings(string path)
		{
			try {
				if (File.Exists(path)) {
					// Example: "<?xml ...?>" on line one and "<MelvimexSyncSettings ...>" on line
					// two gives true.
					var root_ln = File.ReadLines(path).Skip(1).FirstOrDefault();
					return root_ln?.Contains("MelvimexSyncSettings") ?? false;
				}
			} catch { }
			return false;
		}
		/// <summary>
		/// Requires settings.Sources to be non-null. Exchange sources get their variables object
		/// created if absent. Each "&lt;default&gt;" placeholder is then replaced with a concrete
		/// attribute name, and O365 changes two choices. For example, UserMobilePhoneVariable
		/// "&lt;default&gt;" becomes "" for O365 and "Mobile" otherwise.
		/// </summary>
		private void SanitizeSettings(SyncSettings settings)
		{
			if (string.IsNullOrWhiteSpace(settings.ProfileName)) {
				settings.ProfileName = "Default";
				settings.ProfileDescription = "This is the default sync profile. You can change the name if you want";
			}

			foreach (var src in settings.Sources) {
				if (src.SettingsType == EMelvimexLocalSyncSettingsType.Exchange &&
					src.ExchangeSyncVariables == null) {
					src.ExchangeSyncVariables = new ExchangeSyncVariables();
				}
				if (src.SettingsType == EMelvimexLocalSyncSettingsType.Exchange &&
					src.ExchangeSyncVariables != null) {
					ReplaceDefault(src.ExchangeSyncVariables, x => x.GroupInternalIdVariable, "<default>", "Guid");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.GroupNameVariable, "<default>", "DisplayName");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.GroupEmailAddressVariable, "<default>", "PrimarySmtpAddress");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.UserInternalIdVariable, "<default>", "Guid");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.UserMelvimexAccountKeyVariable, "<default>", src.ExchangeSettings.IsExchangeO365 ? "ExternalDirectoryObjectId" : "Guid");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.UserNameVariable, "<default>", "DisplayName");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.UserEmailAddressVariable, "<default>", "PrimarySmtpAddress");
					ReplaceDefault(src.ExchangeSyncVariables, x => x.UserMobilePhoneVariable, "<default>", src.ExchangeSettings.IsExchangeO365 ? "" : "Mobile");
					src.ExchangeSyncVariables.ServerVariablesList.Remove("<default>");
				}
				if (src.SettingsType == EMelvimexLocalSyncSettingsType.LDAP &&
					src.LdapSyncVariables == null) {
					src.LdapSyncVariables = new LdapSyncVariables();
				}
			}
		}
		/// <summary>
		/// The expression must be a direct property access such as x =&gt; x.Name, otherwise the
		/// casts throw. Only an exact match of from is replaced; other values are left alone.
		/// </summary>
		private void ReplaceDefault<T>(T source, Expression<Func<T, string>> outExpr, string from, string to)
		{
			var prop = (PropertyInfo)((MemberExpression)outExpr.Body).Member;
			if (prop.GetValue(source) as string == from) {
				prop.SetValue(source, to);
			}
		}
		/// <summary>
		/// Serializes to memory before touching the file, so a serializer failure leaves any
		/// existing file unchanged. A null object writes nothing. Errors are logged, not thrown.
		/// </summary>
		private void SerializeObject<T>(T serializableObject, string fileName)
		{
			if (serializableObject == null) return;
			try {
				_logger.Log($"Start serializing settings {fileName}", ESyncLogLevel.Trace);
				var xmlDoc = new XmlDocument();
				var serializer = new XmlSerializer(serializableObject.GetType());
				using (var stream = new MemoryStream()) {
					serializer.Serialize(stream, serializableObject);
					stream.Position = 0;
					xmlDoc.Load(stream);
					xmlDoc.Save(fileName);
					stream.Close();
				}
			} catch (Exception ex) {
				_logger.LogError($"Failed serializing settings {fileName}", ex, ESyncLogLevel.Warning);
			}
		}
	}
}
