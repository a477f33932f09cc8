/*
 * Assigns an organizational-unit id to every loaded user and group. The rule is chosen once in the
 * constructor from the source's selection mode: the email domain, a fixed custom name, or the
 * existing id with "/" used for a blank one.
 */
using System;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader
{
    internal class SourceOrgUnitGenerator : SourceWorkerBase, ISourceOrgUnitGenerator
    {
        private readonly Func<Resource, string> _orgGenerator;

        public SourceOrgUnitGenerator(SourceSettings source, SyncSettings settings, TypeRegistery factories)
                                    : base(source, settings, factories)
        {
            // The rule is fixed at construction, so changing OrgUnitSelectionMode later has no
            // effect on this instance.
            _orgGenerator = source.OrgUnitSelectionMode switch
            {
                EOrganizationalUnitSelectionMode.DomainName => (Resource u) => DomainFromEmail(u.PrimaryEmailAddress),
                EOrganizationalUnitSelectionMode.Custom => (Resource _) => source.CustomOrgUnitName,
                _ => (Resource u) => string.IsNullOrWhiteSpace(u.OrganizationalUnitId) ? "/" : u.OrganizationalUnitId,
            };
        }

        public void AddOrganizationalUnit(SourceResources source, ISyncProgress progress)
        {
            try
            {   
                // Existing ids are overwritten. If a rule throws, the loop stops, items already
                // processed keep their new id, and the failure is reported instead of rethrown.
                source.Users.ForEach(u => u.OrganizationalUnitId = _orgGenerator.Invoke(u));
                source.Groups.ForEach(u => u.OrganizationalUnitId = _orgGenerator.Invoke(u));
            }
            catch (Exception ex)
            {
                progress.ReportError("Adding organizational units failed", true, EEventId.OrganizationalUnitError, ex.ToString());
            }
        }

        /// <summary>
        /// Takes the text after the last '@' in the canonical address; an address without '@'
        /// returns the whole string.
        /// </summary>
        private string DomainFromEmail(EmailAddress email)
        {
            return email.Canonical.Split('@').Last();
        }
    }
}
