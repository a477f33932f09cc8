/*
 * Manages the ordered list of sync sources. Each SourceSettings in the current settings is wrapped
 * in a selectable item for display. The add, duplicate, delete and move commands change both the
 * wrapped list and Settings.Sources together. After each successful change, a
 * CurrentSettingsChangedEvent with the settings is published. Selection changes call back into
 * UpdateCommands, which re-evaluates the commands that need a selected item.
 */
using Prism.Events;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels;

internal class SourcesViewModel : SettingsViewModelBase
{
    private readonly IEventAggregator _eventAggregator;
    private DelegateCommand? _addExcelCommand;
    private DelegateCommand? _addExchangeCommand;
    private DelegateCommand? _addRandomCommand;
    private DelegateCommand? _addLdapCommand;
    private DelegateCommand? _deleteCommand;
    private DelegateCommand? _downCommand;
    private DelegateCommand? _duplicateCommand;
    private DelegateCommand? _upCommand;

    public DelegateCommand AddExcelCommand => _addExcelCommand ??= new DelegateCommand(AddExcel);
    public DelegateCommand AddExchangeCommand => _addExchangeCommand ??= new DelegateCommand(AddExchange);
    public DelegateCommand AddRandomCommand => _addRandomCommand ??= new DelegateCommand(AddRandom);
    public DelegateCommand AddLdapCommand => _addLdapCommand ??= new DelegateCommand(AddLdap);
    /// <summary>
    /// These four commands are enabled only while some wrapped source is marked selected.
    /// </summary>
    public DelegateCommand DeleteCommand => _deleteCommand ??= new DelegateCommand(Delete, () => Sources.Any(s => s.Selected));
    public DelegateCommand DownCommand => _downCommand ??= new DelegateCommand(MoveUp, () => Sources.Any(s => s.Selected));
    public DelegateCommand DuplicateCommand => _duplicateCommand ??= new DelegateCommand(Duplicate, () => Sources.Any(s => s.Selected));
    public DelegateCommand UpCommand => _upCommand ??= new DelegateCommand(MoveDown, () => Sources.Any(s => s.Selected));
    public ObservableCollection<SelectableItem<SourceSettings>> Sources { get; set; } = new ObservableCollection<SelectableItem<SourceSettings>>();

    public SourcesViewModel(ISyncSettingService settingService, IEventAggregator eventAggregator) : base(settingService)
    {
        _eventAggregator = eventAggregator;
        // All edits below go to the source list of the settings object the service returns as
        // current.
        Settings = _settingService.Current;
        BuildSources(null);
    }

    private void AddExcel()
    {
        AddSource(SourceSettings.Create(EMelvimexLocalSyncSettingsType.Excel));
    }

    private void AddExchange()
    {
        AddSource(SourceSettings.Create(EMelvimexLocalSyncSettingsType.Exchange));
    }

    private void AddLdap()
    {
        AddSource(SourceSettings.Create(EMelvimexLocalSyncSettingsType.LDAP));
    }

    private void AddRandom()
    {
        AddSource(SourceSettings.Create(EMelvimexLocalSyncSettingsType.Random));
    }

    private void AddSource(SourceSettings source)
    {
        // A new source starts with the application-wide default phone region.
        source.DefaultPhoneRegion = ApplicationSettings.DefaultPhoneRegion;
        Settings.Sources.Add(source);
        // Clearing the other selections leaves the new item as the only selected one. This matters
        // because delete, duplicate and the moves all act on the first selected item.
        Sources.ToList().ForEach(i => i.Selected = false);
        // Each wrapper gets UpdateCommands as its callback, so selection changes refresh command
        // states.
        Sources.Add(new SelectableItem<SourceSettings>(source, UpdateCommands));
        Sources.Last().Selected = true;
        // The event is published only after both lists hold the new source.
        _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Publish(Settings);
    }

    private void BuildSources(SyncSettings? a)
    {
        Sources.Clear();
        Sources.AddRange(Settings.Sources.Select(s => new SelectableItem<SourceSettings>(s, UpdateCommands)));
    }

    private void Delete()
    {
        var current = Sources.FirstOrDefault(s => s.Selected);

        if (current != null)
        {
            // Both the displayed list and the settings list drop the item, keeping them in step.
            Sources.Remove(current);
            Settings.Sources.Remove(current.Item);

            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Publish(Settings);
        }

        // Command states are refreshed even when nothing was selected; UpdateCommands does not use
        // its arguments.
        UpdateCommands(null!, false);
    }

    private void Duplicate()
    {
        var current = Sources.FirstOrDefault(s => s.Selected);

        if (current != null)
        {
            // The clone goes through AddSource, so it is appended at the end, becomes the only
            // selection, and has its phone region reset to the application default.
            AddSource(current.Item.Clone());
        }
    }

    private void MoveDown()
    {
        var toMove = Sources.FirstOrDefault(s => s.Selected);
        var newIndex = Settings.Sources.MoveDown(toMove!.Item);

        // A null index means the settings list did not move the item; then neither list changes
        // and nothing is published.
        if (newIndex != null)
        {
            // This adjacent move on Sources mirrors the settings list, so the displayed order
            // matches what is published.
            Sources.Move(newIndex.Value, newIndex.Value - 1);
            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Publish(Settings);
        }

        // The moved item is marked selected again, so a repeated press acts on the same source.
        Sources.FirstOrDefault(s => s.Item == toMove?.Item)!.Selected = true;
    }

    private void MoveUp()
    {
        var toMove = Sources.FirstOrDefault(s => s.Selected);
        var newIndex = Settings.Sources.MoveUp(toMove!.Item);

        if (newIndex != null)
        {
            // This mirrors the settings list in the opposite direction to the move above.
            Sources.Move(newIndex.Value, newIndex.Value + 1);
            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Publish(Settings);
        }

        Sources.FirstOrDefault(s => s.Item == toMove?.Item)!.Selected = true;
    }

    private void UpdateCommands(SourceSettings source, bool selected)
    {
        // Every selection change re-queries the CanExecute of all four selection-dependent
        // commands.
        _upCommand.RaiseCanExecuteChanged();
        _downCommand.RaiseCanExecuteChanged();
        _duplicateCommand.RaiseCanExecuteChanged();
        _deleteCommand.RaiseCanExecuteChanged();
    }
}
