namespace Melvimex.Common.Types
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Microsoft.Extensions.Logging;

    using Melvimex.Common.Model;
    #endregion

    /// <summary>
    /// Class derived from Marshalled Buffer for convenient access to unmanaged buffers returned by certain APIs
    /// </summary>
    internal class MarshalledUIntArray : MarshalledBuffer
    {
        private readonly ILogger _logger;
        /// <summary>
        /// The base class keeps its logger private, so a separate copy is held for GetArray.
        /// </summary>
        public MarshalledUIntArray(CompositeDisposable disposer, ILogger logger) : base(disposer, logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Unmarshalls the pointer into a managed list of unsigned integers.
        /// </summary>
        /// <returns>List of unsigned integer</returns>
        public List<uint> GetArray()
        {
            var results = new List<uint>();
            try
            {
                // The buffer layout is a 32-bit count followed by that many 32-bit values. For
                // example, a count of 2 puts the values at offsets 4 and 8, giving 12 bytes in
                // all.
                int size = Marshal.ReadInt32(lpValue);
                // A count of zero or less yields an empty list.
                for (int i = 1; i <= size; i++)
                {
                    uint hwnd = (uint)Marshal.ReadInt32(lpValue + (i * 4));
                    results.Add(hwnd);
                }
            }
            catch (Exception ex)
            {
                // On failure, whatever values were read so far are returned.
                _logger.LogError(ex, ex.Message);
            }

            return results;
        }
    }
}
