/*
 * Builds one service provider per process, on first use, with a telemetry scope provider found by
 * type name and the log4net provider writing to a temp folder at Debug level with a seven-day keep
 * period. The first test logs a warning holding an e-mail address plus a trace entry and polls the
 * file until the warning appears. The second plants dated and undated rotated files, starts the
 * hosted services and polls until the old file is gone. Files are read with sharing flags so
 * reading doesn't clash with log4net holding them open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Extensions.Logging;
using Melvimex.Extensions.Logging.Log4Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// log4net file logging (part 006), registered as the add-in does. log4net's repository is configured once
    /// per process (and shut down when the provider is disposed), so both tests share one set of services.
    /// </summary>
    public class LogFileTests
    {
        /// <summary>
        /// A GUID in the folder name keeps runs of the tests apart.
        /// </summary>
        private static readonly string Directory = Path.Combine(Path.GetTempPath(), "melvimex-tests-log-" + Guid.NewGuid().ToString("N"));
        private static readonly string LogFilePath = Path.Combine(Directory, "Melvimex.log");
        /// <summary>
        /// Whichever test runs first creates the provider, and the other test reuses it.
        /// </summary>
        private static readonly Lazy<ServiceProvider> Services = new Lazy<ServiceProvider>(CreateServices);

        private static ServiceProvider CreateServices()
        {
            System.IO.Directory.CreateDirectory(Directory);
            var services = new ServiceCollection();
            // The implementation type is looked up by name from the interface's assembly; passing
            // true makes a missing type throw at once.
            services.AddSingleton(typeof(ITelemetryScopeProvider),
                typeof(ITelemetryScopeProvider).Assembly.GetType("Melvimex.Extensions.Logging.TelemetryScopeProvider", true));
            // Adds a MachineID property to the telemetry scope.
            services.Configure<TelemetryScopeProviderOptions>(options => options.Properties.Add("MachineID", "machine-1"));
            services.AddLogging(logging => logging.AddLog4Net(options =>
            {
                options.MinimumLogLevel = LogLevel.Debug;
                options.LogFilePath = LogFilePath;
                options.LogFileKeepPeriod = TimeSpan.FromDays(7);
            }));
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// Opened with ReadWrite and Delete sharing, so the read works while log4net keeps the file
        /// open.
        /// </summary>
        private static string ReadShared(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Uppercase hex SHA-256 of the ASCII text, the form the log line is expected to show
        /// instead of the address.
        /// </summary>
        private static string Sha256Hex(string text)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return string.Concat(sha256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }

        [Fact]
        public void Log_entries_are_written_as_csv_with_addresses_hashed()
        {
            {
                var services = Services.Value;
                var logger = services.GetRequiredService<ILogger<LogFileTests>>();
                // The address sits in quotes in the message; the line should carry only its hash.
                logger.LogWarning("Sent to \"john.doe@example.com\"");
                logger.LogTrace("below the minimum level");

                // Polls every 50 ms for up to 10 seconds until the warning shows in the file; if
                // it never does, the asserts below fail.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (DateTime.UtcNow < deadline && !(File.Exists(LogFilePath) && ReadShared(LogFilePath).Contains("Sent to")))
                {
                    Thread.Sleep(50);
                }

                var lines = ReadShared(LogFilePath).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                var line = lines.Single(l => l.Contains("Sent to"));
                Assert.StartsWith("\"TimeStamp\";\"Level\";\"Message\"", lines[0]);
                // Fields are quoted and separated by semicolons, with inner quotes doubled, so the
                // quoted address becomes its hash in doubled quotes inside the message field; the
                // next field is the logger's category, the test class's full name.
                Assert.Contains("\"WARN\";\"Sent to \"\"" + Sha256Hex("john.doe@example.com") + "\"\"\";\"" + typeof(LogFileTests).FullName + "\"", line);
                Assert.DoesNotContain("john.doe@example.com", line);
                Assert.DoesNotContain(lines, l => l.Contains("below the minimum level"));
            }
        }

        [Fact]
        public async Task Rotated_log_files_older_than_the_keep_period_are_deleted()
        {
            System.IO.Directory.CreateDirectory(Directory);
            // The yyyy-MM-dd suffix gives a rotated file its date: thirty days back is past the
            // seven-day keep period, one day back is within it, and the .backup suffix has no
            // date, so that file is kept.
            var old = LogFilePath + "." + DateTime.UtcNow.AddDays(-30).ToString("yyyy-MM-dd");
            var recent = LogFilePath + "." + DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");
            var undated = LogFilePath + ".backup";
            foreach (var file in new[] { old, recent, undated })
            {
                File.WriteAllText(file, "x");
            }

            {
                var services = Services.Value;
                // Starting the registered hosted services is what is expected to remove the old
                // file.
                foreach (var hostedService in services.GetServices<IHostedService>())
                {
                    await hostedService.StartAsync(CancellationToken.None);
                }

                var deadline = DateTime.UtcNow.AddSeconds(10);
                // Same polling as above, until the old file is gone or 10 seconds pass.
                while (DateTime.UtcNow < deadline && File.Exists(old))
                {
                    Thread.Sleep(50);
                }

                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(undated));
            }
        }
    }
}
