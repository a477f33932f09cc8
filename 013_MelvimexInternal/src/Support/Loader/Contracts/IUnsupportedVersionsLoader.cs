/*
 * Loads the unsupported-versions data asynchronously as an UnsupportedVersionsDTO.
 */
using System.Threading.Tasks;

using Melvimex.Internal.Support.DTO;

namespace Melvimex.Internal.Support.Loader.Contracts
{
  public interface IUnsupportedVersionsLoader
  {
    Task<UnsupportedVersionsDTO> Load();
  }
}
