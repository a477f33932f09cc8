/*
 * Settings screen for event reporting. It lists every event id above zero as a selectable item
 * whose check state is kept in step with Settings.ReportingSettings.EventsToReport, and it edits
 * two paths in the same settings object. The path properties write straight through to the
 * settings and raise change notices, so the browse commands only have to assign them. BrowseFile
 * picks the summary file and BrowseFolder picks the report folder.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class EventloggingViewModel : SettingsViewModelBase
    {
        #region Private Fields
        private DelegateCommand _browseFileCommand;
        private DelegateCommand _browseFolderCommand;
        #endregion Private Fields

        #region Public Constructors
        public EventloggingViewModel(ISyncSettingService settingService) : base(settingService)
        {
            // Event ids are filtered by value, keeping only those greater than zero, then sorted
            // by name rather than by number, so the list reads alphabetically.
            typeof(EEventId).GetEnumValues().Cast<EEventId>().Where(e => e > 0).OrderBy(e => e.ToString()).ForEach(item =>
            {
                // The callback adds the id to EventsToReport when its item is selected and removes
                // it when cleared; the initial Selected value is read from the same collection.
                EventsToLog.Add(new SelectableItem<EEventId>(item, (e, s) =>
                {
                    if (s)
                        Settings.ReportingSettings.EventsToReport.Add(e);
                    else Settings.ReportingSettings.EventsToReport.Remove(e);
                })
                {
                    Selected = Settings.ReportingSettings.EventsToReport.Contains(item)
                });
            });
        }
        #endregion Public Constructors

        #region Public Properties

        public DelegateCommand BrowseFileCommand => _browseFileCommand ?? (_browseFileCommand = new DelegateCommand(BrowseFile));
        public DelegateCommand BrowseFolderCommand => _browseFolderCommand ?? (_browseFolderCommand = new DelegateCommand(BrowseFolder));
        public string SummaryFileLocation
        {
            get => Settings.ReportingSettings.SummaryFileLocation;
            set
            {
                // Only a real change is stored and announced, so assigning the same path again
                // raises no notice.
                if (Settings.ReportingSettings.SummaryFileLocation != value)
                {
                    Settings.ReportingSettings.SummaryFileLocation = value;
                    RaisePropertyChanged();
                }
            }
        }
        public string FileReportLocation
        {
            get => Settings.ReportingSettings.FileReportLocation;
            set
            {
                // Same write-through rule as SummaryFileLocation, applied to the folder chosen by
                // BrowseFolder.
                if (Settings.ReportingSettings.FileReportLocation != value)
                {
                    Settings.ReportingSettings.FileReportLocation = value;
                    RaisePropertyChanged();
                }
            }
        }

        public List<SelectableItem<EEventId>> EventsToLog { get; private set; } = new List<SelectableItem<EEventId>>();
        #endregion Public Properties
        #region Private Methods
        private void BrowseFile()
        {
            using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                // The dialog starts on the current summary path when one is set.
                if (!string.IsNullOrWhiteSpace(SummaryFileLocation))
                {
                    saveFileDialog.FileName = SummaryFileLocation;
                }

                var result = saveFileDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // A chosen file that does not exist yet is created empty and its handle
                    // disposed at once so it is not left open; if creation throws, the error is
                    // dropped and the path is still stored.
                    if(!System.IO.File.Exists(saveFileDialog.FileName))
                    {
                        try
                        {
                            System.IO.File.Create(saveFileDialog.FileName).Dispose();
                        }
                        catch { }
                    }

                    SummaryFileLocation = saveFileDialog.FileName;
                }
            }
        }

        private void BrowseFolder()
        {
            // The picker accepts only existing folders, one at a time, and opens at the current
            // report location.
            var dialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
                InitialDirectory = FileReportLocation
            };

            var result = dialog.ShowDialog();
            if (result == CommonFileDialogResult.Ok)
            {
                FileReportLocation = dialog.FileName;
            }
        }
        #endregion Private Methods
    }
}
