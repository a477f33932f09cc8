namespace Melvimex.Common.Types
{
    #region References
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Extensions.Logging;
    using Model;
    using static Melvimex.ApplicationConstants;
    #endregion

    /// <summary>
    /// IDispose helper that is aimed at wrapping Marshalled Pointers.
    /// </summary>
    internal class MarshalledBuffer : Marshalled
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Pointer unmanaged pointer
        /// </summary>
        public IntPtr lpValue = IntPtr.Zero;

        /// <summary>
        /// Creates a new instance of a MarshalledBuffer with the given <paramref name="disposer"/> context
        /// </summary>
        /// <param name="disposer">The cleanup context</param>
        /// <param name="logger"></param>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public MarshalledBuffer(CompositeDisposable disposer, ILogger logger) : base(disposer)
        {
            // The logger is required because Dispose reports MAPIFreeBuffer failures through it.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // IntPtr.Zero means nothing was ever assigned, so there is nothing to release.
            if (lpValue != IntPtr.Zero)
            {
                try
                {
                    // The block is released through MAPI rather than Marshal, so lpValue must only
                    // ever hold memory that MAPI allocated.
                    Mapi.MAPIFreeBuffer(lpValue, Mapi.HBitness);
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed so Dispose never throws.
                    _logger.LogError(ex, ex.Message);
                }
            }
        }
    }
}
