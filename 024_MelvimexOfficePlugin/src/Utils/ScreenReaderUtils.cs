using System;
using System.Runtime.InteropServices;

namespace Melvimex.OfficePlugin.Utils
{
    /// <summary>
    /// Asks Windows whether a screen reader is running (SPI_GETSCREENREADER).
    /// </summary>
    public static class ScreenReaderUtils
    {
        private const uint SPI_GETSCREENREADER = 0x0046;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref bool pvParam, uint fWinIni);

        /// <summary>
        /// False when no screen reader runs, and also where the system cannot be asked.
        /// </summary>
        public static bool IsScreenReaderActive()
        {
            try
            {
                bool screenReader = false;
                return SystemParametersInfo(SPI_GETSCREENREADER, 0, ref screenReader, 0) && screenReader;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
