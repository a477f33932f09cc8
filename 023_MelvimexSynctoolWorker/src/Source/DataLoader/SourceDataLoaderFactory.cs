/*
 * Builds the source-side workers for a sync run from the settings. One class serves several
 * ISourceFactory interfaces through explicit implementations. Each worker receives the shared
 * _factories registry, which lets it reach other factories. Loaders and mergers are picked by
 * switching on a settings enum. The sanitizer and the org-unit generator do not depend on the
 * source type.
 */
using System;
using System.Runtime.CompilerServices;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source.DataLoader.Excel;
using Melvimex.Synctool.Worker.Source.DataLoader.Exchange;
using Melvimex.Synctool.Worker.Source.DataLoader.LDAP;
using Melvimex.Synctool.Worker.Source.DataLoader.Mergers;
using Melvimex.Synctool.Worker.Source.DataLoader.RandomData;

namespace Melvimex.Synctool.Worker.Source.DataLoader
{
    internal class SourceDataLoaderFactory : FactoryBase<ISourceDataSanitizer>
                                            , ISourceFactory<ISourceOrgUnitGenerator>
                                            , ISourceFactory<ISourceDataLoader>
                                            , ISourceFactory<ISourceDataMerger>
                                            , ISourceFactory<ISourceExample>
    {
        /// <summary>
        /// The sanitizer takes only the overall sync settings, with no per-source settings, so one
        /// instance can serve any source.
        /// </summary>
        public override ISourceDataSanitizer Create(SyncSettings settings)
        {
            return new SourceDataSanitizer(settings, _factories);
        }

        /// <summary>
        /// Only Excel sources produce an example object; every other source type returns null, so
        /// callers must handle null.
        /// </summary>
        ISourceExample ISourceFactory<ISourceExample>.Create(SourceSettings source, SyncSettings settings)
        {
            if (source.SettingsType == EMelvimexLocalSyncSettingsType.Excel)
            {
                return new ExcelSourceDataLoader(source, settings, _factories);
            }
            return null;
        }

        /// <summary>
        /// An unlisted SettingsType yields null rather than an exception.
        /// </summary>
        ISourceDataLoader ISourceFactory<ISourceDataLoader>.Create(SourceSettings source, SyncSettings settings)
        {
            return source.SettingsType switch
            {
                EMelvimexLocalSyncSettingsType.Excel => new ExcelSourceDataLoader(source, settings, _factories),
                EMelvimexLocalSyncSettingsType.LDAP => new LDAPSourceDataLoader(source, settings, _factories),
                EMelvimexLocalSyncSettingsType.Exchange => new ExchangeSourceDataLoader(source, settings, _factories),
                EMelvimexLocalSyncSettingsType.Random => new RandomDataLoader(source, settings, _factories),
                _ => null
            };
        }

        ISourceOrgUnitGenerator ISourceFactory<ISourceOrgUnitGenerator>.Create(SourceSettings source, SyncSettings settings)
        {
            return new SourceOrgUnitGenerator(source, settings, _factories);
        }

        /// <summary>
        /// Any strategy other than KeepNew, KeepOld or Update falls through to the conflict merger,
        /// so this method never returns null.
        /// </summary>
        ISourceDataMerger ISourceFactory<ISourceDataMerger>.Create(SourceSettings source, SyncSettings settings)
        {
            return source.SourceMergeStrategy switch
            {
                ESourceMergeStrategy.KeepNew => new SourceDataMergerKeepNew(source, settings, _factories),
                ESourceMergeStrategy.KeepOld => new SourceDataMergerKeepOld(source, settings, _factories),
                ESourceMergeStrategy.Update => new SourceDataMergerUpdate(source, settings, _factories),
                _ => new SourceDataMergerConflict(source, settings, _factories)
            };
        }
    }
}
