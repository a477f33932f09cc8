/*
 * Caches the unsupported-versions data and decides, by the clock service's UTC time, when to fetch
 * it again from the loader. Get returns the cached DTO until _nextRefreshAt. After that it reloads
 * and pushes that moment forward by the regular interval on success, or by the retry interval when
 * retrieval fails.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Time.Service.Contracts;
using Melvimex.Internal.Support.DTO;
using Melvimex.Internal.Support.Exception;
using Melvimex.Internal.Support.Loader.Contracts;
using Melvimex.Internal.Support.Provider.Contracts;

namespace Melvimex.Internal.Support.Provider
{
    public class UnsupportedVersionsProvider : IUnsupportedVersionsProvider
    {
        private readonly IUnsupportedVersionsLoader _unsupportedVersionsLoader;
        private readonly IClockService _clockService;
        private readonly ILogger _errorReporter;

        private UnsupportedVersionsDTO _unsupportedVersionsDto;
        /// <summary>
        /// Starts at the default DateTimeOffset, which is earlier than any real time, so the first
        /// Get always loads.
        /// </summary>
        private DateTimeOffset _nextRefreshAt;

        public UnsupportedVersionsProvider(
            IUnsupportedVersionsLoader unsupportedVersionsLoader,
            IClockService clockService,
            ILogger errorReporter
            )
        {
            _unsupportedVersionsLoader = unsupportedVersionsLoader;
            _clockService = clockService;
            _errorReporter = errorReporter;
        }

        public async Task<UnsupportedVersionsDTO> Get()
        {
            if (_clockService.UtcNow() < _nextRefreshAt)
            {
                return _unsupportedVersionsDto;
            }

            try
            {
                await Refresh();
            }
            catch (UnsupportedVersionsRetrievalException ex)
            {
                _errorReporter.LogException(ex);
                _nextRefreshAt = _clockService.UtcNow().Add(Melvimex.Common.Resources.VersionCheckRetryInterval);
                return _unsupportedVersionsDto;
            }

            _nextRefreshAt = _clockService.UtcNow().Add(Melvimex.Common.Resources.VersionCheckRegularInterval);
            return _unsupportedVersionsDto;
        }

        private async Task Refresh()
        {
            _unsupportedVersionsDto = await _unsupportedVersionsLoader.Load();
        }
    }
}
