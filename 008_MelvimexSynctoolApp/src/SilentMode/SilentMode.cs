/*
 * Runs one sync profile from the command line without any UI, reporting to the parent console and
 * exiting with a numeric result code. Run parses the options; parse errors give ERROR_OPTIONS, and
 * otherwise DoSync's code is passed to Application.Current.Shutdown. DoSync works in a fixed
 * order: file logger, app settings (with no event aggregator), analytics, worker, then load,
 * decrypt if encrypted, validate and run. The first failing step returns its own code and stops
 * the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommandLine;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Analytics;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.SilentMode
{
    class SilentMode
    {
        /// <summary>
        /// Process exit codes: 0 for success, 1 to 3 for profile problems, 0x10 for a failed run
        /// and 0x20 for bad arguments.
        /// </summary>
        public const int RESULT_OK = 0;
        public const int ERROR_SETTINGS_NOT_FOUND = 0x0001;
        public const int ERROR_DECRYPTION_FAILED = 0x0002;
        public const int ERROR_VALIDATION_FAILED = 0x0003;
        public const int ERROR_SYNCING_FAILED = 0x0010;
        public const int ERROR_OPTIONS = 0x0020;

        private const string _ascii = @"
    )                              (
 ( /(                              )\ )                      )           (
 )\()) (    )     )      (   (    (()/( (                 ( /(           )\
((_)\  )\  /((   /((    ))\  )(    /(_)))\ )   (      (   )\()) (    (  ((_)
 _((_)((_)(_))\ (_))\  /((_)(()\  (_)) (()/(   )\ )   )\ (_))/  )\   )\  _
|_  /  (_)_)((_)_)((_)(_))   ((_) / __| )(_)) _(_/(  ((_)| |_  ((_) ((_)| |
 / /   | |\ V / \ V / / -_) | '_| \__ \| || || ' \))/ _| |  _|/ _ \/ _ \| |
/___|  |_| \_/   \_/  \___| |_|   |___/ \_, ||_||_| \__|  \__|\___/\___/|_|
                                        |__/                                 ";

        /// <summary>
        /// Win32 call; -1 attaches to the console of the parent process, so output appears in the
        /// terminal that started the app.
        /// </summary>
        [DllImport("Kernel32.dll")]
        static extern bool AttachConsole(Int32 processID);

        public void Run(string[] args)
        {
            // The return value is ignored, so with no parent console the writes below go nowhere.
            AttachConsole(-1);
            Console.WriteLine();

            var result = Parser.Default.ParseArguments<Options>(args).MapResult(
                DoSync,
                _ => ERROR_OPTIONS);

            // The code from DoSync, or ERROR_OPTIONS, becomes the process exit code.
            Application.Current.Shutdown(result);
        }

        private static int DoSync(Options options)
        {
            Console.Write(_ascii);
            Console.WriteLine("");
            Console.WriteLine(" MELVIMEX SYNC TOOL COMMAND LINE");
            Console.WriteLine("");



            Console.WriteLine("Syncing using profile: " + Path.GetFileName(options.Profile));

            var loggers = new List<ISyncLogger>();

            using (var logger = new FileLogger(SyncGlobalConstants.SyncToolLogFilePath, ESyncLogLevel.Trace, 50 * 1024 * 1024))
            {
                loggers.Add(logger);
                var eventLogger = new MultiLogger(loggers);

                // With a null event aggregator, SaveSettings writes the file but publishes
                // nothing; reading Settings loads the file or creates and saves defaults.
                var appSettings = new AppSettingsService();
                appSettings.Initialize(eventLogger, null);

                var applicationSettings = appSettings.Settings;

                using (var analytics = new SyncAnalytics())
                {
                    analytics.Initialize(applicationSettings);

                    var worker = new SyncWorker();
                    worker.Initialize(eventLogger, analytics, applicationSettings);

                    // FindProfile lets a bare file name resolve against the app-data folder; a
                    // null result from LoadSettings ends with code 1.
                    var profileSettings = worker.LoadSettings(FindProfile(options.Profile));
                    if (profileSettings == null)
                    {
                        return ERROR_SETTINGS_NOT_FOUND;
                    }

                    if (profileSettings.IsEncrypted)
                    {
                        // An empty or whitespace password fails straight away, without calling
                        // DecryptSettings.
                        if (string.IsNullOrWhiteSpace(options.Password) || !worker.DecryptSettings(profileSettings, options.Password))
                        {
                            Console.WriteLine("Unable to decrypt the profile, please provide the correct password.");
                            return ERROR_DECRYPTION_FAILED;
                        }
                    }
                    // Only the Error and MissingCritical states block the run; results in any
                    // other state are let through.
                    var invalidSettings = SettingsValidator.Validate(profileSettings).Where(r => r.Value.State == EValidationState.Error || r.Value.State == EValidationState.MissingCritical).ToList();
                    if (invalidSettings.Any())
                    {
                        Console.WriteLine($"Invalid sync profile, the following errors or missing properties were found:");
                        invalidSettings.ForEach(r => Console.WriteLine(r.Value.ErrorMessage));

                        return ERROR_VALIDATION_FAILED;
                    }

                    // Auto mode is set before CreateProcess, so the process is built from the
                    // flagged settings.
                    profileSettings.IsAutoMode = true;

                    var process = worker.CreateProcess(profileSettings);

                    var canContinue = false;
                    var errorMessage = string.Empty;

                    using (var progress = new ConsoleProgress("Busy with syncing", eventLogger, analytics))
                    {
                        // The blocking Wait on RunAll runs on a thread-pool thread; the calling
                        // thread blocks on the outer task until the whole run has finished.
                        Task.Factory.StartNew(() =>
                        {
                            process.RunAll(progress).Wait();
                        }).Wait();

                        // This last status is stored before Dispose, which prints it followed by "
                        // Done.".
                        progress.ReportStatus("Complete syncing", EEventId.Unknown, null);
                        canContinue = progress.CanContinue;
                        // Only fatal entries are reported, one per line with an indent.
                        errorMessage = string.Join("\n   ", progress.ErrorLog.Where(e => e.Fatal).Select(e => e.Message));
                    }

                    Console.WriteLine();
                    if (!canContinue)
                    {
                        Console.WriteLine("Errors during syncing:");
                        Console.WriteLine();
                        Console.Write(errorMessage);
                        Console.WriteLine();
                        return ERROR_SYNCING_FAILED;
                    }

                    Console.WriteLine("Syncing completed successfully.");
                    Console.WriteLine();
                }
            }

            return RESULT_OK;
        }

        /// <summary>
        /// Only a path that does not exist and is not rooted is retried under the app-data folder;
        /// for example "weekly.xml" becomes that folder plus "weekly.xml" if that file exists.
        /// Otherwise the input is returned unchanged.
        /// </summary>
        private static string FindProfile(string path)
        {
            if (!File.Exists(path) && !Path.IsPathRooted(path))
            {
                var guess = Path.Combine(SyncGlobalConstants.SyncToolAppDataPath, path);
                if (File.Exists(guess))
                {
                    return guess;
                }
            }

            return path;
        }
    }
}
