/*
 * Supplies the unsupported-versions data asynchronously through Get as an UnsupportedVersionsDTO.
 */
using System.Threading.Tasks;

using Melvimex.Internal.Support.DTO;

namespace Melvimex.Internal.Support.Provider.Contracts
{
  public interface IUnsupportedVersionsProvider
  {
    Task<UnsupportedVersionsDTO> Get();
  }
}
