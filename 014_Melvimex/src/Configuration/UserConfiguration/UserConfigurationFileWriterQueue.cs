/*
 * Serializes per-account configurations to disk on one dedicated background thread. Write only
 * enqueues and returns at once, so callers on any thread never wait on file I/O. The loop takes
 * items in arrival order and writes them one at a time, so two writes to the same account file
 * never overlap. Each item gets its own account folder, created on demand, and an XML file inside
 * it. Because the thread is a background thread, items still queued when the process exits are not
 * written.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using System;

namespace Melvimex.Configuration.UserConfiguration
{
    internal class UserConfigurationFileWriterQueue : IUserConfigurationFileWriterQueue
    {
        /// <summary>
        /// The blocking queue is the only state shared between the writer thread and Write callers;
        /// BlockingCollection handles the synchronisation.
        /// </summary>
        private readonly BlockingCollection<UserConfiguration> _pendingUserConfigurations;
        private readonly IPathProvider _pathProvider;
        private readonly ILogger<UserConfigurationFileWriterQueue> _logger;

        public UserConfigurationFileWriterQueue(IPathProvider pathProvider, ILogger<UserConfigurationFileWriterQueue> logger)
        {
            _pathProvider = pathProvider;
            _logger = logger;
            _pendingUserConfigurations = new BlockingCollection<UserConfiguration>();

            // The thread starts in the constructor, so the queue is consuming as soon as the
            // object exists.
            Thread thread = new Thread(new ThreadStart(UserConfigurationLoop))
            {
                Name = "UserConfigurationFileWriterQueue Thread",
                IsBackground = true // If main thread is closed, shut down this thread to prevent this thread from keeping the process alive
            };
            thread.Start();
        }

        public void Write(UserConfiguration userConfiguration)
        {
            _pendingUserConfigurations.Add(userConfiguration);
        }

        private void UserConfigurationLoop()
        {
            CancellationTokenSource cts = new CancellationTokenSource();

            while (true)
            {
                // The timeout of -1 waits indefinitely. With an infinite wait, TryTake returns
                // false only once the collection is marked complete for adding and is empty.
                if (!_pendingUserConfigurations.TryTake(out UserConfiguration userConfiguration, -1, cts.Token))
                {
                    break;
                }

                // Without this check, a null id would make Path.Combine throw outside
                // SerializeToFile's try and end the loop. An empty id would write straight into
                // the shared user-data folder.
                if (string.IsNullOrEmpty(userConfiguration.AccountId))
                {
                    continue;
                }

                string userDataPath = Path.Combine(_pathProvider.UserDataPath, userConfiguration.AccountId);
                if (!Directory.Exists(userDataPath))
                {
                    Directory.CreateDirectory(userDataPath);
                }

                _logger.LogDebug($"Writing user configuration with email {userConfiguration.EmailAddress} and account id {userConfiguration.AccountId}");
                SerializeToFile(userConfiguration, userDataPath);
                _logger.LogTrace($"Writing userConfiguration ({userConfiguration.AccountId}) to \"{userDataPath}\" complete.");
            }
        }

        private void SerializeToFile(UserConfiguration userConfiguration, string path)
        {
            try
            {
                // OpenOrCreate does not truncate an existing file, so the old contents stay in
                // place until the length is reset below.
                using (FileStream fileStream = new FileStream(Path.Combine(path, _pathProvider.UserConfigurationFile), FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // The root element is renamed, so readers must expect "MelvimexUserConfig"
                    // rather than the class name.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserConfiguration), new XmlRootAttribute("MelvimexUserConfig"));
                    xmlSerializer.Serialize(fileStream, userConfiguration);
                    // Trims leftover bytes of a longer previous file. For example, if the old file
                    // was 900 bytes and the new XML is 700 bytes, skipping this would leave 200
                    // stale bytes after the root element.
                    fileStream.SetLength(fileStream.Position);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one failed write does not stop later queued
                // writes.
                _logger.LogError(ex);
            }
        }
    }
}
