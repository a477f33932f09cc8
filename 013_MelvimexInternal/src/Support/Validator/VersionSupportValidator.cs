/*
 * Decides whether a product version is supported by finding the first unsupported-versions entry
 * whose CompareVersion matches it; that entry supplies the blocking message. In a development host
 * environment, every version counts as supported.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Hosting;
using Melvimex.Internal.Support.DTO;
using Melvimex.Internal.Support.Model;
using Melvimex.Internal.Support.Validator.Contracts;

namespace Melvimex.Internal.Support.Validator
{
    public class VersionSupportValidator : IVersionSupportValidator
    {
        private readonly IHostEnvironment _hostEnvironment;

        public VersionSupportValidator(IHostEnvironment hostEnvironment)
        {
            _hostEnvironment = hostEnvironment;
        }

        public VersionValidationResult Validate(UnsupportedVersionsDTO unsupportedVersionsDto, string productVersion, string lang = "")
        {
            if (_hostEnvironment.IsDevelopment())
            {
                return new VersionValidationResult(true, null);
            }

            var messages = GetMessages(unsupportedVersionsDto, productVersion);

            // Null covers four cases: a missing DTO, a missing list, no matching entry, or a
            // matching entry without messages. Each case counts as supported.
            if (messages == null)
            {
                return new VersionValidationResult(true, null);
            }

            // Uses the message for the requested language if there is one, and otherwise the first
            // entry the dictionary enumerates. An empty dictionary makes First throw, which
            // CheckVersion turns into null.
            var message = messages.ContainsKey(lang) ? messages[lang] : messages.First().Value;

            return new VersionValidationResult(false, message);
        }

        private Dictionary<string, string> GetMessages(UnsupportedVersionsDTO unsupportedVersionsDto, string productVersion)
        {
            var kill = unsupportedVersionsDto?.UnsupportedVersions?.Find(k => k.CompareVersion(productVersion));

            return kill?.Messages;
        }
    }
}
