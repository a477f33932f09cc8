/*
 * Starts a private slapd directory server for each test, seeds it with two people and one group,
 * and checks that the sync worker's LDAP source reads them back. The constructor writes a config
 * and an LDIF file into a fresh temporary folder, loads the data with slapadd, then launches slapd
 * on a free port. Dispose stops the server through its pid file and deletes the folder. The test
 * points an LDAP source at that port, maps directory attributes onto user and group fields, and
 * loads only that source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LDAPLibrary.Enums;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Xunit;

namespace Melvimex.Tests.Synctool
{
	/// <summary>
	/// Loads users and groups from a directory: Debian's slapd (package slapd), started on a free
	/// localhost port with a throwaway database.
	/// </summary>
	public class LdapSourceTests : IDisposable
	{
		/// <summary>
		/// A unique folder per instance keeps the database, pid file and profile of one run apart
		/// from any other.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "synctool-ldap-" + Guid.NewGuid().ToString("N"));
		private readonly int _port;

		public LdapSourceTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "db"));
			_port = Melvimex.Tests.Api.LocalBackend.FreePort();
			var config = Path.Combine(_dir, "slapd.conf");
			// The schema includes cover every object class used in data.ldif. The rootdn and
			// rootpw lines define the account the test binds with, and the pid file is how Dispose
			// finds the server.
			File.WriteAllText(config, string.Join("\n",
				"include /etc/ldap/schema/core.schema",
				"include /etc/ldap/schema/cosine.schema",
				"include /etc/ldap/schema/inetorgperson.schema",
				"modulepath /usr/lib/ldap",
				"moduleload back_mdb",
				$"pidfile {_dir}/slapd.pid",
				"database mdb",
				"suffix \"dc=example,dc=com\"",
				"rootdn \"cn=admin,dc=example,dc=com\"",
				"rootpw secret",
				$"directory {_dir}/db", ""));
			// The base entry comes first, then the two people, then a group whose member values
			// are their DNs. extensibleObject lets the group carry a mail attribute that
			// groupOfNames alone does not allow.
			var data = Path.Combine(_dir, "data.ldif");
			File.WriteAllText(data, string.Join("\n",
				"dn: dc=example,dc=com", "objectClass: dcObject", "objectClass: organization", "o: Example", "dc: example", "",
				"dn: uid=alice,dc=example,dc=com", "objectClass: person", "objectClass: organizationalPerson", "objectClass: inetOrgPerson", "uid: alice", "cn: Alice Example", "sn: Example", "mail: alice@example.com", "",
				"dn: uid=bob,dc=example,dc=com", "objectClass: person", "objectClass: organizationalPerson", "objectClass: inetOrgPerson", "uid: bob", "cn: Bob Example", "sn: Example", "mail: bob@example.com", "",
				"dn: cn=team,dc=example,dc=com", "objectClass: groupOfNames", "objectClass: extensibleObject", "cn: team", "mail: team@example.com",
				"member: uid=alice,dc=example,dc=com", "member: uid=bob,dc=example,dc=com", ""));
			// slapadd writes straight into the database files, so it runs before slapd opens them.
			Run("/usr/sbin/slapadd", $"-f {config} -l {data}");
			// slapd detaches into the background and its launcher exits, so Run can wait for it
			// and then pause.
			Run("/usr/sbin/slapd", $"-f {config} -h ldap://127.0.0.1:{_port}/");
		}

		public void Dispose()
		{
			var pidFile = Path.Combine(_dir, "slapd.pid");
			if (File.Exists(pidFile))
			{
				var slapd = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim()));
				slapd.Kill();
				// Waiting for the exit lets the process let go of the database files before the
				// folder is deleted.
				slapd.WaitForExit(5000);
			}
			Directory.Delete(_dir, true);
		}

		[Fact]
		public async Task UsersAndGroupsWithMembersAreLoaded()
		{
			var worker = new SyncWorker();
			var logger = new DebugLogger(ESyncLogLevel.Error);
			worker.Initialize(logger, null, new ApplicationSettings { IgnoreVersionChecker = true });
			var settings = worker.CreateNewSettings(Path.Combine(_dir, "profile.xml"));
			var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.LDAP);
			source.LdapSyncSettings.AdminMode = LDAPAdminMode.Admin;
			source.LdapSyncSettings.LdapAdminUserSn = "cn=admin,dc=example,dc=com";
			source.LdapSyncSettings.LdapAdminPassword = "secret";
			source.LdapSyncSettings.LdapServerLocation = "127.0.0.1";
			source.LdapSyncSettings.LdapServerPort = _port.ToString();
			source.LdapSyncSettings.LdapSearchBaseDn = "dc=example,dc=com";
			// The filter matches both people and the group, so one search returns all three
			// entries.
			source.LdapSyncSettings.LdapSearchQuery = "(|(objectClass=inetOrgPerson)(objectClass=groupOfNames))";
			var variables = source.LdapSyncVariables;
			// Users and groups both take their address from mail and their name from cn. Users are
			// keyed by uid and groups by cn.
			variables.EmailAddressLdapVariable = variables.GroupEmailAddressLdapVariable = "mail";
			variables.NameLdapVariable = variables.GroupNameLdapVariable = "cn";
			variables.InternalIdLdapVariable = "uid";
			variables.GroupInternalIdLdapVariable = "cn";
			variables.MembersLdapVariable = "member";
			variables.GetGroups = true;
			settings.Sources.Add(source);
			var process = worker.CreateProcess(settings);
			var progress = new SyncProgress(logger, null);

			// The loaded result is stored in process.Sources, keyed by this source settings
			// object.
			await process.LoadSource(source, progress);

			// The error log becomes the failure message, so a failed bind or search shows its
			// cause.
			Assert.False(progress.HasFatalError, string.Join("\n", progress.ErrorLog.Select(e => e.Message + " " + e.Details)));
			var loaded = process.Sources[source];
			// Addresses are sorted before the comparison because the directory does not fix the
			// order of results.
			Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, loaded.Users.Select(u => u.PrimaryEmailAddress.Canonical).OrderBy(e => e));
			Assert.Equal("Alice Example", loaded.Users.Single(u => u.InternalId == "alice").Name);
			var team = Assert.Single(loaded.Groups);
			Assert.Equal("team@example.com", team.PrimaryEmailAddress.Canonical);
			// Members come back as user objects, so the group's member DNs must have been matched
			// to alice and bob.
			Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, team.Members.Select(m => m.PrimaryEmailAddress.Canonical).OrderBy(e => e));
		}

		/// <summary>
		/// Runs a program to completion and fails the test, quoting its stderr, if the program is
		/// missing or exits non-zero.
		/// </summary>
		private static void Run(string program, string arguments)
		{
			Assert.True(File.Exists(program), program + " is missing: the LDAP tests need Debian's slapd package");
			using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }))
			{
				// Stderr is read to the end before waiting; waiting first could block once the
				// pipe buffer fills.
				var errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, program + ": " + errors);
			}
			// The slapd daemon may still be opening its listener after its launcher returns, so
			// half a second passes before use; slapadd needs no pause.
			Thread.Sleep(program.EndsWith("slapd") ? 500 : 0);
		}
	}
}
