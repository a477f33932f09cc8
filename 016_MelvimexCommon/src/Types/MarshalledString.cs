namespace Melvimex.Common.Types
{
    #region References
    using System;
    using System.Runtime.InteropServices;
    using Model;
    #endregion

    /// <summary>
    /// Simple wrapper around marshalled strings
    /// </summary>
    internal class MarshalledString : Marshalled
    {
        /// <summary>
        /// Unicode based representation.
        /// </summary>
        private readonly string _value;

        /// <summary>
        /// Pointer unmanaged pointer
        /// </summary>
        public IntPtr lpValue = IntPtr.Zero;

        /// <summary>
        /// Accepts a raw input param and encodes it to a native type to be used later on when needed.
        /// 
        /// </summary>
        /// <param name="value">Data to encode</param>
        /// <param name="disposer"></param>
        /// <param name="unicode"></param>
        public MarshalledString(string value, CompositeDisposable disposer, bool unicode = true) : base(disposer)
        {
            _value = value;

            // Unicode gives a UTF-16 copy and ANSI one in the system code page. A null value gives
            // IntPtr.Zero, which Dispose then skips.
            lpValue = unicode ? Marshal.StringToHGlobalUni(_value) : Marshal.StringToHGlobalAnsi(_value);
        }

        /// <summary>
        /// Cleans up the pointer.
        /// </summary>
        public override void Dispose()
        {
            if (lpValue != IntPtr.Zero)
            {
                try
                {
                    // FreeHGlobal pairs with the StringToHGlobal* allocation made in the
                    // constructor.
                    Marshal.FreeHGlobal(lpValue);
                }
                catch (Exception ex)
                {
                    // Errors are only logged so that disposal never throws.
                    MelvimexCore.Get<Interfaces.ILogger>()?.LogException(ex);
                }
            }
        }
    }
}
