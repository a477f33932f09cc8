/*
 * Loads users and groups from Exchange through a PowerShell command object and turns mailboxes
 * into sync resources. LoadImpl runs a chain of weighted steps: connect, fetch all mailboxes,
 * split them into shared and user candidates, build a name mapping, expand members for each
 * candidate, create groups and users, add org units, then close. Permission and membership
 * commands return names, which are resolved back to mailboxes through the name mapping and cached
 * per mailbox for the run. The mapping must be built before any member lookup, and _commands must
 * be set before mailboxes are fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
	partial class ExchangeSourceDataLoader : SourceWorkerBase, ISourceDataLoader, IDisposable
	{
		/// <summary>
		/// Length of the random password given to users when the account key variable is blank or
		/// set to generated-password.
		/// </summary>
		private const int _passwordLenght = 24;
		/// <summary>
		/// Resolved permission holders per mailbox; LoadImpl clears it at the start of each load so
		/// results from an earlier run are not reused.
		/// </summary>
		private Dictionary<ExchangeMailBox, List<ExchangeMailBox>> _permissionCache = new Dictionary<ExchangeMailBox, List<ExchangeMailBox>>();
		/// <summary>
		/// Maps each unique name of a mailbox to that mailbox, ignoring case; names found on more
		/// than one mailbox are taken out by CreateNameMapping.
		/// </summary>
		private readonly Dictionary<string, ExchangeMailBox> _userNameMapping = new Dictionary<string, ExchangeMailBox>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Each entry yields one possible lookup key of a mailbox; CreateNameMapping skips null or
		/// blank values.
		/// </summary>
		private readonly Dictionary<string, Func<ExchangeMailBox, string>> _nameMapExtractors = new Dictionary<string, Func<ExchangeMailBox, string>>()
		{
			{ nameof(ExchangeMailBox.UserPrincipalName),  (b) => b.UserPrincipalName },
			{ nameof(ExchangeMailBox.Name),               (b) => b.Name },
			{ nameof(ExchangeMailBox.EmailAddress),       (b) => b.EmailAddress?.Original },
			{ nameof(ExchangeMailBox.SamAccountName),     (b) => b.SamAccountName },
			{ nameof(ExchangeMailBox.DistinguishedName),  (b) => b.Fields.Get(nameof(ExchangeMailBox.DistinguishedName)) }
		};

		/// <summary>
		/// Set by a load step or by TestConnection; GetAllMailBoxes and GetMailboxPermissions read
		/// it, so it must be set before they run.
		/// </summary>
		private IPowershellExchangeCommands _commands;
		public ExchangeSourceDataLoader(SourceSettings source, SyncSettings settings, TypeRegistery factories) : base(source, settings, factories) { }

		/// <summary>
		/// Disposes the command object and clears the field, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (_commands != null)
			{
				_commands.Dispose();
				_commands = null;
			}
		}

		public async Task<SourceResources> Load(ISyncProgress progress)
		{
			return await Task.Run(() => LoadImpl(progress));
		}

		public async Task<bool> TestConnection(ISyncProgress progress)
		{
			return await Task.Run(() =>
			{
				// The new command object goes into the field so GetAllMailBoxes can use it, and it
				// is disposed when the block ends.
				using (_commands = _factories.Create<IPowershellExchangeCommands>(_source, _settings))
				{
					_commands.InitializeConnection(progress);
					if (progress.CanContinue)
					{
						var mailBoxes = GetAllMailBoxes(progress);
						if (progress.CanContinue)
						{
							// Every distinct field name seen on any mailbox; boxes with fields {A,
							// B} and {B, C} give A, B, C.
							var serverVariables = mailBoxes
								.SelectMany(m => m.Fields.Keys)
								.Distinct()
								.ToList();

							// The offered variable list is the defaults followed by the server
							// field names, sorted alphabetically.
							_source.ExchangeSyncVariables.ServerVariablesList = ExchangeSyncVariables.DefaultVariablesList
								.Concat(serverVariables).
								OrderBy(o => o)
								.ToList();
						}
					}
					// False when the connection or the mailbox fetch stopped the progress.
					return progress.CanContinue;
				}
			});

		}
		/// <summary>
		/// The group's id, name and address come from the fields the sync variables name; a group
		/// is active only when it has at least one member, and a repeated member is kept once.
		/// </summary>
		private ExchangeGroup CreateGroup(ExchangeMailBox group, IEnumerable<ExchangeMailBox> members)
		{
			var result = new ExchangeGroup()
			{
				InternalId = group.Fields.Get(_source.ExchangeSyncVariables?.GroupInternalIdVariable),
				Name = group.Fields.Get(_source.ExchangeSyncVariables?.GroupNameVariable),
				PrimaryEmailAddress = EmailAddress.CreateValid(group.Fields.Get(_source.ExchangeSyncVariables?.GroupEmailAddressVariable)),
				Aliases = group.Aliases,
				IsActive = members.Any(),
				Members = members.Distinct().Select(u => new ExchangeMemberUser
				{
					PrimaryEmailAddress = u.EmailAddress,
					OriginalMailBox = u
				}).Cast<Resource>().ToList(),
				OriginalMailBox = group,
			};
			return result;
		}

		/// <summary>
		/// The permission holders passed in become the user's delegate addresses.
		/// </summary>
		private ExchangeUser CreateUser(ExchangeMailBox user, IEnumerable<ExchangeMailBox> delegates)
		{
			var result = new ExchangeUser()
			{
				InternalId = user.Fields.Get(_source.ExchangeSyncVariables?.UserInternalIdVariable),
				Name = user.Fields.Get(_source.ExchangeSyncVariables?.UserNameVariable),
				IsActive = user.Fields.Get("AccountDisabled")?.Equals("False") ?? true,
				PrimaryEmailAddress = EmailAddress.CreateValid(user.Fields.Get(_source.ExchangeSyncVariables?.UserEmailAddressVariable)),
				SsoAccountKey = _source.ExchangeSyncVariables.UserMelvimexAccountKeyAsBase64 ? ConvertGuidToBase64(user.Fields.Get(_source.ExchangeSyncVariables?.UserMelvimexAccountKeyVariable)) : user.Fields.Get(_source.ExchangeSyncVariables?.UserMelvimexAccountKeyVariable),
				Password = _source.ExchangeSyncVariables?.UserMelvimexAccountKeyVariable == "generated-password" || string.IsNullOrEmpty(_source.ExchangeSyncVariables?.UserMelvimexAccountKeyVariable) ? GeneratePassword(_passwordLenght) : user.Fields.Get(_source.ExchangeSyncVariables?.UserMelvimexAccountKeyVariable),
				PhoneNumber = PhoneNumber.From(user.Fields.Get(_source.ExchangeSyncVariables?.UserMobilePhoneVariable), _source.DefaultPhoneRegion),
				Aliases = user.Aliases,
				Delegates = delegates.Select(m => m.EmailAddress).ToList(),
				OriginalMailBox = user
			};
			return result;
		}

		/// <summary>
		/// Keeps every box when filtering is off or the filter text is blank; otherwise keeps a box
		/// when the match result equals AsPositiveFilter, so a positive filter keeps matches and a
		/// negative one keeps non-matches.
		/// </summary>
		private bool FilterBox(ExchangeMailBox mailBox)
		{
			if (_source.ExchangeSettings.ApplyFilter && !string.IsNullOrWhiteSpace(_source.ExchangeSettings.FilterText))
			{
				// This option filters on the box's own email address instead of a field.
				if (_source.ExchangeSettings.FilterVariable == "Shared mailbox email address")
				{
					return FilterUtils.MatchesCriteria(mailBox.EmailAddress.Original, _source.ExchangeSettings.FilterText) == _source.ExchangeSettings.AsPositiveFilter;
				}
				if (!string.IsNullOrWhiteSpace(_source.ExchangeSettings.FilterVariable))
				{
					// A missing field is matched as an empty string.
					return FilterUtils.MatchesCriteria(mailBox.Fields.Get(_source.ExchangeSettings.FilterVariable) ?? "", _source.ExchangeSettings.FilterText) == _source.ExchangeSettings.AsPositiveFilter;
				}
			}
			// Also reached when filtering is on but no filter variable is set.
			return true;
		}

		private List<ExchangeMailBox> FilterSharedBoxes(List<ExchangeMailBox> mailboxes)
		{
			// Group candidates must be shared, of a configured recipient type, and pass the
			// filter.
			return mailboxes.Where(b => b.IsShared).Where(b => _source.ExchangeSettings.BoxTypesToSync.Contains(b.RecipientType)).Where(FilterBox).ToList();
		}

		private List<ExchangeMailBox> FilterUserBoxes(List<ExchangeMailBox> mailboxes)
		{
			// User candidates need a configured recipient type and a valid address; IsShared is
			// not checked here.
			return mailboxes.Where(b => _source.ExchangeSettings.UserBoxTypesToSync.Contains(b.RecipientType)).Where(b => b.EmailAddress.IsValid).Where(FilterBox).ToList();
		}

		private List<ExchangeMailBox> GetAllMailBoxes(ISyncProgress progress)
		{
			var result = _commands.GetMailbox(_source.ExchangeSettings.OuFilter, progress);
			// Remote mailboxes are fetched only for setups that are not O365; both kinds of
			// distribution group are always added.
			if (!_source.ExchangeSettings.IsExchangeO365)
			{
				result.AddRange(_commands.GetRemoteMailbox(_source.ExchangeSettings.OuFilter, progress));
			}
			result.AddRange(_commands.GetDistributionGroup(_source.ExchangeSettings.OuFilter, progress));
			result.AddRange(_commands.GetDynamicDistributionGroup(_source.ExchangeSettings.OuFilter, progress));
			return result;
		}

		/// <summary>
		/// Replaces mail-enabled universal distribution and security groups among a box's
		/// permission holders with their own members, recursively. visited holds only the current
		/// path: a box already on it returns nothing, which stops cycles such as A to B to A, and
		/// each box is removed once its subtree is done, so the same group can still be expanded
		/// under another branch.
		/// </summary>
		private List<ExchangeMailBox> GetMembers(ExchangeMailBox mailBox, ISyncProgress progress, HashSet<ExchangeMailBox> visited = null)
		{
			if (visited == null)
			{
				visited = new HashSet<ExchangeMailBox>();
			}
			if (visited.Contains(mailBox))
			{
				return new List<ExchangeMailBox>();
			}
			visited.Add(mailBox);

			var result = GetMailboxPermissions(mailBox, progress).
				SelectMany(m => GetSubMembers(m, progress, visited)).Distinct().ToList();

			visited.Remove(mailBox);

			return result;
		}

		/// <summary>
		/// The boxes that hold a permission on the box or are its members, from every command the
		/// settings enable, looked up by name in the mapping and cached for the run.
		/// </summary>
		private List<ExchangeMailBox> GetMailboxPermissions(ExchangeMailBox mailBox, ISyncProgress progress)
		{
			if (_permissionCache.TryGetValue(mailBox, out var cached))
			{
				return cached;
			}
			var settings = _source.ExchangeSettings;
			// Each command gets the distinguished name if present, else the original address, else
			// the name.
			var identity = mailBox.DistinguishedName ?? mailBox.EmailAddress?.Original ?? mailBox.Name;
			// The mailbox permission command always runs; each of the others runs only when its
			// setting is enabled.
			var names = _commands.GetMailboxPermission(identity, progress).Items
				.Concat(settings.GetADPermissionSendAs ? _commands.GetADPermissionSendAs(identity, progress).Items : new List<string>())
				.Concat(settings.GetDistributionGroupMember ? _commands.GetDistributionGroupMember(identity, progress).Items : new List<string>())
				.Concat(settings.GetADGroupMember ? _commands.GetADGroupMember(identity, progress).Items : new List<string>())
				.Concat(settings.GetRecipient ? _commands.GetRecipient(identity, progress).Items : new List<string>());
			// Names that are not in the mapping, including names dropped as duplicates, are
			// discarded without a message.
			var result = names.WhereNotNull().Select(n => _userNameMapping.Get(n)).WhereNotNull().Distinct().ToList();
			// Stored even when empty, so a later lookup of the same box reuses it instead of
			// running the commands again.
			_permissionCache[mailBox] = result;
			return result;
		}

		private List<ExchangeMailBox> GetSubMembers(ExchangeMailBox mailBox, ISyncProgress progress, HashSet<ExchangeMailBox> visited)
		{
			// Only shared boxes of the two universal group types are expanded; any other holder,
			// including other shared types, is returned as itself.
			if (mailBox.IsShared)
			{
				if (mailBox.RecipientType == "MailUniversalDistributionGroup"
					|| mailBox.RecipientType == "MailUniversalSecurityGroup")
				{
					return GetMembers(mailBox, progress, visited);
				}
			}
			return new List<ExchangeMailBox>() { mailBox };
		}

		private async Task<SourceResources> LoadImpl(ISyncProgress progress)
		{
			progress.ReportStatus("Retrieving groups from Exchange", EEventId.ExchangeLoadGroups);
			_permissionCache.Clear();

			List<ExchangeMailBox> mailboxes = null;
			List<ExchangeMailBox> sharedBoxes = null;
			List<ExchangeMailBox> userBoxes = null;

			var result = new SourceResources();
			// Steps run in order, weighted for progress. When groups or users are off, their step
			// still runs on an empty list with weight zero.
			await CreateSteps()
				// Connect to Exchange
				.AddStep<IPowershellExchangeCommands>(0.5, _source, (c, p) => c.InitializeConnection(p), shared: false)
				.AddStep<IPowershellExchangeCommands>(0, _source, (c, _) => _commands = c, shared: false)
				// Get all boxes
				.AddStep(1.0, (p) => mailboxes = GetAllMailBoxes(p), shared: false)
				// Filter some boxes
				.AddStep(0.1, (_) => sharedBoxes = _source.ExchangeSettings.GetGroups ? FilterSharedBoxes(mailboxes) : new List<ExchangeMailBox>())
				.AddStep(0.1, (_) => userBoxes = _source.ExchangeSettings.GetUsers ? FilterUserBoxes(mailboxes) : new List<ExchangeMailBox>())
				// Create name mapping
				.AddStep(0.5, (p) => CreateNameMapping(p, mailboxes), shared: false)

				// Create groups
				.AddStep(_source.ExchangeSettings.GetGroups ? 5 : 0, p => result.Groups = CreateGroupsWithMembers(p, sharedBoxes))

				// Create Users
				.AddStep(_source.ExchangeSettings.GetUsers ? 5 : 0, p => result.Users = CreateUsers(p, userBoxes))
				.As<FactorySteps>()
				// Extend org unit
				.AddStep<ISourceOrgUnitGenerator>(0.5, _source, (o, p) => o.AddOrganizationalUnit(result, p))

				.AddStep<IPowershellExchangeCommands>(0.1, _source, (c, p) => c.CloseConnection(p), shared: false)
				.Go(progress);

			return result;
		}

		/// <summary>
		/// Each mailbox adds its distinct non-blank names. A name already mapped to an earlier box
		/// is removed from the map and kept in doubleNames, so neither box can be found by it and
		/// later boxes skip it. Two boxes both named Sales leave Sales unmapped, and a third Sales
		/// is ignored.
		/// </summary>
		private void CreateNameMapping(ISyncProgress progress, List<ExchangeMailBox> mailboxes)
		{
			_userNameMapping.Clear();
			var doubleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var box in mailboxes)
			{
				var kvs = _nameMapExtractors.Select(kv => (key: kv.Key, name: kv.Value(box)))
					.WhereNot(kv => string.IsNullOrWhiteSpace(kv.name))
					.WhereNot(kv => doubleNames.Contains(kv.name)).ToList();

				var nms = kvs.Select(kv => kv.name).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

				var doubles = kvs.Where(kv => _userNameMapping.ContainsKey(kv.name)).ToList();
				if (doubles.Any())
				{
					doubleNames.AddRange(doubles.Select(kv => kv.name));
					doubles.Select(kv => kv.name).ForEach(n => _userNameMapping.Remove(n));
					doubles.Select(kv => kv.name).ForEach(n => nms.Remove(n));

					_logger.Log("Duplication in name mapping for name(s): " + doubles.Select(kv => kv.key + ":" + kv.name).Stringify(", ") + ", some members may be missing!",
						ESyncLogLevel.Trace);
				}
				// Add cannot meet an existing key here, since every name left in nms is missing
				// from the map.
				nms.ForEach(n => _userNameMapping.Add(n, box));
			}
		}

		/// <summary>
		/// Returns null when progress stops partway, dropping the groups built so far. Groups
		/// without a valid primary address are removed afterwards and reported as a non-fatal
		/// error.
		/// </summary>
		private List<Group> CreateGroupsWithMembers(ISyncProgress p, List<ExchangeMailBox> sharedBoxes)
		{
			var progress = new CountProgress(p, sharedBoxes.Count);
			var result = new List<ExchangeGroup>();
			foreach (var mailBox in sharedBoxes)
			{
				progress.ReportStatus($"Getting Exchange members for {mailBox.EmailAddress}", EEventId.ExchangeLoadMembers);
				var members = GetMembers(mailBox, progress);
				progress++;
				if (!progress.CanContinue)
				{
					return null;
				}
				result.Add(CreateGroup(mailBox, members));
			}
			if (result.RemoveAll(g => (g.PrimaryEmailAddress?.IsValid != true)) > 0)
			{
				progress.ReportError("Some groups have no valid primary email address mapping", false, EEventId.ExchangeLoadGroupsError, "");
			}

			return result.Cast<Group>().ToList();
		}

		/// <summary>
		/// Works like CreateGroupsWithMembers, but the permission holders found by GetMembers
		/// become the user's delegates, and users without a valid address are removed.
		/// </summary>
		private List<User> CreateUsers(ISyncProgress p, List<ExchangeMailBox> userBoxes)
		{
			var progress = new CountProgress(p, userBoxes.Count);
			var result = new List<User>();
			foreach (var mailBox in userBoxes)
			{
				progress.ReportStatus($"Getting Exchange delegations for {mailBox.EmailAddress}", EEventId.ExchangeLoadMembers);
				var members = GetMembers(mailBox, progress);
				progress++;
				if (!progress.CanContinue)
				{
					return null;
				}
				result.Add(CreateUser(mailBox, members));
			}
			if (result.RemoveAll(g => (g.PrimaryEmailAddress?.IsValid != true)) > 0)
			{
				progress.ReportError("Some users have no valid primary email address mapping", false, EEventId.ExchangeLoadUsersError, "");
			}
			return result;
		}
	}
}
