/*
 * Validates a product version synchronously against UnsupportedVersionsDTO data and returns a
 * VersionValidationResult. lang is optional.
 */
using Melvimex.Internal.Support.DTO;
using Melvimex.Internal.Support.Model;

namespace Melvimex.Internal.Support.Validator.Contracts
{
  public interface IVersionSupportValidator
  {
    VersionValidationResult Validate(UnsupportedVersionsDTO unsupportedVersionsDto, string productVersion, string lang = "");
  }
}
