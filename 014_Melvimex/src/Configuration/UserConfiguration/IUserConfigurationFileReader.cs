/*
 * Reads a UserConfiguration asynchronously from a file path. The interface is internal to its
 * assembly.
 */
using System.Threading.Tasks;

namespace Melvimex.Configuration.UserConfiguration
{
    internal interface IUserConfigurationFileReader
    {
        Task<UserConfiguration> ReadAsync(string path);
    }
}
