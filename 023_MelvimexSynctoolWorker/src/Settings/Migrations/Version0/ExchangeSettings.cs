/*
 * Describes a legacy Exchange source as read from an old XML profile. The admin password has a
 * legacy encrypted field and a V2 field. AdminPWDecrypted hides the difference from the migrator.
 * The constructor and property initializers supply defaults that remain whenever a file omits
 * those elements, because XmlSerializer constructs the object first and then sets only the
 * elements present.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0;

public class ExchangeSettings
{
    [DefaultValue(null)]
    [XmlIgnore]
    public string AdminPWDecrypted
	{
		// Resolution order is as follows. If the legacy field is non-blank, its decrypted value is
		// returned, or its raw text if decryption throws. Otherwise a non-blank V2 value is
		// returned as-is. Otherwise an empty string is returned, never null.
		get
		{
			try {
				return string.IsNullOrWhiteSpace(ExchangeAdminUserPassword)
					? (string.IsNullOrWhiteSpace(ExchangeAdminUserPasswordV2)
						? string.Empty
						: ExchangeAdminUserPasswordV2)
					: EncryptionUtils.Decrypt(ExchangeAdminUserPassword);
			} catch { return ExchangeAdminUserPassword; }
		}
		// Writes only the V2 field, storing the value as given.
		set => ExchangeAdminUserPasswordV2 = value;
    }

	public bool ApplyFilter { get; set; }
	[DefaultValue(null)]
	public List<string> BoxTypesToSync { get; set; }
	[DefaultValue(null)]
	public string CustomOrgUnitName { get; set; }
	[DefaultValue(false)]
	public bool EnableOrgUnitAssignment { get; set; }
	[DefaultValue(null)]
	public string ExchangeAdminUserName { get; set; }
	[DefaultValue(null)]
	public string ExchangeAdminUserPassword { get; set; }
	[DefaultValue(null)]
	public string ExchangeAdminUserPasswordV2 { get; set; }
	[DefaultValue(null)]
	public string ExchangeApplicationId { get; set; }
	[DefaultValue(null)]
	public string ExchangeCertificateLocation { get; set; }
	[DefaultValue(null)]
	public string ExchangeCertificatePassword { get; set; }
	[DefaultValue(false)]
	public bool ExchangeisO365 	{ get; set; }
	[DefaultValue(false)]
	public bool ExchangeisO365Certificate	{ get; set; }
	[DefaultValue(null)]
	public string ExchangeOrganization  { get; set; }
	[DefaultValue(null)]
	public string ExchangeServerLocation  { get; set; }

	public bool AsPositiveFilter { get; set; } = true;
	public string FilterText { get; set; }
	public string FilterVariable { get; set; }

	[DefaultValue(OrganizationalUnitSelectionMode.DomainName)]
	public OrganizationalUnitSelectionMode OrgUnitSelectionMode { get; set; }
	[DefaultValue(null)]
	public string OuFilter { get; set; }

	[DefaultValue(false)]
	public bool SyncUserMailboxes { get; set; }
	[DefaultValue(false)]
	public bool UseKerberos { get; set; }

	/// <summary>
	/// Returns a new list on every call, so callers may modify it without affecting later calls.
	/// </summary>
	public static List<string> GetDefaultSharedBoxesToSync()
	{
		return new List<string>() {
			"GroupMailbox",
			"LegacyMailbox",
			"ResourceMailbox",
			"RoomMailbox",
			"SchedulingMailbox",
			"SharedMailbox",
			"TeamMailbox",
			"EquipmentMailbox",
			"MailUniversalSecurityGroup",
			"DistributionGroup",
			"DynamicDistributionGroup",
		};
	}
	/// <summary>
	/// Supplies the FilterVariable default, which remains whenever the XML has no FilterVariable
	/// element.
	/// </summary>
	public ExchangeSettings()
	{
		FilterVariable = "Shared mailbox email address";
	}
}
