/*
 * Tests the XML configuration source against a file under a temp folder that is fresh for each
 * test instance. Build adds only the XML source with the chosen create flag. The tests cover
 * creating a missing file, reading and normalising values, leaving a missing file alone, loading
 * malformed XML as empty, requiring the create option, and saving a change made through
 * SystemConfigurationManager. The save test polls the file because the write happens on the thread
 * pool.
 */
using System;
using System.IO;
using System.Threading;
using Melvimex.Configuration;
using Melvimex.Extensions.Configuration.Xml;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// XML configuration file (part 003).
    /// </summary>
    public class XmlConfigurationTests
    {
        // Every built provider stays subscribed to the process-wide SystemConfigurationManager and saves to its own
        // file on each change, so the folders are left in place: a deleted one would fail the earlier providers.
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "melvimex-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The Config subfolder is not created beforehand; Build(true) has to create the folder as
        /// well as the file.
        /// </summary>
        private string ConfigPath => Path.Combine(_directory, "Config", "SystemConfig.xml");

        private IConfigurationRoot Build(bool createIfNotExists) =>
            new ConfigurationBuilder().AddXmlConfiguration(options =>
            {
                options.XmlConfigurationPath = ConfigPath;
                options.CreateIfNotExists = createIfNotExists;
            }).Build();

        [Fact]
        public void Missing_file_is_created_and_its_values_are_read_back()
        {
            // Only the file's creation matters here; the returned configuration is discarded.
            Build(true);
            Assert.True(File.Exists(ConfigPath));

            File.WriteAllText(ConfigPath,
                "<SystemConfiguration><MelvimexApi>http://localhost:18080/api/</MelvimexApi>" +
                "<FileLoggingLevel>fatal</FileLoggingLevel><RemoteLoggingLevel>Warning</RemoteLoggingLevel></SystemConfiguration>");
            // A second provider reads the overwritten file: "fatal" must come back as "Critical",
            // while "Warning" is already a valid name and stays as is.
            var configuration = Build(true);

            Assert.Equal("http://localhost:18080/api/", configuration["SystemConfiguration:MelvimexApi"]);
            Assert.Equal("Critical", configuration["SystemConfiguration:FileLoggingLevel"]);
            Assert.Equal("Warning", configuration["SystemConfiguration:RemoteLoggingLevel"]);
        }

        [Fact]
        public void Missing_file_is_not_created_unless_asked()
        {
            var configuration = Build(false);

            Assert.False(File.Exists(ConfigPath));
            Assert.Null(configuration["SystemConfiguration:MelvimexApi"]);
        }

        [Fact]
        public void Unreadable_file_loads_as_no_settings()
        {
            // The folder is made by hand because Build(false) will not create anything.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // Truncated XML that cannot be parsed.
            File.WriteAllText(ConfigPath, "<SystemConfiguration><MelvimexApi>");

            var configuration = Build(false);

            // An empty enumeration means not even the section key exists.
            Assert.Empty(configuration.AsEnumerable());
        }

        [Fact]
        public void Load_without_create_option_fails()
        {
            // CreateIfNotExists is never set, so loading requires the option to be given
            // explicitly and throws without it.
            var builder = new ConfigurationBuilder().AddXmlConfiguration(options => options.XmlConfigurationPath = ConfigPath);

            Assert.Throws<InvalidOperationException>(() => builder.Build());
        }

        [Fact]
        public void A_configuration_change_is_saved_to_the_file()
        {
            Build(true);
            // A unique marker, so no earlier content of the file can satisfy the wait below.
            var marker = "http://localhost:18080/" + Guid.NewGuid().ToString("N") + "/";

            SystemConfigurationManager.Instance.Change(configuration => configuration.MelvimexSupport = marker);

            // The change is saved on the thread pool.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            // Polls every 50 ms for up to 10 seconds; ReadShared gives an empty string when the
            // file is locked, so that attempt just repeats.
            while (DateTime.UtcNow < deadline && !(File.Exists(ConfigPath) && ReadShared(ConfigPath).Contains(marker)))
            {
                Thread.Sleep(50);
            }

            // A new provider reads the saved file, proving the change round-trips through XML.
            Assert.Equal(marker, Build(false)["SystemConfiguration:MelvimexSupport"]);
        }

        private static string ReadShared(string path)
        {
            try
            {
                // FileShare.ReadWrite lets the read open the file while the saver may still hold
                // it open for writing.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }
    }
}
