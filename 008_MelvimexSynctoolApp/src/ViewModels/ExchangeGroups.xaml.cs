/*
 * Backs the Exchange groups page. Each time a source is set, it rebuilds a checklist of mailbox
 * types and a list of server field names. Ticking or unticking a box writes straight into the
 * source's Exchange settings. A defaults command fills the group id, name and email variables with
 * fixed property names and then notifies the view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ExchangeGroupsViewModel : SourceViewModelBase
    {
        private DelegateCommand _defaultsCommand;

        public DelegateCommand DefaultsCommand =>
            _defaultsCommand ?? (_defaultsCommand = new DelegateCommand(SetDefaults));

        public ObservableCollection<SelectableItem<string>> BoxTypesToSync { get; private set; } =
            new ObservableCollection<SelectableItem<string>>();

        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public ExchangeGroupsViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        /// <summary>
        /// Runs whenever a source is assigned, so both lists always reflect the source now shown.
        /// </summary>
        protected override void OnSourceSet(SourceSettings source)
        {
            BoxTypesToSync.Clear();
            // The checklist offers every default box type in sorted order, not just the stored
            // ones; each item carries the callback that keeps the stored list in step.
            BoxTypesToSync.AddRange(ExchangeSettings.GetDefaultBoxesToSync(true)
                .OrderBy(b => b)
                .Select(i => new SelectableItem<string>(i, BoxTypesToSyncSelected)));
            // The stored list only decides which of the offered types start ticked; stored types
            // missing from the defaults get no checkbox.
            BoxTypesToSync.ForEach(i => i.Selected = Source.ExchangeSettings.BoxTypesToSync.Contains(i.Item));

            FieldOptions.Clear();
            // A null variable list gives an empty dropdown instead of an exception.
            FieldOptions.AddRange(Source.ExchangeSyncVariables.ServerVariablesList ?? new List<string>());
        }

        /// <summary>
        /// Called by a SelectableItem when its tick changes: unticking removes the type from the
        /// stored list and ticking adds it.
        /// </summary>
        private void BoxTypesToSyncSelected(string item, bool selected)
        {
            if (!selected)
            {
                Source.ExchangeSettings.BoxTypesToSync.Remove(item);
                return;
            }

            Source.ExchangeSettings.BoxTypesToSync.Add(item);
        }

        private void SetDefaults()
        {
            if (Source.ExchangeSettings.IsExchangeO365)
            {
                Source.ExchangeSyncVariables.GroupInternalIdVariable = "Guid";
                Source.ExchangeSyncVariables.GroupNameVariable = "DisplayName";
                Source.ExchangeSyncVariables.GroupEmailAddressVariable = "PrimarySmtpAddress";
            }
            else
            {
                Source.ExchangeSyncVariables.GroupInternalIdVariable = "Guid";
                Source.ExchangeSyncVariables.GroupNameVariable = "DisplayName";
                Source.ExchangeSyncVariables.GroupEmailAddressVariable = "PrimarySmtpAddress";
            }

            // Raised on Source because the three values changed are nested inside it.
            RaisePropertyChanged(nameof(Source));
        }
    }
}
