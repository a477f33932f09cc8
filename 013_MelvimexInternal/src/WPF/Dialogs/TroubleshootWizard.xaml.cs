/*
 * Backs a step-by-step troubleshooting dialog: it checks host connectivity through
 * TroubleshootHelper, lists the user's accounts and bundles logs and account data into a zip that
 * is either saved to a chosen path or attached to an email draft. The constructor starts the
 * checks and fills the account list before InitializeComponent. Both export paths run the same
 * background sequence: write the troubleshooter log, copy selected files into a temp folder under
 * the user data path, zip that folder, then re-enable the links on the dispatcher. Tab navigation
 * skips the account tab whenever that tab is collapsed.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DnsClient.Internal;
using Melvimex.Common;
using Melvimex.Core.Config;
using Melvimex.Communication;
using Melvimex.Accounts;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for TroubleshootWizard.xaml
    /// </summary>
    public partial class TroubleshootWizard : MelvimexDialogBase
    {
        private string _accountNumberText;

        public string AccountNumberText
        {
            get { return _accountNumberText; }
            // The setter only stores the value and raises no change notification, so later
            // assignments are not announced to listeners.
            set
            {
                if (_accountNumberText != value)
                {
                    _accountNumberText = value;
                }
            }
        }

        /// <summary>
        /// Set to true whenever any listed account wrapper holds an account that is not valid.
        /// </summary>
        public NotifyWrapper<bool> CanAddAccounts { get; }
        public ObservableCollection<MelvimexAccountWrapper> Accounts { get; } = new ObservableCollection<MelvimexAccountWrapper>();

        /// <summary>
        /// Set from the repository or input accounts: true when at least one account is valid.
        /// </summary>
        public NotifyWrapper<bool> HasAccounts { get; }

        public TroubleshootHelper TroubleshootHelper { get; }


        public string MelvimexSupportEmail
        {
            get { return "+00 (0) 00 00 00 000"; }
        }


        public string MelvimexSupportPhone
        {
            get { return "+00 (0) 00 00 00 000"; }
        }

        public TroubleshootWizard()
        {
            // The helper and both NotifyWrapper instances receive this window's Dispatcher, which
            // lets them marshal updates to the UI thread.
            TroubleshootHelper = new TroubleshootHelper(Dispatcher, MelvimexCore.Get<IHostStatusTracker>());

            HasAccounts = new NotifyWrapper<bool>(Dispatcher);
            CanAddAccounts = new NotifyWrapper<bool>(Dispatcher);


            TroubleshootHelper.HandleChecks();
            // UpdateAccounts has no await, so it finishes synchronously here and the Accounts list
            // is filled before the view is built.
            HandleAccountChecks();


            GetTextStrings();

            InitializeComponent();
        }

        private void Add_Account_Click(object sender, RoutedEventArgs e)
        {
            AccountManagementDialog accountDetailsWindow = new AccountManagementDialog(false);
            accountDetailsWindow.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void EmailClick(object sender, RoutedEventArgs e)
        {
            // Only an OK answer to the warning starts the export. Any other answer brings the
            // dialog back to the front.
            bool continueToSend = _melvimexUIController.TroubleShootLogWarning() == System.Windows.Forms.DialogResult.OK;

            if (continueToSend)
            {
                // The zip goes into the local temp folder under a dated, versioned name, and
                // SaveTroubleshooterZipFile deletes any file already at that path.
                string troubleshooterZipFilePath = Path.Combine(PathProvider.LocalTempPath, GetTroubleshooterZipFileName("melvimex.officeplugin.troubleshooter.zip"));

                emailLinktextBlock.IsEnabled = false;
                saveLinktextBlock.IsEnabled = false;

                Cursor = Cursors.Wait;
                // The log writing, copying and zipping run on a worker thread. Every control
                // change after this point is posted back through RunOnDispatcherThread.
                Task.Run(() =>
                {
                    SaveTroubleshooterLog();
                    SaveTroubleshooterZipFile(troubleshooterZipFilePath);

                    // Closing is queued to the UI thread while this worker thread goes on to build
                    // the draft.
                    RunOnDispatcherThread(() =>
                    {
                        emailLinktextBlock.IsEnabled = true;
                        saveLinktextBlock.IsEnabled = true;
                        Cursor = Cursors.Arrow;
                        Close();
                    });

                    string to = "support@securemail.example";
                    string subject = Melvimex.Localization.Provider.ResourceProvider.GetString("melvimexTroubleshootEmailLogSubject_Text");
                    string body = "\r\n\r\n\r\n" + Melvimex.Localization.Provider.ResourceProvider.GetString("melvimexTroubleshootEmailLogBody_Text");

                    // A missing zip, for example when the accounts or email_data folder was
                    // absent, means no draft is set up and nothing is shown.
                    if (File.Exists(troubleshooterZipFilePath))
                    {
                        _melvimexPluginCaller.SetUpTroubleshootDraft(to, subject, body, troubleshooterZipFilePath);
                    }
                });

            }
            else
            {
                Activate();
                // Setting Topmost and then clearing it raises the window above others without
                // leaving it pinned on top.
                Topmost = true;
                Topmost = false;
                Focus();
            }
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "file|*.*",
                Title = "Save file",
                FileName = GetTroubleshooterZipFileName("melvimex.officeplugin.troubleshooter.zip"),
            };

            // A cancel leaves FileName as the suggested default, so the dialog result is checked
            // and nothing is written unless the user confirmed a location.
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string troubleshooterZipFilePath = saveFileDialog.FileName;

            // Unlike the email path, this one leaves the dialog open after the save finishes.
            if (!string.IsNullOrWhiteSpace(troubleshooterZipFilePath))
            {
                emailLinktextBlock.IsEnabled = false;
                saveLinktextBlock.IsEnabled = false;

                Cursor = Cursors.Wait;
                Task.Run(() =>
                {
                    SaveTroubleshooterLog();
                    SaveTroubleshooterZipFile(troubleshooterZipFilePath);

                    RunOnDispatcherThread(() =>
                    {
                        emailLinktextBlock.IsEnabled = true;
                        saveLinktextBlock.IsEnabled = true;
                        Cursor = Cursors.Arrow;
                    });
                });

            }
        }

        private void SaveTroublehooterZipFile(string filePath)
        {
            // Disables only the save link before running the same log-and-zip sequence as
            // SaveClick.
            saveLinktextBlock.IsEnabled = false;


            Cursor = Cursors.Wait;
            Task.Run(() =>
            {
                SaveTroubleshooterLog();
                SaveTroubleshooterZipFile(filePath);

                RunOnDispatcherThread(() =>
                {
                    saveLinktextBlock.IsEnabled = true;
                    Cursor = Cursors.Arrow;
                });
            });
        }

        private void SaveTroubleshooterLog()
        {
            // An empty list returns before File.Create runs, so any log file already on disk is
            // left untouched. Otherwise File.Create overwrites it.
            var logLines = TroubleshootHelper.GetTroubleShooterLogs();

            if (logLines.Count == 0)
            {
                return;
            }

            using (var fileStream = File.Create(Melvimex.Common.MelvimexCore.Get<IPathProvider>().TroubleshooterLogFilePath))
            using (var writer = new StreamWriter(fileStream))
            {
                foreach (var line in logLines)
                {
                    writer.WriteLine(line);
                }
            }
        }

        private void SaveTroubleshooterZipFile(string troubleshooterZipFilePath)
        {
            // ZipFile.CreateFromDirectory throws when the target file already exists, so an
            // earlier export at this path is removed first.
            if (File.Exists(troubleshooterZipFilePath))
            {
                File.Delete(troubleshooterZipFilePath);
            }

            string zipPath = Path.Combine(PathProvider.UserMelvimexPath, "temp");
            // CreateDirectory followed by a recursive Delete empties out any leftovers from an
            // earlier run. The folder is recreated later by CopyDirectory, which creates missing
            // parent directories for its destination.
            DirectoryInfo tempDir = Directory.CreateDirectory(zipPath);
            if (tempDir.Exists) //if temp path exists remove it
            {
                Directory.Delete(tempDir.FullName, true); //entire directory will be removed
            }

            try
            {
                // The name is compared against subfolder names at every depth, because
                // CopyDirectory passes the same array down when it recurses.
                string[] excluded = { "cache" };
                // Both account and email data must be present. If either source folder is missing,
                // no archive is created and the method returns without one, so the email path
                // sets up no draft.
                CopyDirectory(
                    Path.Combine(PathProvider.UserPluginPath, "accounts"),
                    Path.Combine(tempDir.FullName, "accounts"),
                    excluded);

                CopyDirectory(
                    Path.Combine(PathProvider.UserPluginPath, "email_data"),
                    Path.Combine(tempDir.FullName, "email_data")
                    );
            }
            catch (DirectoryNotFoundException ex)
            {
                MelvimexCore.Get<ILogger>().LogDebug("Error while copying one of the directories: " + ex.Message);
                return;
            }

            // Each optional file is copied only if it exists. A missing log or config file is
            // skipped silently.
            TryCopy(Path.Combine(PathProvider.UserPluginPath, "melvimex.config.xml"), Path.Combine(tempDir.FullName, "melvimex.config.xml"));
            TryCopy(Path.Combine(PathProvider.UserPluginPath, "melvimex.officeplugin.log"), Path.Combine(tempDir.FullName, "melvimex.officeplugin.log"));
            TryCopy(Path.Combine(PathProvider.UserPluginPath, "melvimex.troubleshooter.log"), Path.Combine(tempDir.FullName, "melvimex.troubleshooter.log"));
            TryCopy(Path.Combine(PathProvider.LocalTempPluginPath, "adxloader.log"), Path.Combine(tempDir.FullName, "adxloader.log"));
            TryCopy(Path.Combine(PathProvider.LocalTempPluginPath, "adxregistrator.log"), Path.Combine(tempDir.FullName, "adxregistrator.log"));
            TryCopy(Path.Combine(PathProvider.LocalTempPath, "add-in-express-package-log.txt"), Path.Combine(tempDir.FullName, "add-in-express-package-log.txt"));
            TryCopy(Path.Combine(PathProvider.LocalTempPath, "melvimex.emergency.errors.log"), Path.Combine(tempDir.FullName, "melvimex.emergency.errors.log"));

            // Throws DirectoryNotFoundException to the caller if the plugin path is missing,
            // because that check sits outside this method's try.
            CopyArchivedLogFiles(PathProvider.UserPluginPath, tempDir.FullName);

            // zipPath is the same folder as tempDir, and the archive holds its contents without
            // the temp folder itself as a top-level entry.
            ZipFile.CreateFromDirectory(zipPath, troubleshooterZipFilePath);
            Directory.Delete(tempDir.FullName, true); //temporary folder will be removed
        }

        /// <summary>
        /// Copies without overwriting. This works because every target sits in the freshly emptied
        /// temp folder.
        /// </summary>
        private void TryCopy(string sourceFileName, string destinationFileName)
        {
            if (File.Exists(sourceFileName))
            {
                File.Copy(sourceFileName, destinationFileName);
            }
        }
        private void CopyArchivedLogFiles(string sourcePath, string destinationPath)
        {
            var dir = new DirectoryInfo(sourcePath);
            // The check stays outside the try, so a missing source escapes to the caller instead
            // of being logged here.
            if (!dir.Exists) throw new DirectoryNotFoundException($"Source directory not found: {dir.FullName}");
            try
            {
                // This keeps only rolled-over logs such as "melvimex.officeplugin.log.0001". The
                // live "melvimex.officeplugin.log" has no "log." in it and is copied separately by
                // TryCopy above.
                var files = dir.GetFiles().Where(f => (Path.GetFileName(f.Name).StartsWith("melvimex.officeplugin.log") || Path.GetFileName(f.Name).StartsWith("melvimex.error.log")) && f.Name.Contains("log.")).ToList(); //Copies archived log files (i.e. those melvimex.officeplugin.log.#### files with extension)


                foreach (var file in files)
                {
                    string targetFilePath = Path.Combine(destinationPath, file.Name);
                    file.CopyTo(targetFilePath);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogDebug("Error while copying file: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Recursively copies a filtered set of files from sourcePath into destinationPath,
        /// skipping any subfolder whose name appears in excludedSubDirectories. A null array
        /// excludes nothing.
        /// </summary>
        private void CopyDirectory(string sourcePath, string destinationPath, string[] excludedSubDirectories = null)
        {

            var dir = new DirectoryInfo(sourcePath);
            // This exception is what lets SaveTroubleshooterZipFile stop without creating an
            // archive when the accounts or email_data folder is missing.
            if (!dir.Exists) throw new DirectoryNotFoundException($"Source directory not found: {dir.FullName}");
            // The subfolder list is taken before any copying, then used for the recursion below.
            DirectoryInfo[] dirs = dir.GetDirectories();
            // The destination is created even when no file matches the filter, so empty folders
            // still appear in the archive.
            Directory.CreateDirectory(destinationPath);

            try
            {
                string[] allowedFileNames = { "melvimex.user.config.xml" };
                string[] allowedExtensions = { "json"};
                // Only "melvimex.user.config.xml" and files whose last extension is "json" are
                // copied. Other files in account folders are left out of the archive.
                var files = dir.GetFiles().Where(f => allowedFileNames.Contains(Path.GetFileName(f.Name)) || allowedExtensions.Contains(Path.GetExtension(f.Name).Split('.').Last())).ToList();

                foreach (var file in files)
                {
                    string targetFilePath = Path.Combine(destinationPath, file.Name);
                    file.CopyTo(targetFilePath);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogDebug("Error while copying file: " + ex.Message);
                return;
            }


            foreach (var subDir in dirs)
            {
                if (excludedSubDirectories == null || !excludedSubDirectories.Contains(subDir.Name))
                {
                    string targetSubDirPath = Path.Combine(destinationPath, subDir.Name);
                    CopyDirectory(subDir.FullName, targetSubDirPath, excludedSubDirectories);
                }
            }
        }


        private void Final_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GetTextStrings()
        {
            var accounts = MelvimexCore.Get<AccountRepository>().GetAll();
            // An account counts as connected if it is logged in itself or through its delegate.
            // Three such accounts give "3 " followed by the localized suffix.
            var accountsConnected = accounts.Count(a => a.IsLoggedIn || (a.HasDelegate && a.Delegate.IsLoggedIn));
            AccountNumberText = accountsConnected.ToString() + " " + Melvimex.Localization.Provider.ResourceProvider.GetString("melvimexTroubleshootAccountsConnected_Text");
        }



        private void HandleAccountChecks()
        {
            var accounts = MelvimexCore.Get<AccountRepository>().GetAll();
            // The returned task is discarded. It completes synchronously because UpdateAccounts
            // never awaits.
            _ = UpdateAccounts(accounts.Cast<Models.Interfaces.IMelvimexAccount>());
        }

        private void HandleButtonDisplay()
        {
            // Example with three tabs: index 0 hides Previous, index 2 equals Items.Count - 1 and
            // swaps Next for Final, and index 1 shows both Previous and Next.
            if (Tabs.SelectedIndex == 0)
            {
                PreviousButton.Visibility = Visibility.Hidden;
            }
            else
            {
                PreviousButton.Visibility = Visibility.Visible;
            }

            if (Tabs.Items.Count == Tabs.SelectedIndex + 1)
            {
                NextButton.Visibility = Visibility.Hidden;
                FinalButton.Visibility = Visibility.Visible;
            }
            else
            {
                NextButton.Visibility = Visibility.Visible;
                FinalButton.Visibility = Visibility.Hidden;
            }

        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(MelvimexTypes.ReEnablePluginWebsiteLinkOutlook201316);
            e.Handled = true;
        }

        private void KnowledgeBase_Click(object sender, RoutedEventArgs e)
        {
            // Building a Uri rejects a configured value that is not an absolute URI before any
            // process is started.
            Uri uri = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexSupport);
            Process.Start(uri.ToString());
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            // When the account tab is collapsed, moving forward from tab 0 jumps to index 2, which
            // skips the hidden tab at index 1.
            if (AccountTabItem.Visibility == Visibility.Collapsed && Tabs.SelectedIndex == 0)
            {
                Tabs.SelectedIndex = Tabs.SelectedIndex + 2;
            }
            else
            {
                Tabs.SelectedIndex = Tabs.SelectedIndex + 1;
            }

        }
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors Next_Click: going back from index 2 returns to 0 while the account tab
            // at index 1 is collapsed.
            if (AccountTabItem.Visibility == Visibility.Collapsed && Tabs.SelectedIndex == 2)
            {
                Tabs.SelectedIndex = Tabs.SelectedIndex - 2;
            }
            else
            {
                Tabs.SelectedIndex = Tabs.SelectedIndex - 1;
            }
        }

        private void RetestConnection_Click(object sender, RoutedEventArgs e)
        {
            TroubleshootHelper.HandleChecks();
        }

        private void Tabs_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            HandleButtonDisplay();
        }

        private async Task UpdateAccounts(IEnumerable<Models.Interfaces.IMelvimexAccount> accounts)
        {
            // Handlers are detached and old wrappers disposed before clearing, so replaced
            // wrappers no longer call Wrapper_PropertyChanged.
            foreach (var wrapper in Accounts)
            {
                wrapper.PropertyChanged -= Wrapper_PropertyChanged;
                wrapper.Dispose();
            }
            Accounts.Clear();

            // OrderBy is a stable sort, so the second ordering puts valid accounts first (false
            // before true) and keeps them in email order within each group. Valid b@ and a@ and
            // invalid c@ come out as a@, b@, c@.
            var sorted = accounts.OrderBy(a => a.EmailAddress.Original)
                                 .OrderBy(a => !a.IsValidAccount);
            foreach (var account in sorted)
            {
                var wrapper = new MelvimexAccountWrapper(account, Dispatcher);
                wrapper.PropertyChanged += Wrapper_PropertyChanged;
                Accounts.Add(wrapper);
            }

            // HasAccounts is computed from the input accounts, while CanAddAccounts reads the
            // wrappers just added, which hold the same accounts.
            HasAccounts.Value = accounts.Any(a => a.IsValidAccount);
            CanAddAccounts.Value = Accounts.Any(a => !a.Item.IsValidAccount);
        }

        /// <summary>
        /// Any property change on a wrapper recomputes both flags. HasAccounts is re-read from the
        /// repository rather than from the wrappers.
        /// </summary>
        private void Wrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var accounts = MelvimexCore.Get<AccountRepository>().GetAll();



            HasAccounts.Value = accounts
                .Any(a => a.IsValidAccount);
            

            CanAddAccounts.Value = Accounts.Any(a => !a.Item.IsValidAccount);
        }

        /// <summary>
        /// Builds a name of the form stem--yyyyMMdd--ProductVersion.extension from the current date
        /// and this assembly's product version.
        /// </summary>
        private static string GetTroubleshooterZipFileName(string fileName)
        {
            string fileNameWithoutExtension, fileNameExtension, insertFileName;

            try
            {
                // This splits at the last dot. "melvimex.officeplugin.troubleshooter.zip" becomes
                // "melvimex.officeplugin.troubleshooter--20240131--1.2.3.4.zip", with today's date
                // and the product version of this assembly. insertFileName holds the extension and
                // fileNameExtension holds the stem after the swap.
                if (!string.IsNullOrWhiteSpace(fileName) && string.Join("", fileName).Contains('.'))
                {
                    fileNameWithoutExtension = fileName.Substring(0, fileName.Length - fileName.Split('.').Last().Length - 1);
                    fileNameExtension = fileName.Split('.').Last();

                    insertFileName = fileNameExtension;
                    fileNameExtension = fileNameWithoutExtension;
                }
                else
                {
                    // With no dot, the whole name becomes the stem and the extension is empty, so
                    // "log" gives "log--yyyyMMdd--version." with a trailing dot.
                    insertFileName = string.Empty;
                    fileNameExtension = fileName;
                }

                fileName = fileNameExtension
                    + "--"
                    + DateTime.Now.ToString("yyyyMMdd")
                    + "--"
                    + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion
                    + "."
                    + insertFileName;
            }
            catch
            {
                // If anything in the try throws, such as reading the version info, the assignment
                // above never runs and the input name is returned unchanged.
                fileName = fileName;
            }

            return fileName;
        }
    }
}
