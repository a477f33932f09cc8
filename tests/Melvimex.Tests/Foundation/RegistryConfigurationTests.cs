/*
 * Tests the registry configuration source against the live registry. Each test works under its own
 * GUID-named subtree of Software\MelvimexTests, and Dispose removes that subtree from both the
 * current-user and local-machine hives. Build sets the settings and add-in key paths and can let a
 * test add sources first, so the registry source comes later and its values win. The tests cover
 * precedence between hives, value conversion, a one-time installation id, overriding XML values,
 * and failure without a settings path.
 */
using System;
using Melvimex.Extensions.Configuration.Registry;
using Melvimex.Extensions.Configuration.Xml;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Xunit;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// Registry configuration (part 002) on the real registry (file-backed under Mono), under keys made for each test.
    /// </summary>
    public class RegistryConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh 32-hex-digit key
        /// name and never sees another test's values.
        /// </summary>
        private readonly string _root = @"Software\MelvimexTests\" + Guid.NewGuid().ToString("N");
        private string SettingsPath => _root + @"\Settings";
        private string AddinPath => _root + @"\Addin";

        public void Dispose()
        {
            // Passing false keeps Dispose from throwing for a hive the test never wrote to, which
            // is usually LocalMachine.
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
            Registry.LocalMachine.DeleteSubKeyTree(_root, false);
        }

        private IConfigurationRoot Build(Action<IConfigurationBuilder> before = null)
        {
            var builder = new ConfigurationBuilder();
            // Sources added here come before the registry source, and later providers override
            // earlier ones per key.
            before?.Invoke(builder);
            return builder.AddRegistryConfiguration(options =>
            {
                options.RegistryKeyPath = SettingsPath;
                options.CurrentUserAddinPath = AddinPath;
            }).Build();
        }

        private static void Set(RegistryKey root, string path, string name, string value)
        {
            // CreateSubKey opens the key if it exists and otherwise creates the whole path;
            // disposing releases the handle.
            using (var key = root.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void Values_are_read_with_machine_values_overriding_user_values()
        {
            Set(Registry.CurrentUser, SettingsPath, "MelvimexApi", "http://localhost:18080/user/");
            Set(Registry.CurrentUser, SettingsPath, "SignApi", "http://localhost:18080/sign/");
            // The same name in the machine hive; the assertion below expects this value over the
            // user one.
            Set(Registry.LocalMachine, SettingsPath, "MelvimexApi", "http://localhost:18080/machine/");
            Set(Registry.CurrentUser, SettingsPath, "ShowSendConfirmation", "1");
            Set(Registry.CurrentUser, SettingsPath, "FileLoggingLevel", "fatal");
            Set(Registry.CurrentUser, SettingsPath, "NoSuchSetting", "x");
            Set(Registry.CurrentUser, SettingsPath, "InstanceId", "from-registry");

            var configuration = Build();

            Assert.Equal("http://localhost:18080/machine/", configuration["SystemConfiguration:MelvimexApi"]);
            Assert.Equal("http://localhost:18080/sign/", configuration["SystemConfiguration:SignApi"]);
            // The registry holds "1" and "fatal", but the assertions expect the normalised forms
            // "True" and "Critical".
            Assert.Equal("True", configuration["SystemConfiguration:ShowSendConfirmation"]);
            Assert.Equal("Critical", configuration["SystemConfiguration:FileLoggingLevel"]);
            // Names the provider does not know are dropped rather than passed through.
            Assert.Null(configuration["SystemConfiguration:NoSuchSetting"]);
            // InstanceId is marked IgnoreInRegistry.
            Assert.Null(configuration["SystemConfiguration:InstanceId"]);
        }

        [Fact]
        public void Installation_id_is_created_once_and_kept_in_the_user_key()
        {
            // No InstallationId exists under AddinPath yet, so this first build must create a GUID
            // and store it.
            var first = Build()["SystemConfiguration:InstallationId"];

            Assert.True(Guid.TryParse(first, out _));
            using (var key = Registry.CurrentUser.OpenSubKey(AddinPath))
            {
                Assert.Equal(first, key.GetValue("InstallationId"));
            }
            // A second, separate build returns the same id, so the stored value is read back
            // rather than generated again.
            Assert.Equal(first, Build()["SystemConfiguration:InstallationId"]);
        }

        [Fact]
        public void Registry_values_override_the_xml_file()
        {
            var xmlPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melvimex-tests-" + Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(xmlPath, "<SystemConfiguration><MelvimexApi>http://localhost:18080/xml/</MelvimexApi><SignApi>http://localhost:18080/xmlsign/</SignApi></SystemConfiguration>");
            Set(Registry.CurrentUser, SettingsPath, "MelvimexApi", "http://localhost:18080/registry/");
            try
            {
                var configuration = Build(builder => builder.AddXmlConfiguration(options =>
                {
                    options.XmlConfigurationPath = xmlPath;
                    // The file already exists; the option is still set because loading fails
                    // without it.
                    options.CreateIfNotExists = false;
                }));

                Assert.Equal("http://localhost:18080/registry/", configuration["SystemConfiguration:MelvimexApi"]);
                // The registry has no SignApi, so the XML value survives: overriding is per key,
                // not per section.
                Assert.Equal("http://localhost:18080/xmlsign/", configuration["SystemConfiguration:SignApi"]);
            }
            finally
            {
                System.IO.File.Delete(xmlPath);
            }
        }

        [Fact]
        public void Load_without_key_paths_fails()
        {
            // Only the add-in path is set; with no RegistryKeyPath, Build, which loads the
            // providers, throws.
            var builder = new ConfigurationBuilder().AddRegistryConfiguration(options => options.CurrentUserAddinPath = AddinPath);

            Assert.Throws<InvalidOperationException>(() => builder.Build());
        }
    }
}
