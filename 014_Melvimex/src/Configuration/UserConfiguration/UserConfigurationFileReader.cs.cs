/*
 * Loads a user configuration from an XML file on a background task and returns null when the file
 * is missing, empty or fails to deserialize. ReadAsync checks that the file exists, hands the
 * parsing to Deserialize on the thread pool, then writes a trace entry with the account id and
 * email. Deserialize logs any exception and returns null instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Melvimex.Configuration.UserConfiguration
{
    internal class UserConfigurationFileReader : IUserConfigurationFileReader
    {
        private readonly ILogger<UserConfigurationFileReader> _logger;

        public UserConfigurationFileReader(ILogger<UserConfigurationFileReader> logger)
        {
            _logger = logger;
        }

        public async Task<UserConfiguration> ReadAsync(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            // Task.Run keeps the blocking file read and the XML parsing off the caller's thread.
            var userConfig = await Task.Run(() => Deserialize(path));

            // userConfig may be null here, so the trace still says "complete" with empty values.
            _logger.LogTrace($"Reading ({userConfig?.AccountId}) userConfiguration with email {userConfig?.EmailAddress} from \"{path}\" complete.");

            return userConfig;
        }

        private UserConfiguration Deserialize(string path)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // A zero-length file returns null before the serializer tries to read a root
                    // element.
                    if (stream.Length <= 0)
                    {
                        return null;
                    }

                    // The file's root element must be named "MelvimexUserConfig".
                    var serializer = new XmlSerializer(typeof(UserConfiguration), new XmlRootAttribute("MelvimexUserConfig"));
                    return serializer.Deserialize(stream) as UserConfiguration;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a locked file or bad XML, is logged and falls through to
                // return null.
                _logger.LogError(e);
            }

            return null;
        }
    }
}
