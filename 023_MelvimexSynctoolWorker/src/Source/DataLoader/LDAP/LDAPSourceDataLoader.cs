/*
 * Loads users and groups from an LDAP source as a chain of weighted steps, each one run through a
 * component from the factory registry. Load reads the raw objects and maps their members, then
 * maps and filters users and groups, builds the resource set and finally adds organizational
 * units. The locals captured by the step lambdas carry data from one step to the next, so the step
 * order matters. TestConnection reads the objects once and refreshes the attribute names offered
 * for the source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    class LDAPSourceDataLoader : SourceWorkerBase, ISourceDataLoader
    {
        public LDAPSourceDataLoader(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        public void Dispose()
        {
        }

        public async Task<SourceResources> Load(ISyncProgress progress)
        {
            List<LDAPObject> objects = null;
            List<LDAPUser> users = null;
            List<LDAPGroup> groups = null;
            SourceResources resources = null;
            // The first argument weights each step; the LDAP read gets 4 of the 9.1 total.
            var steps = CreateSteps()
                .AddStep<ILDAPConnection>(4, _source, (f, p) => objects = f.GetObjects(p))
                .AddStep<ILDAPMemberMapper>(1, _source, (f, p) => objects = f.MapMembers(objects, p))
                .AddStep<ILDAPDataMapper>(1, _source, (f, p) => users = f.MapUsers(objects, p))
                .AddStep<ILDAPFilter>(.5, _source, (f, p) => users = f.Filter(users, p).Cast<LDAPUser>().ToList())
                .AddStep<ILDAPDataMapper>(1, _source, (f, p) => groups = f.MapGroups(objects, p))
                .AddStep<ILDAPFilter>(.5, _source, (f, p) => groups = f.Filter(groups, p).Cast<LDAPGroup>().ToList())
                .AddStep(.1, (p) => //no step factory needed
                {
                    resources = new SourceResources
                    {
                        Users = _source.LdapSyncVariables.GetUsersAsGroups ? new List<User>() : users.Cast<User>().ToList(),
                        Groups = _source.LdapSyncVariables.GetGroups ? groups.Cast<Group>().ToList() : new List<Group>(),
                    };
                })
                .As<FactorySteps>()
                .AddStep<ISourceOrgUnitGenerator>(1, _source, (f, p) => f.AddOrganizationalUnit(resources, p))
                ;

            await steps.Go(progress);

            return resources;
        }

        public async Task<bool> TestConnection(ISyncProgress progress)
        {
            var connection = _factories.Create<ILDAPConnection>(_source, _settings);

            // The read runs on its own task and reports into a sub-progress spanning 0 to 0.4.
            var r = await Task.Factory.StartNew(() => connection.GetObjects(new SubSyncProgress(progress, 0, .4)));
            if (progress.CanContinue)
            {
                var attributes = r.SelectMany(o => o.Attributes.Keys).Distinct().ToList();
                // The result is the default variables followed by every distinct attribute name
                // seen, sorted; Distinct covers only the server attributes, so names already among
                // the defaults appear twice.
                _source.LdapSyncVariables.ServerVariablesList = Settings.Current.LdapSyncVariables.DefaultVariablesList
                    .Concat(attributes)
                    .OrderBy(o => o)
                    .ToList();
                return true;
            }

            // This line is reached when progress cannot continue after the read, and CanContinue
            // is read again here.
            return progress.CanContinue;
        }
    }
}
