/*
 * Creates the LDAP source workers through one explicit interface implementation per worker
 * contract, each handing the registry's factories on to the new instance.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    using Melvimex.Synctool.Worker.Infrastructure;
    using Melvimex.Synctool.Worker.Settings.Current;

    internal class LDAPFactories : FactoryBase, ISourceFactory<ILDAPConnection>,
        ISourceFactory<ILDAPDataMapper>,
        ISourceFactory<ILDAPFilter>,
        ISourceFactory<ILDAPMemberMapper>
    {
        ILDAPConnection ISourceFactory<ILDAPConnection>.Create(SourceSettings source, SyncSettings settings)
        {
            return new LDAPConnection(source, settings, this._factories);
        }

        ILDAPDataMapper ISourceFactory<ILDAPDataMapper>.Create(SourceSettings source, SyncSettings settings)
        {
            return new LDAPDataMapper(source, settings, this._factories);
        }

        /// <summary>
        /// The source's ApplyFilter flag picks between the real filter and LDAPFilterNone, so
        /// turning filtering off swaps the implementation rather than passing a flag into it.
        /// </summary>
        ILDAPFilter ISourceFactory<ILDAPFilter>.Create(SourceSettings source,
                                                       SyncSettings settings)
        {
            return source.LdapSyncVariables.ApplyFilter
                       ? new LDAPFilter(source, settings, this._factories)
                       : new LDAPFilterNone(
                           source,
                           settings,
                           this
                               ._factories);
        }

           ILDAPMemberMapper ISourceFactory<ILDAPMemberMapper>.Create(SourceSettings source, SyncSettings settings)
           {
               return new LDAPMemberMapper(source, settings, this._factories);
           }
    }
}
