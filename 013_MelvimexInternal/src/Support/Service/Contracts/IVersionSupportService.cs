/*
 * Checks the current version or a given product version asynchronously. Each check returns a
 * VersionCheckResult, and lang is optional.
 */
using System.Threading.Tasks;

using Melvimex.Internal.Support.Model;

namespace Melvimex.Internal.Support.Service.Contracts
{
  public interface IVersionSupportService
  {
    Task<VersionCheckResult> CheckCurrentVersion(string lang = "");

    Task<VersionCheckResult> CheckVersion(string productVersion,string lang = "");
  }
}
